/*
 * Builds a ParseSyntaxTree from a token list by recursive descent. Parse walks the top-level
 * statements, ParseStatement dispatches on the already consumed first token of each statement, and
 * the nested ExpressionParser handles operator precedence from OR down to literals and
 * identifiers. All parts share one cursor, _position: Peek reads ahead without moving it, while
 * Consume and Skip advance it. Errors are collected in _errors rather than escaping.
 * ConsumeWithExpectation and TryConsumeSemicolon record a problem and keep going, and a thrown
 * ParsingException is caught by a loop or helper that calls Synchronize to skip to a recovery
 * token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public class Parser
    {
        /// <summary>
        /// Works on this parser's own cursor through a back-reference, so expression parsing and
        /// statement parsing advance the same _position.
        /// </summary>
        private readonly ExpressionParser _expressionParser;
        /// <summary>
        /// Read by index through Peek, Current, Consume and Previous; only Peek and Current fall
        /// back to _eof past the end of the list.
        /// </summary>
        private readonly IList<Token> _tokens;
        private readonly string _sourceFile;
        private readonly string _sourceCode;
        /// <summary>
        /// Index of the last consumed token. Starting at -1 means nothing is consumed yet and
        /// Peek() returns the first token; Consume pre-increments, so its first call returns index
        /// 0.
        /// </summary>
        private int _position = -1;
        /// <summary>
        /// Every recovery path appends here, and Parse passes the list into the returned tree, so
        /// an error never aborts parsing on its own.
        /// </summary>
        private readonly List<ProgramError> _errors = new List<ProgramError>();
        /// <summary>
        /// Returned by Peek and Current when they reach past the list, so lookahead loops that test
        /// for EoF end even if the list holds no EoF token of its own.
        /// </summary>
        private static readonly Token _eof = new Token(0, 1, 0, Resources.EndOfFile, TokenType.EoF);

        /// <summary>
        /// Tokens at which Synchronize stops skipping after an error: the semicolon, keywords that
        /// start a statement or declaration block, and keywords that close a block. Identifiers are
        /// absent, so an erroneous assignment is skipped up to its semicolon. ELSE, ELSIF and UNTIL
        /// are absent too, so recovery passes over them.
        /// </summary>
        private static readonly TokenType[] _syncList =
        {
            TokenType.Semicolon,
            TokenType.FunctionKeyword,
            TokenType.VarKeyword, TokenType.VarInputKeyword,
            TokenType.ForKeyword,
            TokenType.WhileKeyword, TokenType.RepeatKeyword,
            TokenType.CaseKeyword,
            TokenType.IfKeyword,
            TokenType.ExitKeyword, TokenType.ReturnKeyword, TokenType.ContinueKeyword,
            TokenType.EndFunctionKeyword, TokenType.EndCaseKeyword, TokenType.EndWhileKeyword, TokenType.EndIfKeyword, TokenType.EndForKeyword, TokenType.EndRepeatKeyword, TokenType.EndKeyword, TokenType.EndVarKeyword
        };

        /// <summary>
        /// Tokens that end ParseBody's loop. A body stops in front of its own closing keyword and
        /// also in front of ELSIF, ELSE and UNTIL, which continue the enclosing IF or REPEAT. EoF
        /// is included so a body never runs past the input.
        /// </summary>
        private static readonly TokenType[] _endBlockList =
        {
            TokenType.EoF,
            TokenType.EndKeyword,
            TokenType.EndFunctionKeyword,
            TokenType.EndIfKeyword, TokenType.ElseIfKeyword, TokenType.ElseKeyword,
            TokenType.EndCaseKeyword,
            TokenType.EndForKeyword,
            TokenType.EndWhileKeyword,
            TokenType.UntilKeyword, TokenType.EndRepeatKeyword
        };

        public Parser(IList<Token> tokens, string sourceFile, string sourceCode)
        {
            _tokens = tokens;
            _sourceFile = sourceFile;
            _sourceCode = sourceCode;
            // Created with a reference to this instance; it keeps no position of its own.
            _expressionParser = new ExpressionParser(this);
        }

        /// <summary>
        /// Each precedence level calls the next tighter one for its operands and loops while its
        /// own operator follows, so binary operators of one level group to the left: a - b - c
        /// becomes (a - b) - c. From loosest to tightest the levels are OR, XOR, AND, equality,
        /// comparison, additive, multiplicative, power, range, unary, bit access and primary.
        /// </summary>
        private class ExpressionParser
        {
            private readonly Parser _parser;

            public ExpressionParser(Parser parser)
            {
                _parser = parser;
            }

            /// <summary>
            /// Entry point for one expression, starting at the loosest level. A ParsingException is
            /// not caught here; Parser.ParseExpression wraps this call when recovery is wanted.
            /// </summary>
            public IExpression Parse()
            {
                return Or();
            }

            private IExpression Or()
            {
                var expr = Xor();

                while (Match(TokenType.OrOperator))
                {
                    Skip();
                    var rightExpr = Xor();
                    // The new node spans from the start of the left operand to the end of the
                    // right one and takes its line and column from the left. For 'a OR bc', with a
                    // at offset 0 and bc at offset 5 with length 2, the length is 5 - 0 + 2 = 7.
                    expr = new OrExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                }

                return expr;
            }
            private IExpression Xor()
            {
                var expr = And();

                while (Match(TokenType.XorOperator))
                {
                    Skip();
                    var rightExpr = And();
                    expr = new XorExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                }

                return expr;

            }
            private IExpression And()
            {
                var expr = Equality();

                while (Match(TokenType.AndOperator))
                {
                    Skip();
                    var rightExpr = Equality();
                    expr = new AndExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                }

                return expr;

            }

            /// <summary>
            /// Equality binds looser than comparison, so 'a &lt; b = c' parses as (a &lt; b) = c.
            /// </summary>
            private IExpression Equality()
            {
                var expr = Comparsion();

                while (Match(TokenType.NotEqualsOperator, TokenType.EqualsOperator))
                {
                    // The operator token is consumed rather than skipped because its type picks
                    // the node built below.
                    var op = Consume();
                    var rightExpr = Comparsion();

                    switch (op.Type)
                    {
                        case TokenType.EqualsOperator:
                            expr = new EqualityExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.NotEqualsOperator:
                            expr = new NotEqualityExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        default:
                            // Match only lets the two handled operator types into the loop, so the
                            // loop above never reaches this branch.
                            throw new InvalidOperationException();
                    }
                }

                return expr;
            }

            /// <summary>
            /// Comparison binds tighter than equality and looser than the additive level, so 'a + 1
            /// &lt; b' compares the sum.
            /// </summary>
            private IExpression Comparsion()
            {
                var expr = Term();

                while (Match(TokenType.LesserOperator, TokenType.LesserOrEqualsOperator, TokenType.GreaterOperator, TokenType.GreaterOrEqualsOperator))
                {
                    var op = Consume();
                    var rightExpr = Term();

                    switch (op.Type)
                    {
                        case TokenType.LesserOperator:
                            expr = new LesserThanExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.LesserOrEqualsOperator:
                            expr = new LesserOrEqualsThanExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.GreaterOperator:
                            expr = new GreaterThanExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.GreaterOrEqualsOperator:
                            expr = new GreaterOrEqualsThanExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return expr;
            }

            /// <summary>
            /// Additive level; Minus here is always binary, because a leading minus is handled in
            /// Unary before any left operand exists.
            /// </summary>
            private IExpression Term()
            {
                var expr = Factor();

                while (Match(TokenType.Addition, TokenType.Minus))
                {
                    var op = Consume();
                    var rightExpr = Factor();

                    switch (op.Type)
                    {
                        case TokenType.Addition:
                            expr = new AdditionExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.Minus:
                            expr = new SubtractionExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return expr;
            }

            /// <summary>
            /// The modulo operator shares the multiplicative level, so an addition whose right side
            /// uses modulo groups the modulo first.
            /// </summary>
            private IExpression Factor()
            {
                var expr = Power();

                while (Match(TokenType.Multiplication, TokenType.Division, TokenType.ModOperator))
                {
                    var op = Consume();
                    var rightExpr = Power();

                    switch (op.Type)
                    {
                        case TokenType.Multiplication:
                            expr = new MultiplicationExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.Division:
                            expr = new DivisionExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        case TokenType.ModOperator:
                            expr = new ModuloExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return expr;
            }

            /// <summary>
            /// Power uses the same left-folding loop as the other levels, so a chain of two power
            /// operators over x, y and z builds a power node of (x, y) first and then raises that
            /// to z.
            /// </summary>
            private IExpression Power()
            {
                var expr = Range();

                while (Match(TokenType.Power))
                {
                    Skip();
                    var rightExpr = Range();
                    expr = new PowerOfExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                }

                return expr;
            }

            /// <summary>
            /// Range sits just above unary, so two operands joined by the range operator, as in a
            /// CASE label or an array initializer item, become one RangeExpression. A following
            /// addition applies to the whole range.
            /// </summary>
            private IExpression Range()
            {
                var expr = Unary();

                while (Match(TokenType.RangeOperator))
                {
                    Skip();
                    var rightExpr = Unary();
                    expr = new RangeExpression(expr.Offset, rightExpr.Offset - expr.Offset + rightExpr.Length, expr.Line, expr.Column, expr, rightExpr);
                }

                return expr;
            }

            /// <summary>
            /// A single leading minus or NOT applies to one bit-access operand, so it binds tighter
            /// than every binary operator: in '-x + y', x is negated before the addition. A second
            /// prefix operator is not handled here; it reaches Primary, which throws.
            /// </summary>
            private IExpression Unary()
            {
                var token = Peek();

                // Skips the minus, then folds a numeric literal operand into one FloatExpression
                // holding the negated value, so '-5' yields no NegationExpression node; any other
                // operand is wrapped in NegationExpression. The span adds the two token lengths:
                // '-5' at offset 3 gives offset 3 and length 1 + 1 = 2.
                IExpression CreateNegation()
                {
                    Skip();
                    var exp = BitAccess();
                    IExpression result;
                    switch (exp)
                    {
                        case FloatExpression floatExp:
                            result = new FloatExpression(token.Offset, token.Length + exp.Length, token.Line, token.Column, -floatExp.Value);
                            break;
                        case IntegerExpression intExp:
                            result = new FloatExpression(token.Offset, token.Length + exp.Length, token.Line, token.Column, -intExp.Value);
                            break;
                        default:
                            result = new NegationExpression(token.Offset, token.Length + exp.Length, token.Line, token.Column, exp);
                            break;
                    }

                    return result;
                }

                // Same shape as negation but without literal folding: the NOT token is skipped and
                // the following bit-access operand is wrapped.
                IExpression CreateNotExpression()
                {
                    Skip();
                    var exp = BitAccess();
                    return new NotExpression(token.Offset, token.Length + exp.Length, token.Line, token.Column, exp);
                }

                switch (token.Type)
                {
                    case TokenType.Minus:
                       return CreateNegation();
                    case TokenType.NotOperator:
                        return CreateNotExpression();
                    default:
                        return BitAccess();
                }
            }


            /// <summary>
            /// Parses a primary, then any number of '.n' suffixes, each wrapping the expression so
            /// far, so 'x.1.2' nests as bit 2 of (bit 1 of x).
            /// </summary>
            private IExpression BitAccess()
            {
                var expr = Primary();
                
                while (Match(TokenType.Dot))
                {
                    Skip();
                    // If the token after the dot is not a number, an error is recorded and that
                    // token is used without being consumed. The loop still ends, because only
                    // another dot keeps it going.
                    var accessToken = _parser.ConsumeWithExpectation(TokenType.NumberLiteral, Resources.ProgramError_NumberIsExpected);
                    var result = uint.TryParse(accessToken.Value, out var index);
                    // When the literal text does not parse as uint, -1 is cast to uint and stored
                    // as the index instead of throwing.
                    var literal = new IntegerExpression(accessToken.Offset, accessToken.Length, accessToken.Line, accessToken.Column, (uint)(result ? (int)index : -1));

                    // The span runs from the start of the base to the end of the index literal.
                    // For 'x.3' with x at offset 10 and 3 at offset 12, the length is 12 + 1 - 10
                    // = 3.
                    expr = new BitAccessExpression(expr.Offset, literal.Offset + literal.Length - expr.Offset, expr.Line, expr.Column, expr, literal);
                }

                return expr;
            }

            /// <summary>
            /// Chooses the tightest form by the type of the next token. Any other token throws
            /// without being consumed, so the caller's recovery starts at it.
            /// </summary>
            private IExpression Primary()
            {
                var token = Peek();

                IExpression ParseNumber()
                {
                    var literal = Consume();
                    return NumberLiteralParser.Parse(literal);
                }

                IExpression ParseBoolean(bool value)
                {
                    token = Consume();
                    return new BooleanExpression(token.Offset, token.Length, token.Line, token.Column, value);
                }
                // The identifier is consumed first, then the token after it decides between a
                // call, an array index and a plain variable; token still refers to the identifier.
                IExpression ParseIdentifier()
                {
                    Skip();
                    switch (Peek().Type)
                    {
                        case TokenType.OpenParenthesis:
                            return FunctionInvocation(token);
                        case TokenType.OpenBracket:
                            return ArrayInvocation(token);
                        default:
                            return new VariableExpression(token.Offset, token.Length, token.Line, token.Column, token.Value);
                    }
                }

                // The inner expression goes through Parser.ParseExpression, so an error inside the
                // parentheses is recovered there and yields an InvalidExpression instead of
                // escaping. A missing ')' is only recorded.
                IExpression ParseGrouping()
                {
                    var openToken = Consume();
                    var exp = _parser.ParseExpression();
                    var closeToken = _parser.ConsumeWithExpectation(TokenType.CloseParenthesis, Resources.ProgramError_SymbolExpected + " )");
                    return new GroupingExpression(openToken.Offset, GetLengthFromTokenToToken(openToken, closeToken), openToken.Line, openToken.Column, exp);
                }

                switch (token.Type)
                {
                    case TokenType.FalseLiteral:
                        return ParseBoolean(false);
                    case TokenType.TrueLiteral:
                        return ParseBoolean(true);
                    case TokenType.Identifier:
                        return ParseIdentifier();
                    case TokenType.NumberLiteral:
                        return ParseNumber();
                    case TokenType.OpenParenthesis:
                        return ParseGrouping();
                    default:
                        throw new ParsingException(token);
                }
            }

            /// <summary>
            /// Skip moves past the '[' that ParseIdentifier only peeked. The node spans from the
            /// identifier to the token ParseExpressionGroups returns, normally the ']'.
            /// </summary>
            private ArrayIndexInvocationExpression ArrayInvocation(Token initial)
            {
                Skip();
                var (exprs, endToken) = ParseExpressionGroups(TokenType.CloseBracket, Resources.ProgramError_SymbolExpected + " ]");
                var expr = new VariableExpression(initial, initial.Value);

                return new ArrayIndexInvocationExpression(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column, exprs, expr);
            }

            /// <summary>
            /// Works like ArrayInvocation, but the node's length is the length of the name token
            /// alone, not the span up to ')'.
            /// </summary>
            private FunctionInvocationExpression FunctionInvocation(Token initial)
            {
                Skip();
                var (exprs, _) = ParseExpressionGroups(TokenType.CloseParenthesis, Resources.ProgramError_SymbolExpected + " )");

                return new FunctionInvocationExpression(initial.Offset, initial.Length, initial.Line, initial.Column, exprs, initial.Value);
            }

            /// <summary>
            /// Collects expressions up to endingType. Commas are consumed when present but are not
            /// required between items. An error inside an item is recovered without skipping a
            /// semicolon and stops the loop. After any recovered error, the items gathered so far
            /// are returned with Current() as the end token.
            /// </summary>
            public (IEnumerable<IExpression> expressions, Token endToken) ParseExpressionGroups(TokenType endingType, string errorMessage)
            {
                var expressions = new List<IExpression>();

                try
                {
                    while (!Match(endingType))
                    {
                        try
                        {
                            expressions.Add(Parse());

                            if (Match(TokenType.Comma))
                                Skip();
                        }
                        catch (ParsingException ex)
                        {
                            _parser.Synchronize(ex, false);
                            break;
                        }
                    }

                    // A trailing comma, as in 'f(a,)', leaves the comma as Current. Skip consumes
                    // the closing token first so that recovery starts after it, and Previous then
                    // points back at the comma for the error.
                    if (_parser.Current().Type == TokenType.Comma)
                    {
                        Skip();
                        throw new ParsingException(_parser.Previous(), Resources.ParsingError_ArgumentIsExpected);
                    }

                    // Records an error without consuming when the ending token is missing, for
                    // example when an inner error broke the loop early.
                    var endToken = _parser.ConsumeWithExpectation(endingType, errorMessage);
                    return (expressions, endToken);
                }
                catch (ParsingException ex)
                {
                    // Recovery here keeps semicolons, so the enclosing statement can still consume
                    // its own ';'.
                    _parser.Synchronize(ex, false);
                    return (expressions, _parser.Current());
                }
            }

            /// <summary>
            /// These forwarders let the precedence methods read as if they owned the cursor; all of
            /// them act on the parser's shared position.
            /// </summary>
            private bool Match(TokenType type) => _parser.Match(type);

            private bool Match(params TokenType[] types) => _parser.Match(types);

            private Token Peek() => _parser.Peek();

            private Token Consume() => _parser.Consume();

            private void Skip(int count = 1) => _parser.Skip(count);
        }

        public ParseSyntaxTree Parse()
        {
            List<IStatement> statements = new List<IStatement>();

            // Each pass consumes the statement's first token before parsing it, so the position
            // always advances and the loop ends at EoF even when a statement fails at once. A
            // failed statement is dropped, and Synchronize skips to the next recovery point,
            // including its semicolon.
            for (var token = Peek(); !IsAtEnd(token); token = Peek())
            {
                Skip();
                try
                {
                    var stat = ParseStatement(token);
                    statements.Add(stat);
                }
                catch (ParsingException e)
                {
                    Synchronize(e);
                }
            }
            
            return new ParseSyntaxTree(statements, _errors, _sourceFile, _sourceCode);
        }

        /// <summary>
        /// Expects the statement's first token to be already consumed and passed in; each branch
        /// reads on from the following token. A token that cannot start a statement, such as a
        /// closing keyword met at top level, throws at that token.
        /// </summary>
        private IStatement ParseStatement(Token token)
        {
            switch (token.Type)
            {
                case TokenType.ProgramKeyword:
                    return ParseProgram(token);
                case TokenType.BeginKeyword:
                    return ParseProgramBlock(token);
                case TokenType.FunctionKeyword:
                    return ParseFunction(token);
                case TokenType.VarKeyword:
	            case TokenType.VarInputKeyword:
                    return ParseVariablesBlock(token);
                case TokenType.Identifier:
                    return ParseDeclarationOrAssignment(token);
                case TokenType.IfKeyword:
                    return ParseIfStatement(token);
                case TokenType.WhileKeyword:
                    return ParseWhileStatement(token);
                case TokenType.RepeatKeyword:
                    return ParseRepeatStatement(token);
                case TokenType.ForKeyword:
                    return ParseForStatement(token);
                case TokenType.CaseKeyword:
                    return ParseCaseOfStatement(token);
                case TokenType.ExitKeyword:
                    return ParseExitStatement(token);
                case TokenType.ContinueKeyword:
                    return ParseContinueStatement(token);
                case TokenType.ReturnKeyword:
                    return ParseReturnStatement(token);
                case TokenType.Semicolon:
                    return ParseEmptyStatement(token);
                default:
                    throw new ParsingException(token);
            }
        }

        #region Keywords

        /// <summary>
        /// EXIT, CONTINUE and RETURN carry only the keyword. A missing semicolon is recorded and
        /// the statement is still returned.
        /// </summary>
        private ExitStatement ParseExitStatement(Token initial)
        {
            TryConsumeSemicolon();
            return new ExitStatement(initial);
        }

        private ContinueStatement ParseContinueStatement(Token initial)
        {
            TryConsumeSemicolon();
            return new ContinueStatement(initial);
        }

        private ReturnStatement ParseReturnStatement(Token initial)
        {
            TryConsumeSemicolon();
            return new ReturnStatement(initial);
        }

        #endregion

        #region Program
        
        /// <summary>
        /// Reads PROGRAM, a name, a body, END and a final '.', which must close the input. Each
        /// missing expected token is recorded and parsing moves on with the same token, so the
        /// statement is always built. Its span ends at the dot token, or at whatever token stood in
        /// its place.
        /// </summary>
        private ProgramStatement ParseProgram(Token initial)
        {
            Token name = ConsumeWithExpectation(TokenType.Identifier);

            IEnumerable<IStatement> body = ParseBody();

            ConsumeWithExpectation(TokenType.EndKeyword);

            var dotToken = ConsumeWithExpectation(TokenType.Dot);

            ConsumeWithExpectation(TokenType.EoF);

            return new ProgramStatement(initial.Offset, GetLengthFromTokenToToken(initial, dotToken), initial.Line,
                initial.Column, name, name.Value, body);
        }

        #endregion

        #region Block

        /// <summary>
        /// The token that stopped the body is not consumed. It only sets the end of the span
        /// through Peek, and the caller deals with it next.
        /// </summary>
        private ProgramBlockStatement ParseProgramBlock(Token initial)
        {
            IEnumerable<IStatement> body = ParseBody();
            return new ProgramBlockStatement(initial.Offset, GetLengthFromTokenToToken(initial, Peek()), initial.Line, initial.Column, initial, body);
        }

        #endregion

        #region Empty Statement

        /// <summary>
        /// A lone ';' becomes an empty statement, so it counts as a parsed statement.
        /// </summary>
        private static EmptyStatement ParseEmptyStatement(Token token) => new EmptyStatement(token);

        #endregion

        #region Case Of Statement
        /// <summary>
        /// Parses 'CASE expr OF', the numbered cases, an optional ELSE and END_CASE. Any
        /// ParsingException inside, including one from a statement in a case body, abandons the
        /// whole construct. The error is recorded, tokens are skipped toward END_CASE, END_FUNCTION
        /// or EoF, and an EmptyStatement at the CASE token is returned.
        /// </summary>
        private IStatement ParseCaseOfStatement(Token initial)
        {
            // Lazy iterator. Each label must begin with a number literal, so a label starting with
            // an identifier or a minus throws. Because it runs inside ToList below, its exceptions
            // land in this method's catch.
            IEnumerable<CaseStatement> ParseCases()
            {
                while (!Match(TokenType.EndCaseKeyword, TokenType.ElseKeyword))
                    if (Match(TokenType.NumberLiteral))
                        yield return ParseCase();
                    else
                        throw new ParsingException(Peek(1), Resources.ProgramError_NumberIsExpected);
            }

            try
            {
                IExpression expression = ParseExpression();
                ConsumeWithExpectation(TokenType.OfKeyword, Resources.ProgramError_KeywordIsExpected + " of");

                var cases = ParseCases().ToList();
                // A CASE with no labels is still accepted, after an error is recorded at the next
                // token.
                if (!cases.Any())
                    AddError(new ProgramError(Peek(1), Resources.ProgramError_NumberIsExpected, _sourceFile));

                // Peeked before ParseCaseOfElse consumes anything, so it is the ELSE token when
                // one is present.
                Token elseToken = Peek(1);
                ElseStatement elseStatement = ParseCaseOfElse(elseToken);
                Token endToken = ConsumeWithExpectation(TokenType.EndCaseKeyword);

                return new CaseOfStatement(
                    initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column, initial,
                    expression, cases, elseStatement);
            }
            catch (ParsingException e)
            {
                AddError(new ProgramError(e.Offset, e.Line, e.Column, e.Length, e.Message, _sourceFile));
                // If the next token already matches, SkipUntil consumes nothing. Otherwise it
                // consumes through the first matching token, so an END_CASE found later is
                // consumed here.
                SkipUntil(TokenType.EndCaseKeyword, TokenType.EndFunctionKeyword, TokenType.EoF);
                return new EmptyStatement(initial);
            }

        }

        /// <summary>
        /// Reads one 'labels : statements' case; initial is the first label token, still
        /// unconsumed. Labels are full expressions, so ranges are allowed: '1, 3: x := 0;' gives
        /// two label expressions and one body statement. The body ends at the next number literal,
        /// ELSE or END_CASE, so a body statement cannot start with a number. Statement errors are
        /// not caught here and propagate to ParseCaseOfStatement.
        /// </summary>
        private CaseStatement ParseCase()
        {
            var initial = Peek();
            List<IExpression> expressions = new List<IExpression>();
            while (!Match(TokenType.Colon, TokenType.ElseKeyword, TokenType.EndCaseKeyword, TokenType.EndFunctionKeyword, TokenType.EoF))
            {
                var exp = ParseExpression();
                // ParseExpression has already recovered from the error; throwing here abandons the
                // whole CASE through the caller's handler.
                if (exp is InvalidExpression)
                    throw new ParsingException(exp, Resources.ProgramError_CaseNumberExpexted);

                expressions.Add(exp);

                if (Match(TokenType.Comma))
                {
                    Skip();
                    // A comma followed directly by ':' means there is no label after the comma.
                    // The error is recorded, but the case continues.
                    if (Peek().Type == TokenType.Colon)
                        AddError(new ProgramError(Peek(), Resources.ProgramError_CaseNumberExpexted, _sourceFile));
                }
            }

            ConsumeWithExpectation(TokenType.Colon);
            List<IStatement> body = new List<IStatement>();
            while (!Match(TokenType.NumberLiteral, TokenType.ElseKeyword, TokenType.EndCaseKeyword))
            {
                var token = Consume();
                var s = ParseStatement(token);
                body.Add(s);
            }
            // The span ends with the token that stopped the body. That token stays unconsumed for
            // the next label, the ELSE or the END_CASE.
            var endToken = Peek();
            return new CaseStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column, initial, expressions, body);
        }

        /// <summary>
        /// Returns null when no ELSE follows. The body is read with ParseBody, which stops at
        /// END_CASE because it is in the end-block list.
        /// </summary>
        private ElseStatement ParseCaseOfElse(Token elseToken)
        {
            if (Peek().Type != TokenType.ElseKeyword) return null;
            Consume();
            var body = ParseBody();
            var endToken = Peek();
            return new ElseStatement(elseToken.Offset, GetLengthFromTokenToToken(elseToken, endToken), elseToken.Line,
                elseToken.Column, elseToken, body);
        }
        #endregion

        #region For

        /// <summary>
        /// Parses 'FOR id := expr TO expr [BY expr] DO body END_FOR'. ConsumeWithExpectation
        /// records a missing keyword without consuming, so parsing continues at the same token.
        /// byExpression stays null when BY is absent.
        /// </summary>
        private ForStatement ParseForStatement(Token initial)
        {
            // Builds the loop variable's start value as an ordinary variable assignment; no
            // semicolon is expected after it.
            AssignmentStatement ParseInitilizerAssignment()
            {
                var initializedIdentifier = ConsumeWithExpectation(TokenType.Identifier);

                ConsumeWithExpectation(TokenType.AssignmentOperator);
                var initializationExpr = ParseExpression();

                return new AssignmentStatement(initializedIdentifier, initializedIdentifier,
                    new VariableAssignmentTarget(initializedIdentifier.Value), initializationExpr);
            }

            var initialization = ParseInitilizerAssignment();

            ConsumeWithExpectation(TokenType.ToKeyword, Resources.ProgramError_KeywordIsExpected + " to");

            var toExpression = ParseExpression();
            IExpression byExpression = null;
            if (Match(TokenType.ByKeyword))
            {
                Skip();
                byExpression = ParseExpression();
            }

            ConsumeWithExpectation(TokenType.DoKeyword, Resources.ProgramError_KeywordIsExpected + " do");

            var body = ParseBody();
            var endToken = ConsumeWithExpectation(TokenType.EndForKeyword);
            return new ForStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column, initial,
                body, initialization, toExpression, byExpression);
        }
        #endregion

        #region Repeat
        /// <summary>
        /// ParseBody stops at UNTIL, at END_REPEAT or at any other end-block token.
        /// </summary>
        private RepeatStatement ParseRepeatStatement(Token initial)
        {
            var body = ParseBody();

            // END_REPEAT without UNTIL: the keyword is consumed and an error is recorded. A loop
            // with a constant false condition at position zero is returned, spanning only the
            // REPEAT token.
            if (Match(TokenType.EndRepeatKeyword))
            {
                Skip();
                AddError(new ProgramError(initial, Resources.ProgramError_KeywordIsExpected + " until",
                    _sourceFile));
                return new RepeatStatement(initial.Offset, initial.Length, initial.Line, initial.Column, initial,
                        new BooleanExpression(0, 0, 0, 0, false), body);
            }
            // Consumes the token that stopped the body, which is UNTIL in a well-formed loop, then
            // reads the condition.
            Skip();
            var exp = ParseExpression();

            var endToken = ConsumeWithExpectation(TokenType.EndRepeatKeyword, Resources.ProgramError_KeywordIsExpected + " end_repeat");
            return new RepeatStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column, initial,
                exp, body);
        }
        #endregion

        #region While

        private WhileStatement ParseWhileStatement(Token initial)
        {
            var condition = ParseExpression();
            // An invalid condition may have let recovery consume DO; CheckStatementCondition
            // undoes that.
            CheckStatementCondition(condition, TokenType.DoKeyword);

            ConsumeWithExpectation(TokenType.DoKeyword, Resources.ProgramError_KeywordIsExpected + " do");
            var body = ParseBody();
            var end = ConsumeWithExpectation(TokenType.EndWhileKeyword);
            return new WhileStatement(initial.Offset, GetLengthFromTokenToToken(initial, end), initial.Line, initial.Column, initial,
                condition, body);
        }

        /// <summary>
        /// When ParseExpression recovered from a bad condition, Synchronize may have skipped the
        /// expected keyword and stopped before a recovery token. For 'WHILE DO IF ...', the
        /// condition fails at DO, DO is skipped, and skipping stops before IF, leaving DO as
        /// Current. Stepping back one position makes DO the next token again, so it is consumed as
        /// the keyword instead of being reported missing.
        /// </summary>
        private void CheckStatementCondition(IExpression condition, TokenType expectedToken)
        {
            if(condition is InvalidExpression && Current().Type == expectedToken)
                _position--;
        }
        #endregion

        #region If
        /// <summary>
        /// Parses IF, any ELSIF branches, an optional ELSE and END_IF. Each body is read with
        /// ParseBody, which stops at ELSIF, ELSE and END_IF, so the branch bodies split at those
        /// keywords.
        /// </summary>
        private IfStatement ParseIfStatement(Token initial)
        {
            // Reads one ELSIF branch. Its span ends at the token that stopped its body, which is
            // left unconsumed for the next branch or for END_IF.
            ElseIfStatement ParseElseIf()
            {
                var initial = Consume();

                IExpression condition = ParseExpression();
                CheckStatementCondition(condition, TokenType.ThenKeyword);
                ConsumeWithExpectation(TokenType.ThenKeyword, Resources.ProgramError_KeywordIsExpected + " then");
                var body = ParseBody();
                var endToken = Peek();
                return new ElseIfStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line,
                    initial.Column, initial, condition, body);
            }

            ElseStatement ParseElse()
            {
                var token = Consume();
                var body = ParseBody();
                var endToken = Peek();
                return new ElseStatement(token.Offset, GetLengthFromTokenToToken(token, endToken), token.Line,
                    token.Column, token, body);
            }
            IExpression condition = ParseExpression();
            CheckStatementCondition(condition, TokenType.ThenKeyword);
            ConsumeWithExpectation(TokenType.ThenKeyword, Resources.ProgramError_KeywordIsExpected + " then");
            var body = ParseBody();

            List<ElseIfStatement> elseIfStatements = new List<ElseIfStatement>();
            while (Match(TokenType.ElseIfKeyword))
            {
                var elseIf = ParseElseIf();
                elseIfStatements.Add(elseIf);
            }

            // ELSE is optional; when it is present, ParseElse consumes the keyword itself.
            var elseStatement = Match(TokenType.ElseKeyword) ? ParseElse() : null;
            var endToken = ConsumeWithExpectation(TokenType.EndIfKeyword);
            return new IfStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line, initial.Column,
                    initial, condition, body, elseIfStatements, elseStatement);
        }
        #endregion

        #region Function

        /// <summary>
        /// Parses 'FUNCTION name : type', the body and END_FUNCTION. VAR_INPUT and VAR blocks are
        /// parsed as ordinary body statements and picked out afterwards, so they may appear
        /// anywhere in the body.
        /// </summary>
        private FunctionStatement ParseFunction(Token initial)
        {
            // A missing name is only recorded. The unconsumed token becomes name, and the next
            // Consume then reads the colon, so 'FUNCTION : T' still gets its type.
            var name = ConsumeWithExpectation(TokenType.Identifier);

            // Consumed before it is checked, so a token standing where the colon should be is
            // consumed too. The function is then abandoned: tokens are skipped toward
            // END_FUNCTION, and a function with an empty type name, empty variable blocks and no
            // body is returned.
            var typeColon = Consume();
            if (typeColon.Type != TokenType.Colon)
            {
                AddError(new ProgramError(typeColon, Resources.ProgramError_NoFunctionType, _sourceFile));
                SkipUntil(TokenType.EndFunctionKeyword);
                return new FunctionStatement(initial.Offset, GetLengthFromTokenToToken(initial, Previous()), initial.Line,
                    initial.Column, name, new TypeStatement(initial.Offset, 0, initial.Line, initial.Column, initial, ""), VariableStatement.Empty, VariableStatement.Empty, Enumerable.Empty<IStatement>());
            }

            var typeToken = Consume();
            TypeStatement type;
            switch (typeToken.Type)
            {
                case TokenType.Identifier:
                    type = new TypeStatement(typeToken.Offset, typeToken.Length, typeToken.Line, typeToken.Column, typeToken, typeToken.Value);
                    break;
                case TokenType.ArrayKeyword:
                    var (typeName, ranges) = ParseArrayTypeDeclaration();
                    // ParseArrayTypeDeclaration leaves the element type name as Current, so the
                    // type's span ends there.
                    type = new ArrayTypeStatement(typeToken.Offset, GetLengthFromTokenToToken(typeToken, Current()), typeToken.Line, typeToken.Column, typeToken, typeName, ranges);
                    break;
                default:
                    type = null;
                    break;
            }

            // Any type token other than an identifier or ARRAY gets the same recovery as a missing
            // colon.
            if (type == null)
            {
                AddError(new ProgramError(typeToken, Resources.ProgramError_NoFunctionType, _sourceFile));
                SkipUntil(TokenType.EndFunctionKeyword);
                return new FunctionStatement(initial.Offset, GetLengthFromTokenToToken(initial, Previous()), initial.Line,
                    initial.Column, name, new TypeStatement(initial.Offset, 0, initial.Line, initial.Column, initial, ""), VariableStatement.Empty, VariableStatement.Empty, Enumerable.Empty<IStatement>());
            }

            // A semicolon after the header is expected; if it is absent an error is recorded, but
            // parsing goes on.
            TryConsumeSemicolon();
            var children = ParseBody();
            var endToken = ConsumeWithExpectation(TokenType.EndFunctionKeyword);

            // Only the first VAR_INPUT block and the first VAR block are kept; each further block
            // of either kind adds an error and is dropped. Without a VAR_INPUT block, the shared
            // VariableStatement.Empty is used and an error is recorded. A missing VAR block is
            // allowed.
            var variables = children.OfType<VariableStatement>().ToList();

            var input = variables.FirstOrDefault(d => d.Type == DeclarationType.Input) 
                        ?? VariableStatement.Empty;


            variables
                .Where(d => d.Type == DeclarationType.Input)
                .Skip(1)
                .Select(d => new ProgramError(d, Resources.ProgramError_InputVariablesSetMultipleTime, _sourceFile))
                .ToList()
                .ForEach(AddError);

            var local = variables.FirstOrDefault(d => d.Type == DeclarationType.Local) 
                        ?? VariableStatement.Empty;


            variables
                .Where(d => d.Type == DeclarationType.Local)
                .Skip(1)
                .Select(d => new ProgramError(d, Resources.ProgramError_LocalVariablesSetMultipleTime, _sourceFile))
                .ToList()
                .ForEach(AddError);

            if(input == VariableStatement.Empty)
                AddError(new ProgramError(initial, Resources.ProgramError_InputVariablesNotSet, _sourceFile));

            // The declaration blocks are removed from the statement list passed as the function
            // body.
            return new FunctionStatement(initial.Offset, GetLengthFromTokenToToken(initial, endToken), initial.Line,
                initial.Column, name, type, input, local, children.Where(c => !(c is VariableStatement)));

        }
        #endregion

        #region Variables

        /// <summary>
        /// Collects declarations until END_VAR, the start of another block or EoF. Every entry is
        /// read through ParseStatement, so an identifier followed by ':' or ',' becomes a
        /// declaration, while anything else is parsed in full and then reported as not allowed
        /// here. A ';' after at least one declaration is ignored; a ';' before any declaration is
        /// reported.
        /// </summary>
        private VariableStatement ParseVariablesBlock(Token initial)
        {
            // Only VAR and VAR_INPUT reach this method from ParseStatement; any other token
            // throws. It is called only when the block is returned, after the loop.
            DeclarationType OpeningToType()
            {
                switch (initial.Type)
            {
                case TokenType.VarKeyword:
                    return DeclarationType.Local;
                case TokenType.VarInputKeyword:
                    return DeclarationType.Input;
                default:
                        throw new ParsingException(initial);
                }
            }

            List<DeclarationStatement> declarations = new List<DeclarationStatement>();
            
            while (!Match(TokenType.EndVarKeyword, TokenType.VarKeyword, TokenType.VarInputKeyword, TokenType.EoF))
            {
                try
                {
                    // An error thrown while parsing an entry is recovered here, so one bad line
                    // does not end the block.
                    var declOrAss = ParseStatement(Consume());

                    if (declOrAss is DeclarationStatement d)
                    {
                        declarations.Add(d);
                    }
                    else if (declOrAss is EmptyStatement && declarations.Count > 0)
                    {
                        continue;
                    }
                    else
                    {
                        AddError(new ProgramError(declOrAss, Resources.ProgramError_CanOnlyDeclareVariablesInBlock, _sourceFile));
                    }

                }
                catch (ParsingException e)
                {
                    Synchronize(e);
                }
            }
            // END_VAR is consumed and closes the span. When a new VAR or VAR_INPUT starts instead,
            // the missing END_VAR is recorded and the new keyword is left for the caller, so both
            // blocks are kept.
            var token = Peek();
            if (token.Type == TokenType.EndVarKeyword)
            {
                Consume();
                return new VariableStatement(initial.Offset, GetLengthFromTokenToToken(initial, token), initial.Line,
                    initial.Column, initial, declarations, OpeningToType());
            }

            if (token.Type == TokenType.VarKeyword || token.Type == TokenType.VarInputKeyword)
            {
                AddError(new ProgramError(token, Resources.ProgramError_KeywordIsExpected + " end_var", _sourceFile));

                return new VariableStatement(initial.Offset, GetLengthFromTokenToToken(initial, token), initial.Line,
                    initial.Column, initial, declarations, OpeningToType());
            }

            // Reached at EoF: the block is discarded, and the error goes to the caller's recovery.
            throw new ParsingException(token, Resources.ProgramError_KeywordIsExpected + " end_var");
        }

        /// <summary>
        /// The identifier is already consumed. The next token, left unconsumed, picks the statement
        /// kind: ':=' for a plain assignment, '[' for an element assignment, '.' for a bit
        /// assignment, and ':' or ',' for a declaration. Any other token throws at that token.
        /// </summary>
        private IStatement ParseDeclarationOrAssignment(Token identifier)
        {
            var peek = Peek();

            switch (peek.Type)
            {
                case TokenType.AssignmentOperator:
                    return ParseAssignment(identifier);
                case TokenType.OpenBracket:
                    return ParseArrayAssignment(identifier);
                case TokenType.Dot:
                    return ParseBitAssignment(identifier);
                case TokenType.Colon:
                case TokenType.Comma:
                    return ParseDeclaration(identifier);
                default:
                    throw new ParsingException(peek);
            }
        }

        /// <summary>
        /// Parses 'name.index := value'. The index must come out as an IntegerExpression; any other
        /// expression, such as a parenthesized sum, is recorded as an error and index 0 is used.
        /// Errors from the expression parser are not caught here and reach the caller's recovery.
        /// </summary>
        private IStatement ParseBitAssignment(Token initial)
        {
            Skip();
            var indexExpression = _expressionParser.Parse();
            var bitIndex = indexExpression as IntegerExpression;
            if (bitIndex == null)
            {
                AddError(new ProgramError(initial, Resources.ProgramError_BitExpressionMustBeInteger, _sourceFile));
                bitIndex = new IntegerExpression(0, 0, 0, 0, 0);
            }

            // Steps over the token after the index without looking at it; in a well-formed
            // statement this is ':='.
            Skip();
            
            var valueExpression = _expressionParser.Parse();

            var target = new BitAssignmentTarget(initial.Value, bitIndex);
            TryConsumeSemicolon();
            return new AssignmentStatement(initial, initial, target, valueExpression);
        }

        /// <summary>
        /// Parses an array assignment statement. If a parsing error is encountered, an empty statement will be returned.
        /// </summary>
        private IStatement ParseArrayAssignment(Token initial)
        {
            try
            {
                // Skip makes '[' current, so ParseExpressionGroups starts at the first index.
                // Errors inside the brackets are recovered there and do not reach this catch.
                Skip();
                var (exprs, _) = _expressionParser.ParseExpressionGroups(TokenType.CloseBracket, Resources.ProgramError_SymbolExpected + " ]");

                // Unlike the declaration paths, a missing ':=' throws, which drops the whole
                // statement through the catch below.
                var assignToken = Peek();
                if (assignToken.Type != TokenType.AssignmentOperator)
                    throw new ParsingException(assignToken, Resources.ProgramError_SymbolExpected + " :=");

                Skip();
                var expression = _expressionParser.Parse();

                var target = new ArrayAssignmentTarget(initial.Value, exprs);
                TryConsumeSemicolon();
                return new AssignmentStatement(initial, initial, target, expression);
            }
            catch (ParsingException ex)
            {
                // Recovery also consumes a following semicolon, so the caller resumes at the next
                // statement.
                Synchronize(ex);
                return new EmptyStatement(initial);
            }
        }

        /// <summary>
        /// Parses a simple type or array declaration statement. If a parsing error is encountered, an empty statement will be returned.
        /// </summary>
        private IStatement ParseDeclaration(Token initial)
        {
            // The first name is the identifier the caller already consumed, and each further name
            // must be preceded by a comma. In 'a b : T' the missing comma is recorded and b is
            // still added, because the failed comma check does not consume b.
            try
            {
                // Parses the list of identifiers
                var identifiers = new List<VariableInDeclarationStatement> { new VariableInDeclarationStatement(initial, initial.Value) };

                while (!Match(TokenType.Colon))
                {
                    ConsumeWithExpectation(TokenType.Comma);

                    var id = ConsumeWithExpectation(TokenType.Identifier);
                    // ConsumeWithExpectation has already recorded an error and returned the
                    // unconsumed token. Throwing here ends the declaration, which also stops the
                    // loop at EoF.
                    if (id.Type != TokenType.Identifier)
                        throw new ParsingException(id, Resources.ParsingError_IdentifierExpected);

                    identifiers.Add(new VariableInDeclarationStatement(id, id.Value));
                }

                // The type starts after the colon; only an identifier or ARRAY is accepted.
                Skip(); // consumes the ':'

                var typeToken = Peek();

                switch (typeToken.Type)
                {
                    case TokenType.Identifier:
                        return ParseSimpleTypeDeclaration(initial, identifiers);
                    case TokenType.ArrayKeyword:
                        return ParseArrayDeclaration(initial, identifiers);
                    default:
                        throw new ParsingException(typeToken, Resources.ProgramError_NoVariableType);
                }
            }
            catch (ParsingException ex)
            {
                // The EmptyStatement is placed at the token where recovery stopped. Inside a VAR
                // block that already holds a declaration, it is then silently ignored.
                Synchronize(ex);
                return new EmptyStatement(Current());
            }
        }

        /// <summary>
        /// Parses a simple type declaration.
        /// </summary>
        private IStatement ParseSimpleTypeDeclaration(Token initial, IEnumerable<VariableInDeclarationStatement> identifiers)
        {
            // The type token is consumed without a type check, because ParseDeclaration already
            // confirmed an identifier. The peeked token after it marks the end of the span in
            // every branch: for 'a : T;' with a at offset 0 and ';' at offset 5, the length is 5 +
            // 1 - 0 = 6.
            var typeToken = Consume();
            var value = typeToken.Value;
            var peek = Peek();
		
            if (Match(TokenType.Semicolon))   
            {
                Skip();
                return new DeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, peek), initial.Line, initial.Column, initial, identifiers, value, null);
            }

            // Checks for an optional assignment at the end
            if (Match(TokenType.AssignmentOperator))
            {
                Skip();

                // With an initializer, the span still ends at ':=' rather than at the expression.
                // The expression goes through ParseExpression, so a bad one becomes an
                // InvalidExpression and the declaration is kept.
                DeclarationStatement declaration = new DeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, peek), initial.Line,
                    initial.Column, initial, identifiers, value, ParseExpression());
                TryConsumeSemicolon();
                return declaration;
            }

            // Neither ';' nor ':=' follows: a missing semicolon is recorded, and the declaration
            // is still returned without an initializer.
            TryConsumeSemicolon();

            return new DeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, peek), initial.Line, initial.Column, initial, identifiers, value, null);
        }

        /// <summary>
        /// Parses an array declaration.
        /// </summary>
        private ArrayDeclarationStatement ParseArrayDeclaration(Token initial, IEnumerable<VariableInDeclarationStatement> identifiers)
        {

            // Consumes the ARRAY keyword
            Consume();

            // Reads '[ranges] OF elementType'; an error there throws out to ParseDeclaration's
            // recovery.
            var (typeName, ranges) = ParseArrayTypeDeclaration();

            // Attempts to parse the optional initializer
            if (Match(TokenType.Semicolon))
            {
                var semicolon = Consume();
                return new ArrayDeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, semicolon), initial.Line, initial.Column, initial, identifiers, typeName, null, ranges);
            }

            // An initializer must be a bracketed list. After ':=', a missing '[' is recorded at
            // the next token and the declaration is returned without initial values.
            if (Match(TokenType.AssignmentOperator))
            {
                
                Skip();

                if (!Match(TokenType.OpenBracket))
                {
                    AddError(new ProgramError(Peek(1), Resources.ProgramError_SymbolExpected + " [", _sourceFile));
                    return new ArrayDeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, Current()), initial.Line,
                        initial.Column, initial, identifiers, typeName, null, ranges);
                }

                Skip();
                // The values are parsed as a list up to ']'; ranges and nested expressions are
                // allowed as items.
                var (exprs, _) = _expressionParser.ParseExpressionGroups(TokenType.CloseBracket, Resources.ProgramError_SymbolExpected + " ]");
                TryConsumeSemicolon();
                return new ArrayDeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, Current()), initial.Line, initial.Column, initial, identifiers, typeName, exprs.ToList(), ranges);
            }
            // Any other token after the type records an error at that token and leaves it
            // unconsumed.
            AddError(new ProgramError(Peek(1), Resources.ProgramError_SymbolExpected + " :", _sourceFile));
            return new ArrayDeclarationStatement(initial.Offset, GetLengthFromTokenToToken(initial, Current()), initial.Line, initial.Column, initial, identifiers, typeName, null, ranges);
        }

        /// <summary>
        /// Expects the cursor before '['. Each dimension is a pair of number literals joined by the
        /// range operator; bounds 1 to 10 and 0 to 3 give the ranges (1, 10) and (0, 3). Stray
        /// tokens are skipped one by one with an error each, and a comma right before ']' is
        /// reported as a missing size. Returns with the element type name as Current; a missing '['
        /// or a non-identifier type throws.
        /// </summary>
        private (string typeName, IList<ArrayRange> ranges) ParseArrayTypeDeclaration()
        {
            // Validates the initialization start and end
            if (!Match(TokenType.OpenBracket))
                throw new ParsingException(Peek(), Resources.ProgramError_SymbolExpected + " [");

            Skip();



            var ranges = new List<ArrayRange>();
            while (!Match(TokenType.CloseBracket, TokenType.OfKeyword, TokenType.Semicolon, TokenType.EoF))
            {
                if (Match(TokenType.NumberLiteral))
                {
                    ranges.Add(ParseRange());
                }

                else if (Match(TokenType.Comma))
                {
                    Skip();
                    if(Peek().Type == TokenType.CloseBracket)
                        AddError(new ProgramError(Current(), Resources.ProgramError_ExpectedArraySize, _sourceFile));
                }

                else
                {
                    Skip();
                    AddError(new ProgramError(Current(), Resources.ProgramError_IntLiteralIsExpected, _sourceFile));
                }
            }

            // Consumes whichever token ended the loop; with well-formed input that is the ']'.
            Skip();
            ConsumeWithExpectation(TokenType.OfKeyword, Resources.ProgramError_KeywordIsExpected + " of");

            var typeNameToken = Consume();

            if (typeNameToken.Type != TokenType.Identifier)
                throw new ParsingException(typeNameToken, Resources.ProgramError_NoVariableType);

            return (typeNameToken.Value, ranges);
        }

        /// <summary>
        /// Reads one 'low range high' dimension, with the cursor before low. All three tokens are
        /// checked together, and any mismatch throws one error spanning from low through the token
        /// two ahead. On success, Skip(2) makes high Current.
        /// </summary>
        private ArrayRange ParseRange()
        {
            var firstIdx = Consume();
            var separator = Peek();
            var secondIdx = Peek(2);

            var first = -1;
            var second = -1;
            // The bounds are used only when all three checks pass; otherwise the exception below
            // is thrown before they are read.
            var hasFirst = firstIdx.Type == TokenType.NumberLiteral && int.TryParse(firstIdx.Value, out first);
            var hasSeparator = separator.Type == TokenType.RangeOperator;
            var hasSecond = secondIdx.Type == TokenType.NumberLiteral && int.TryParse(secondIdx.Value, out second);

            if (!hasFirst || !hasSeparator || !hasSecond)
                throw new ParsingException(firstIdx.Offset, firstIdx.Column, firstIdx.Line, GetLengthFromTokenToToken(firstIdx, secondIdx), Resources.ParsingError_RangeForArrayShouldBeSetIntInt);

            Skip(2);
            return new ArrayRange(first, second);
        }

        #endregion

        #region Assignment

        /// <summary>
        /// The identifier is consumed; Skip passes the ':=' that ParseDeclarationOrAssignment
        /// already saw.
        /// </summary>
        private AssignmentStatement ParseAssignment(Token initial)
        {
            Skip();
            var right = ParseExpression();
            TryConsumeSemicolon();
            return new AssignmentStatement(initial, initial, new VariableAssignmentTarget(initial.Value), right);
        }

        /// <summary>
        /// Parses statements until the next token is in _endBlockList; that token is left
        /// unconsumed for the caller to check. Each failed statement is recovered and dropped, so
        /// the result holds only statements that parsed.
        /// </summary>
        private IEnumerable<IStatement> ParseBody()
        {
            List<IStatement> statements = new List<IStatement>();
            while (!Match(_endBlockList))
            {
                try
                {
                    // When no tokens remain, Peek returns _eof. After this error is recovered, the
                    // loop test sees EoF and stops instead of reading past the list.
                    if (_position + 1 >= _tokens.Count)
                        throw new ParsingException(Current(), Resources.ParsingError_ReachedEOFBeforeExpectedToken);

                    var token = Consume();
                    var s = ParseStatement(token);

                    statements.Add(s);
                }
                catch (ParsingException e)
                {
                    Synchronize(e);
                }
            }

            return statements;
        }
        #endregion
        
        /// <summary>
        /// Records the error, then skips tokens until the next one is in _syncList or is EoF; the
        /// token it stops at is not consumed. Only a stopping ';' is consumed, and only when
        /// shouldSkipSemicolon is true. Expression-level callers pass false so the enclosing
        /// statement can still consume its own ';'. For 'x := 1 + ;' the failure is at ';', nothing
        /// is skipped, and ParseAssignment then consumes the semicolon.
        /// </summary>
        private void Synchronize(ParsingException e, bool shouldSkipSemicolon = true)
        {
            AddError(new ProgramError(e.Offset, e.Line, e.Column, e.Length, e.Message, _sourceFile));
            
            Token token = Peek();
            while (!IsAtEnd(token))
            {
                if (Match(token, _syncList))
                    break;

                Skip();
                token = Peek();
            }

            if(shouldSkipSemicolon)
                if (token.Type == TokenType.Semicolon)
                    Skip();
        }

        /// <summary>
        /// Wraps the expression parser for statement-level callers. On error it recovers without
        /// consuming a semicolon and returns an InvalidExpression covering from the expression's
        /// first token to the token recovery stopped before.
        /// </summary>
        public IExpression ParseExpression()
        {
            var first = Peek();

            try
            {
                return _expressionParser.Parse();
            }
            catch (ParsingException ex)
            {
                Synchronize(ex, false);
                // The shared _eof token has fixed position values, so when recovery ran to the end
                // of input the difference can be negative; it is clamped to 0.
                var length = GetLengthFromTokenToToken(first, Peek());
                return new InvalidExpression(first.Offset, length >= 0 ? length : 0, first.Line, first.Column);
            }
        }

        #region Utils

        #region Peek

        /// <summary>
        /// Both instance Match forms test the next token, not the current one; the static form
        /// tests the token it is given.
        /// </summary>
        private bool Match(TokenType type) => Peek().Type == type;

        private static bool Match(Token token, params TokenType[] types) => types.Any(t => t == token.Type);

        private bool Match(params TokenType[] types)
        {
            var next = Peek(1).Type;
            return types.Any(t => t == next);
        }

        /// <summary>
        /// Gets a token at the current position, without changing it.
        /// </summary>
        private Token Current()
        {
            // Past the end of the list, the shared _eof is returned instead of indexing out of
            // range.
            if (_position >= _tokens.Count)
                return _eof;
            return _tokens[_position];
        }

        /// <summary>
        /// Gets a token some depth after the current one, without changing it.
        /// </summary>
        private Token Peek(int depth = 1)
        {
            // Depth 1 is the next unconsumed token; Peek(2) is the one after it, as ParseRange
            // uses it.
            if (_position + depth >= _tokens.Count)
                return _eof;
            return _tokens[_position + depth];
        }

        #endregion

        /// <summary>
        /// Advances first, then reads the list directly, with no _eof fallback.
        /// </summary>
        private Token Consume() => _tokens[++_position];

        /// <summary>
        /// Consumes the next token if it is of the expected type. Otherwise adds an error and returns the next token without consuming it.
        /// </summary>
        private Token ConsumeWithExpectation(TokenType expected, string error = null)
        {
            // When the token differs, a generated message naming the found token and the expected
            // type is used unless the caller supplied one.
            var peek = Peek();
            if (peek.Type != expected)
            {
                AddError(new ProgramError(peek, error ?? Resources.ProgramError_UnknownToken + " " + peek.Value +  ". " + Resources.ProgramError_SymbolExpected + " " + expected.ToUserString(), _sourceFile));
                // Returning the unconsumed token lets the caller keep going as if the expected
                // token were present; the same token is then read again by the next step.
                return peek;
            }

            return Consume();
        }

        /// <summary>
        /// Consumes the next token if it is a semicolon. Otherwise adds an error and returns the next token without consuming it.
        /// </summary>
        private Token TryConsumeSemicolon()
        {
            var peek = Peek();
            if (peek.Type != TokenType.Semicolon)
            {
                var current = Current();
                // The error is placed just after the last consumed token, with length 1. With
                // Current at offset 10, column 5 and length 3, it points at offset 13, column 8.
                AddError(new ProgramError(current.Offset + current.Length, current.Line, current.Column + current.Length, 1, Resources.ProgramError_SemicolonIsExpected, _sourceFile));
                return peek;
            }

            return Consume();
        }

        /// <summary>
        /// The token before Current. ParseFunction uses it to end the span after SkipUntil, and
        /// ParseExpressionGroups uses it to point back at a trailing comma.
        /// </summary>
        private Token Previous() => _tokens[_position - 1];

        /// <summary>
        /// If the next token already matches or is EoF, nothing is consumed. Otherwise tokens are
        /// consumed one by one until a consumed token matches or is EoF, and that token becomes
        /// Current. With 'x y END_FUNCTION' ahead, x, y and END_FUNCTION are all consumed. Returns
        /// Current.
        /// </summary>
        private Token SkipUntil(params TokenType[] types)
        {
            var next = Peek(1);
            
            while (!types.Any(t => t == next.Type) && next.Type != TokenType.EoF)
                next = Consume();

            return Current();
        }

        private void Skip(int count = 1)
        {
            _position += count;
        }

        private void AddError(ProgramError error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Span from the start of first to the end of second, including both. First at offset 4 and
        /// second at offset 9 with length 3 give 9 + 3 - 4 = 8.
        /// </summary>
        private static int GetLengthFromTokenToToken(Token first, Token second) => second.Offset + second.Length - first.Offset;
        
        private static bool IsAtEnd(Token t) => t.Type == TokenType.EoF;

        #endregion
    }
}
