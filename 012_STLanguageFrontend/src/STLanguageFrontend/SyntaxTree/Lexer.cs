/*
 * Turns a Structured Text source string into a flat list of tokens in one forward pass. Lex peeks
 * at the next character and hands off to a Create* helper. The helper moves the shared cursor
 * (_offset, _line, _column) past the characters it claims and returns one token. Whitespace and
 * line breaks move the cursor without producing a token. Cursor movement goes mostly through Skip
 * and Consume. Peek returns '\0' once the input is used up, which Lex turns into an EoF token.
 * Comments and unrecognised text are kept as Comment and Unknown tokens rather than dropped.
 */
using Jalmenex.STLanguageFrontend.Properties;
using System;
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// A class for parsing input into StructuredText-tokens
    /// </summary>
    public class Lexer
    {
        /// <summary>
        /// The whole source text, never changed; token values are either fixed strings or
        /// substrings of it.
        /// </summary>
        private readonly string _input;
        /// <summary>
        /// Column of the last consumed character on the current line, 0 before the first one, so
        /// tokens get 1-based columns.
        /// </summary>
        private int _column;

        // starting at -1 because Consume() will increase the offset for the first char.
        private int _offset = -1;

        /// <summary>
        /// 1-based line counter, raised by MoveLexerToNextLine and by line feeds inside block
        /// comments.
        /// </summary>
        private int _line = 1;

        /// <summary>
        /// Creates a new instance of a Lexer which works on the given input.
        /// The input can afterwards be consumed by calling Lex
        /// </summary>
        /// <param name="input">Input to use lexing from</param>
        public Lexer(string input)
        {
            _input = input;
        }

        /// <summary>
        /// Consumes the input given in the constructor.
        /// </summary>
        /// <returns>Returns a list of tokenized tokens consumed from input</returns>
        public IEnumerable<Token> Lex()
        {
            var tokens = new List<Token>();

            // The loop ends only once _offset reaches or passes the input length. No state is
            // reset, so a second Lex call on the same instance returns an empty list.
            while (_offset < _input.Length)
            {
                var current = Peek();
                // Line breaks are tested before char.IsWhiteSpace, which would also match them, so
                // that they advance _line and reset _column.
                if (current == '\r' || current == '\n')
                {
                    MoveLexerToNextLine();
                }
                else if (char.IsWhiteSpace(current))
                {
                    Consume(); // just continune to next state
                }
                else if (char.IsLetter(current)) // we will accept keywords also if written in small or mixed letters
                {
                    // Only a letter can start an identifier or keyword; digits and underscores are
                    // accepted after it, so '_x' falls through to the Unknown branch.
                    tokens.Add(CreateLetterBasedToken());
                }
                else if (char.IsDigit(current))
                {
                    // A leading digit always starts a number, while '.5' lexes as a Dot followed
                    // by the number 5.
                    tokens.Add(CreateNumberToken());
                }
                else if (current == '+')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.Addition, "+"));
                }
                else if (current == '-')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.Minus, "-"));
                }
                else if (current == '/')
                {
                    // Chooses between the division operator and a '//' comment running to the end
                    // of the line.
                    tokens.Add(CreateDivisionOrCommentToken());
                }
                else if (current == '*')
                {
                    tokens.Add(CreateMultOrPowerToken());
                }
                else if (current == '=')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.EqualsOperator, "="));
                }
                else if (current == '<')
                {
                    tokens.Add(CreateLesserOperator());
                }
                else if (current == '>')
                {
                    tokens.Add(CreateGreaterOperator());
                }
                else if (current == ';')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.Semicolon, ";"));
                }
                else if (current == ':')
                {
                    // A following '=' makes the assignment operator ':=', otherwise a lone ':' is
                    // produced.
                    tokens.Add(CreateColonOrAssignmentToken());
                }
                else if (current == '[')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.OpenBracket, "["));
                }
                else if (current == ']')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.CloseBracket, "]"));
                }
                else if (current == '(')
                {
                    // '(' directly followed by '*' opens a block comment that ends at '*)'.
                    tokens.Add(CreateCommentOrOpenParenthesisToken());
                }
                else if (current == ')')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.CloseParenthesis, ")"));
                }
                else if (current == ',')
                {
                    tokens.Add(CreateSingleCharToken(TokenType.Comma, ","));
                }
                else if (current == '.')
                {
                    // A second dot makes the range operator '..'.
                    tokens.Add(CreateDotOrRangeToken());
                }
                else if (current == '&')
                {
                    // '&' yields the same token type as the word AND.
                    tokens.Add(CreateSingleCharToken(TokenType.AndOperator, "&"));
                }
                else if (current == '\0')
                {
                    tokens.Add(new Token(++_offset, _line, ++_column, Resources.EndOfFile, TokenType.EoF));
                }
                else
                {
                    // Anything else starts an Unknown token that takes every character up to the
                    // next whitespace or the end, including characters that would otherwise form
                    // valid tokens, so '#x;' becomes one Unknown token.
                    tokens.Add(CreateUnknownToken());
                }
            }

            return tokens;
        }

        /// <summary>
        /// Entered with the cursor before '.'; Skip moves onto it. If another '.' follows, the
        /// range token takes the first dot's offset and column, and a second Skip consumes the
        /// other dot.
        /// </summary>
        private Token CreateDotOrRangeToken()
        {
            Token CreateRangeToken()
            {
                var token = new Token(_offset, _line, _column, "..", TokenType.RangeOperator);
                Skip();
                return token;
            }

            Skip();
            if (Peek() == '.')
            {
                return CreateRangeToken();
            }

            return new Token(_offset, _line, _column, ".", TokenType.Dot);
        }

        private Token CreateGreaterOperator()
        {
            Token CreateGreaterOrEqualsToken()
            {
                // The token is built before the second Skip, so its offset and column are those of
                // '>', not of '='.
                var token = new Token(_offset, _line, _column, ">=", TokenType.GreaterOrEqualsOperator);
                Skip();
                return token;
            }

            Skip();

            var current = Peek();
            return current == '=' ? CreateGreaterOrEqualsToken() : new Token(_offset, _line, _column, ">", TokenType.GreaterOperator);
        }

        private Token CreateLesserOperator()
        {
            // Shared by '<=' and '<>'; as with the other two-character operators, the recorded
            // position is that of '<'.
            Token CreateCompoundToken(string value, TokenType type)
            {
                var token = new Token(_offset, _line, _column, value, type);
                Skip();
                return token;
            }

            Skip();

            var current = Peek();
            switch (current)
            {
                case '=':
                    return CreateCompoundToken("<=", TokenType.LesserOrEqualsOperator);

                case '>':
                    return CreateCompoundToken("<>", TokenType.NotEqualsOperator);

                default:
                    return new Token(_offset, _line, _column, "<", TokenType.LesserOperator);
            }
        }

        /// <summary>
        /// Entered before ':'. After Skip lands on it, ':=' is positioned at the colon and the '='
        /// is consumed by the inner function.
        /// </summary>
        private Token CreateColonOrAssignmentToken()
        {
            Token CreateAssignmentToken()
            {
                var token = new Token(_offset, _line, _column, ":=", TokenType.AssignmentOperator);
                Skip();
                return token;
            }

            Skip();
            if (Peek() != '=')
            {
                return new Token(_offset, _line, _column, ":", TokenType.Colon);
            }
            else
            {
                return CreateAssignmentToken();
            }
        }

        /// <summary>
        /// Entered before '('. Skip lands on it, and the block comment is then read from this
        /// position.
        /// </summary>
        private Token CreateCommentOrOpenParenthesisToken()
        {
            Skip();
            if (Peek() != '*')
            {
                return new Token(_offset, _line, _column, "(", TokenType.OpenParenthesis);
            }
            else
            {
                return CreateMultilineCommentToken();
            }
        }

        /// <summary>
        /// Called with _offset on the '(' of '(*'. The returned Comment token has the offset of the
        /// first text character and the line where the comment starts, but the column reached after
        /// the comment.
        /// </summary>
        private Token CreateMultilineCommentToken()
        {
            var initialOffset = _offset + 2; // offset + (
            var initialLine = _line;
            // Skip steps over '*'; Consume then reads the first comment character, or '\0' if the
            // input ends there.
            Skip();
            var value = Consume();

            while (value != '\0')
            {
                // Only '\n' counts as a line break here; a '\r' before it is treated as ordinary
                // text and stays in the content.
                if (value == '\n')
                {
                    value = this.Consume();
                    _column = 0;
                    _line++;
                    continue;
                }

                // A '*' closes the comment only when ')' follows directly. Skip then lands on ')',
                // leaving _offset on the comment's last character.
                if (value == '*')
                {
                    var next = Peek();
                    if (next == ')')
                    {
                        Skip();
                        break;
                    }
                }

                value = Consume();
            }

            // Consume moved _offset one past the end. Stepping back puts it on the last character,
            // so Lex's next Peek sees '\0' and emits the EoF token.
            if (value == '\0')
            {
                --_offset;
            }

            // An unterminated comment keeps everything to the end of the input; otherwise '*)' is
            // cut off. For '(*ab*)' at offset 0, initialOffset is 2 and _offset ends at 5 on ')',
            // so the length 5 - 2 - 1 = 2 gives 'ab'.
            var content = value == '\0' ? _input.Substring(initialOffset) : _input.Substring(initialOffset, _offset - initialOffset - 1);

            return new Token(initialOffset, initialLine, _column, content, TokenType.Comment);
        }

        /// <summary>
        /// Skip comes first so the token gets the offset and 1-based column of the character
        /// itself.
        /// </summary>
        private Token CreateSingleCharToken(TokenType type, string value)
        {
            Skip();
            return new Token(_offset, _line, _column, value, type);
        }

        /// <summary>
        /// Reads a leading letter followed by letters, digits or underscores. The value keeps its
        /// original spelling while the keyword lookup ignores case, so 'End_If' gives an
        /// EndIfKeyword token with value 'End_If'.
        /// </summary>
        private Token CreateLetterBasedToken()
        {
            // Position of the first letter, which Lex has only peeked at, not consumed.
            var initialOffset = _offset + 1;
            var initialColumn = _column + 1;

            // grab latters until whitespace or EOF || letters, digits and underscore
            while (char.IsLetterOrDigit(Peek()) || Peek() == '_')
            {
                Skip();
            }

            // _offset now sits on the word's last character, hence the + 1: for 'ab1' starting
            // from offset -1, _offset ends at 2 and the length is 3.
            var value = _input.Substring(initialOffset, _offset - initialOffset + 1);

            // if matches a keyword
            var type = value.ToLowerInvariant() switch
            {
                "program" => TokenType.ProgramKeyword,
                "begin" => TokenType.BeginKeyword,
                "end" => TokenType.EndKeyword,
                "function" => TokenType.FunctionKeyword,
                "end_function" => TokenType.EndFunctionKeyword,
                "array" => TokenType.ArrayKeyword,
                "true" => TokenType.TrueLiteral,
                "false" => TokenType.FalseLiteral,
                "and" => TokenType.AndOperator,
                "or" => TokenType.OrOperator,
                "not" => TokenType.NotOperator,
                "xor" => TokenType.XorOperator,
                "mod" => TokenType.ModOperator,
                "if" => TokenType.IfKeyword,
                "then" => TokenType.ThenKeyword,
                "elsif" => TokenType.ElseIfKeyword,
                "else" => TokenType.ElseKeyword,
                "end_if" => TokenType.EndIfKeyword,
                "case" => TokenType.CaseKeyword,
                "of" => TokenType.OfKeyword,
                "end_case" => TokenType.EndCaseKeyword,
                "while" => TokenType.WhileKeyword,
                "do" => TokenType.DoKeyword,
                "end_while" => TokenType.EndWhileKeyword,
                "repeat" => TokenType.RepeatKeyword,
                "until" => TokenType.UntilKeyword,
                "end_repeat" => TokenType.EndRepeatKeyword,
                "var" => TokenType.VarKeyword,
                "var_input" => TokenType.VarInputKeyword,
                "end_var" => TokenType.EndVarKeyword,
                "for" => TokenType.ForKeyword,
                "to" => TokenType.ToKeyword,
                "by" => TokenType.ByKeyword,
                "end_for" => TokenType.EndForKeyword,
                "return" => TokenType.ReturnKeyword,
                "exit" => TokenType.ExitKeyword,
                "continue" => TokenType.ContinueKeyword,
                _ => TokenType.Identifier,
            };

            // Any word missing from the table, for example the type name 'REAL', becomes an
            // Identifier.
            return new Token(initialOffset, _line, initialColumn, value, type);
        }

        private Token CreateDivisionOrCommentToken()
        {
            Token token;
            // Peek(_offset + 1) looks two characters ahead, at the character after this '/', which
            // Lex has only peeked at.
            if (Peek(_offset + 1) != '/') // single line comment starts with //
            {
                token = CreateSingleCharToken(TokenType.Division, "/");
            }
            else
            {
                token = CreateSingleLineCommentToken();
            }

            return token;
        }

        private Token CreateSingleLineCommentToken()
        {
            // _offset + 1 and _offset + 2 are the two slashes, so the value starts right after
            // them; a space after '//' stays in the value.
            var initialOffset = _offset + 3; // remove prevalent //_
            Skip(2); // starting chars

            // The line break is left unconsumed so that Lex's loop counts the line; reaching the
            // end of the input also stops the scan.
            while (Peek() != '\r' && Peek() != '\n' && Peek() != '\0') // while is inside of line
            {
                Skip();
            }

            var value = _input.Substring(initialOffset, _offset - initialOffset + 1);
            // The offset is that of the first text character, while the column is the one reached
            // at the comment's end.
            return new Token(initialOffset, _line, _column, value, TokenType.Comment);
        }

        private void MoveLexerToNextLine()
        {
            // Consume takes the break character. Anything other than '\n' is treated as the '\r'
            // of a '\r\n' pair, and the next character is skipped as well.
            if (Consume() != '\n')
            {
                Skip(); // windows line break
            }

            _line++;
            _column = 0;
        }

        /// <summary>
        /// Same two-character pattern as the comparison operators: the '**' token carries the
        /// position of the first '*'.
        /// </summary>
        private Token CreateMultOrPowerToken()
        {
            Skip(); // skip first *
            if (Peek() == '*')
            {
                var token = new Token(_offset, _line, _column, "**", TokenType.Power);
                Skip(); // another *
                return token;
            }

            return new Token(_offset, _line, _column, "*", TokenType.Multiplication);
        }

        /// <summary>
        /// The peeked character is never whitespace or '\0', because earlier branches handle those,
        /// so at least one character is taken. The stored column is that of the last character
        /// taken.
        /// </summary>
        private Token CreateUnknownToken()
        {
            var current = Peek();
            var offset = _offset + 1;
            while (!char.IsWhiteSpace(current) && current != '\0')
            {
                Skip();
                current = Peek();
            }

            var value = _input.Substring(offset, _offset - offset + 1);
            return new Token(offset, _line, _column, value, TokenType.Unknown);
        }

        /// <summary>
        /// Accepts digits, at most one '.' that has a digit after it, and at most one 'e' or 'E'
        /// with an optional sign. '2E-3' yields the NumberLiteral '2E-3'; '1..5' yields '1',
        /// leaving the range operator for Lex.
        /// </summary>
        private Token CreateNumberToken()
        {
            // GetValue :: (start, end) -> substring of available data
            string GetValue(int originalPosition)
            {
                // Text from the first digit up to and including _offset.
                return _input.Substring(originalPosition, _offset - originalPosition + 1);
            }

            var current = Peek();
            var initialOffset = _offset + 1;
            var initialColumn = _column + 1;
            var isDigit = char.IsDigit(current);
            var hasDot = false;
            var hasExponent = false;

            // isDigit says whether current, the next unconsumed character, is a digit; the loop
            // runs while that character can still extend the number.
            while (isDigit || (!hasDot && current == '.') || (!hasExponent && (current == 'e' || current == 'E')))
            {
                if (isDigit)
                {
                    Skip();
                    current = Peek();
                }
                else if (!hasDot && current == '.')
                {
                    // Looks past the dot without consuming it. If a digit follows, Skip consumes
                    // only the dot, and the digit branch then takes the digit because isDigit is
                    // already true.
                    var lookAhead = Peek(_offset + 1);
                    isDigit = char.IsDigit(lookAhead);
                    if (isDigit)
                    {
                        Skip(); // the dot
                        hasDot = true;
                        continue;
                    }

                    // The number ends before the first dot, so '1..5' lexes as number, range,
                    // number.
                    if (lookAhead == '.') // range operator
                    {
                        break;
                    }

                    // A dot followed by neither a digit nor a dot ends the token as Unknown
                    // holding the text before the dot. The dot is left for Lex, so '3.x' gives
                    // Unknown '3', Dot, Identifier 'x'.
                    return new Token(_offset, _line, initialColumn, GetValue(initialOffset), TokenType.Unknown);
                }
                else
                {
                    Skip(); // the exponent char
                    // Peeks past 'e' or 'E'. A sign is consumed and digits must follow; a digit is
                    // left for the digit branch. Anything else gives an Unknown token up to and
                    // including the exponent letter, as for '5e' or '5ex'.
                    var sign = Peek();
                    if (sign == '+' || sign == '-')
                    {
                        Skip();
                        hasExponent = true;
                        current = Peek();
                    }
                    else if (char.IsDigit(sign))
                    {
                        hasExponent = true;
                        current = sign;
                    }
                    else
                    {
                        return new Token(_offset, _line, initialColumn, GetValue(initialOffset), TokenType.Unknown);
                    }
                }

                isDigit = char.IsDigit(current);
            }

            // The token uses the offset and column of the first digit.
            return new Token(initialOffset, _line, initialColumn, GetValue(initialOffset), TokenType.NumberLiteral);
        }

        /// <summary>
        /// Returns the character after _offset without moving, or '\0' once that position is at or
        /// past the end.
        /// </summary>
        private char Peek()
        {
            if (_input.Length <= _offset + 1)
            {
                return '\0';
            }
            else
            {
                return _input[_offset + 1];
            }
        }

        /// <summary>
        /// Returns the character at fromPosition + 1, so Peek(_offset + 1) looks two characters
        /// past the cursor; returns '\0' past the end.
        /// </summary>
        private char Peek(int fromPosition)
        {
            if (_input.Length <= fromPosition + 1)
            {
                return '\0';
            }
            else
            {
                return _input[fromPosition + 1];
            }
        }

        /// <summary>
        /// Advances by one and returns the new character, or '\0' once past the end. Unlike Skip it
        /// reports the end, which the block-comment loop relies on.
        /// </summary>
        private char Consume()
        {
            _column++;
            if (_input.Length <= ++_offset)
            {
                return '\0'; // null
            }
            else
            {
                return _input[_offset];
            }
        }

        /// <summary>
        /// Moves offset and column together without checking the input length, so _offset can end
        /// past the end, which also stops Lex's loop.
        /// </summary>
        private void Skip(int number = 1)
        {
            _column += number;
            _offset += number;
        }
    }
}
