/*
 * Turns a syntax tree from the language front end into Python source text. Transpile dispatches on
 * each node's type: expressions come back as bare text, while statements come back already
 * indented. Statements that open a block write a header line and pass their children to
 * TranspileBody. Indentation is one shared counter that TranspileBody raises for a block and
 * lowers afterwards, so every emitter must leave it as it found it. Function text is built whole
 * and then scanned for a placeholder that return statements leave behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace STEditor.Transpiler
{
    internal class PyhtonTranspiler
    {
        /// <summary>
        /// Current indent depth, in steps of four spaces, shared by all emitters; whatever raises
        /// it restores it before returning.
        /// </summary>
        private int _nestingLevel;

        public string Transpile(AbstractSyntaxTree tree)
        {
            // Reset because the counter lives on the instance and persists between calls.
            _nestingLevel = 0;
            var transpiledTree = new StringBuilder();
            foreach (var node in tree.RootNodes)
            {
                // Each root wraps its real node in InnerNode, and one line break is appended after
                // every root's text.
                var transpiledNode = Transpile(node.InnerNode);
                transpiledTree.AppendLine(transpiledNode);
            }
            return transpiledTree.ToString();
        }

        private string Transpile(ISyntaxNode innerNode)
        {
            // C# takes the first case whose type matches, so where one node type derives from
            // another, the earlier case decides the output; statement cases add their own
            // indentation, and expression cases never do.
            switch (innerNode)
            {
                case BooleanExpression bool_:
                    return bool_.Value ? "True" : "False";

                case Jalmenex.STLanguageFrontend.SyntaxTree.Expressions.IntegerExpression int_:
                    return int_.Value.ToString(CultureInfo.InvariantCulture);

                case Jalmenex.STLanguageFrontend.SyntaxTree.Expressions.FloatExpression float_:
                    return float_.Value.ToString(CultureInfo.InvariantCulture);

                case ModuloExpression mod_:
                    return Transpile(mod_.Left) + " % " + Transpile(mod_.Right);

                case Jalmenex.STLanguageFrontend.SyntaxTree.Expressions.BinaryExpression bin_:
                    return Transpile(bin_.Left) + " " + bin_.Operation + " " + Transpile(bin_.Right);

                case GroupingExpression grouping_:
                    return "(" + Transpile(grouping_.Children.First()) + ")";

                case FunctionInvocationExpression fInvoke_:
                    return fInvoke_.Name + "(" + CommaSeparatedExpressions(fInvoke_.Children) + ")";

                case ArrayIndexInvocationExpression arrayAccess_:
                    // Each index gets its own pair of brackets, so indices i and j on a give
                    // a[i][j].
                    return arrayAccess_.Name + BracketExpressions(arrayAccess_.InvocationExpressions);

                case VariableStatement vars_:
                    return TranspileVariableBlock(vars_);

                case DeclarationStatement decl_:
                    return TranspileDeclarations(decl_);

                case Jalmenex.STLanguageFrontend.SyntaxTree.Statements.VariableInDeclarationStatement varexpr_:
                    // Inside a declaration only the name is emitted, which is how function
                    // parameters become the def's argument list.
                    return varexpr_.Name ?? "";

                case Jalmenex.STLanguageFrontend.SyntaxTree.Statements.AssignmentStatement assignment_:
                    return NestingToSpaces(_nestingLevel) + TranspileAssignment(assignment_.Target) + " = " + Transpile(assignment_.Expression);

                case Jalmenex.STLanguageFrontend.SyntaxTree.Statements.FunctionStatement function_:
                    return TranspileFunction(function_);

                case Jalmenex.STLanguageFrontend.SyntaxTree.Statements.IfStatement if_:
                    return TranspileIf(if_);

                case CaseOfStatement case_:
                    return TranspileCase(case_);

                case WhileStatement while_:
                    return TranspileWhile(while_);

                case RepeatStatement repeat_:
                    return TranspileRepeat(repeat_);

                case ForStatement for_:
                    return TranspileFor(for_);

                case ContinueStatement cont_:
                    return NestingToSpaces(_nestingLevel) + "continue";

                case ExitStatement exit_:
                    // ExitStatement leaves the loop, so it maps to Python break.
                    return NestingToSpaces(_nestingLevel) + "break";

                case ProgramStatement prog_:
                    return TranspileProgram(prog_);

                case ProgramBlockStatement progBlock_:
                    return TranspileBlock(progBlock_);

                case ReturnStatement return_:
                    // The enclosing function's name is not known here, so a placeholder is
                    // written; TranspileFunction swaps it for the result variable once the body is
                    // built.
                    return NestingToSpaces(_nestingLevel) + "return &var&";

                case EmptyStatement _:
                    return "";

                default:
                    return innerNode.ToString() ?? "";
            }
        }

        private string TranspileAssignment(IAssignmentTarget target)
        {
            switch (target)
            {
                case ArrayAssignmentTarget arrayAssignmentTarget:
                    return arrayAssignmentTarget.Identifier + BracketExpressions(arrayAssignmentTarget.InvocationExpressions);

                case VariableAssignmentTarget variableAssignmentTarget:
                    return variableAssignmentTarget.Identifier ?? "";

                default:
                   return $"{target}";
            }
        }

        private string TranspileCase(CaseOfStatement cs)
        {
            var sb = new StringBuilder();
            var allCaseStatements = cs.Cases.ToArray();
            if (allCaseStatements.Length == 0)
            {
                return "";
            }
            for (int i = 0; i < allCaseStatements.Length; ++i)
            {
                var ifWord = i == 0 ? "if" : "elif";
                // The selector is compared with each value and the comparisons are joined with
                // "or". For example, selector x with a case holding 1 and 2 and then one holding 3
                // gives "if x == 1 or x == 2:" and then "elif x == 3:". The selector is transpiled
                // again for every value.
                var conditions = allCaseStatements[i].Conditions.Select(e => Transpile(cs.Condition) + " == " + Transpile(e)).Aggregate((p, c) => p + " or " + c) ?? "";
                sb.AppendLine(NestingToSpaces(_nestingLevel) + ifWord + " " + conditions + ":");
                TranspileBody(allCaseStatements[i].Body, sb);
            }
            if (cs.Else != null)
            {
                sb.AppendLine(NestingToSpaces(_nestingLevel) + "else:");
                TranspileBody(cs.Else.Children, sb);
            }
            return sb.ToString();
        }

        private string TranspileVariableBlock(VariableStatement v)
        {
            if (!v.Variables.Any())
            {
                return "";
            }
            return v.Variables.Select(d => Transpile(d)).Aggregate((p, c) => p + "\n" + c);
        }

        private string TranspileDeclarations(DeclarationStatement d)
        {
            string ArrayDeclaration(ArrayDeclarationStatement ad)
            {
                var sb = new StringBuilder();
                foreach (var expression in d.Variables)
                {
                    // Every name declared together gets its own list, built from the default
                    // values, or [] when none are given.
                    sb.AppendLine(NestingToSpaces(_nestingLevel) + expression.Name + " = " + ArrayDefaultValues(ad.DefaultValues ?? new List<IExpression>(0)));
                }
                return sb.ToString();
            }

            string ArrayDefaultValues(IList<IExpression> defaults)
            {
                return defaults.Count == 0 ? "[]" : "[" + CommaSeparatedExpressions(defaults) + "]";
            }

            string SimpleDeclaration()
            {
                var sb = new StringBuilder();
                foreach (var expression in d.Variables)
                {
                    // Without an explicit default, the type's zero value is used, so two integer
                    // names declared together give "a = 0" and "b = 0".
                    sb.AppendLine(NestingToSpaces(_nestingLevel) + expression.Name + " = " + (d.DefaultValue == null ? DefaultValue(d.Type) : Transpile(d.DefaultValue)));
                }
                return sb.ToString();
            }

            return d is ArrayDeclarationStatement a ? ArrayDeclaration(a) : SimpleDeclaration();
        }

        private string TranspileFor(ForStatement fs)
        {
            string range;
            string step = fs.Iterator == null ? "" : ", " + Transpile(fs.Iterator);
            // Python's range stops before its end, but the loop includes its limit, so the end is
            // moved one past it. The direction is judged only by whether the step's text starts
            // with a minus sign.
            string end = Transpile(fs.Limit) + (step.StartsWith(", -") ? " - 1" : " + 1"); // TO includes the limit, counting up or down
            // A literal start of 0 with no step allows the one-argument range form; any other
            // start, or any step, needs the full form. For example, i from 0 to 9 gives "range(9 +
            // 1)", and i from 10 to 1 by -1 gives "range(10, 1 - 1, -1)".
            if (!(fs.CounterVariable.Expression is Jalmenex.STLanguageFrontend.SyntaxTree.Expressions.IntegerExpression startvalue_ && startvalue_.Value == 0) || fs.Iterator != null)
            {
                range = $"range({Transpile(fs.CounterVariable.Expression)}, {end}{step})";
            }
            else
            {
                range = "range(" + end + ")";
            }

            var sb = new StringBuilder();
            sb.AppendLine(NestingToSpaces(_nestingLevel) + "for " + fs.CounterVariable.Target.Identifier + " in " + range + ":");
            TranspileBody(fs.Body, sb);
            return sb.ToString();
        }

        private string TranspileBlock(ProgramBlockStatement bs)
        {
            var sb = new StringBuilder();
            TranspileBody(bs.Children, sb);
            return sb.ToString();
        }

        private string TranspileProgram(ProgramStatement ps)
        {
            // Lowered first because TranspileBody raises it again, so the program's statements sit
            // at the program's own level rather than one deeper.
            _nestingLevel--;
            var sb = new StringBuilder();
            TranspileBody(ps.Children, sb);
            _nestingLevel++;
            return sb.ToString();
        }

        private string TranspileWhile(WhileStatement ws)
        {
            var sb = new StringBuilder();
            sb.AppendLine(NestingToSpaces(_nestingLevel) + "while " + Transpile(ws.Condition) + ":");
            TranspileBody(ws.Body, sb);

            return sb.ToString();
        }

        private string TranspileRepeat(RepeatStatement rs)
        {
            // Execute once, then go to while-loop

            var sb = new StringBuilder();
            // The same cancelling trick emits the body once at the current level, before the loop,
            // so it always runs at least once. The loop then repeats it while the condition is
            // still false.
            _nestingLevel--;
            TranspileBody(rs.Body, sb);
            _nestingLevel++;
            sb.AppendLine(NestingToSpaces(_nestingLevel) + "while not (" + Transpile(rs.Condition) + "):");
            TranspileBody(rs.Body, sb);

            return sb.ToString();
        }

        private string TranspileIf(IfStatement ifs)
        {
            var sb = new StringBuilder();

            sb.AppendLine(NestingToSpaces(_nestingLevel) + "if " + Transpile(ifs.Condition) + ":");
            TranspileBody(ifs.Body, sb);

            foreach (var elseIf in ifs.ElseIfs)
            {
                sb.AppendLine(NestingToSpaces(_nestingLevel) + "elif " + Transpile(elseIf.Condition) + ":");
                TranspileBody(elseIf.Body, sb);
            }

            if (ifs.Else != null)
            {
                sb.AppendLine(NestingToSpaces(_nestingLevel) + "else:");
                TranspileBody(ifs.Else.Children, sb);
            }

            return sb.ToString();
        }

        private void TranspileBody(IEnumerable<ISyntaxNode> nodes, StringBuilder builder)
        {
            _nestingLevel++;

            // Python rejects an empty block, so a body with no nodes, or only empty statements,
            // becomes a single "pass".
            if (nodes.Where(n => !(n is EmptyStatement)).Any())
            {
                foreach (var node in nodes)
                {
                    builder.AppendLine(Transpile(node));
                }
            }
            else
            {
                builder.AppendLine(NestingToSpaces(_nestingLevel) + "pass");
            }

            _nestingLevel--;
        }

        private string TranspileFunction(FunctionStatement fs)
        {
            var sb = new StringBuilder();
            // Parameters flatten every name from every input declaration, so declarations "a, b"
            // and "c" give "def f(a, b, c):".
            sb.AppendLine(NestingToSpaces(_nestingLevel) + "def " + fs.Name + "(" + CommaSeparatedExpressions(fs.InputVariables.Variables.SelectMany(d => d.Variables)) + "):");
            _nestingLevel++;
            // A local named after the function holds the result and is returned at the end, so
            // assignments to the function name set the return value; it starts at the zero value
            // of the function's type.
            sb.AppendLine(NestingToSpaces(_nestingLevel) + fs.Name + " = " + DefaultValue(fs.Type.Value));
            // Local variable declarations are emitted before the body statements.
            foreach (var node in fs.Body.Prepend<ISyntaxNode>(fs.LocalVariables))
            {
                sb.AppendLine(Transpile(node));
            }
            sb.AppendLine(NestingToSpaces(_nestingLevel) + "return " + fs.Name);
            _nestingLevel--;
            sb.AppendLine();

            // The replace runs over the whole function text, so every return placeholder returns
            // the result variable.
            return sb.ToString().Replace("&var&", fs.Name);
        }

        private string BracketExpressions(IEnumerable<IExpression> nodes)
        {
            // Aggregate without a seed needs at least one element, hence the early "" for no
            // indices.
            if (!nodes.Any())
            {
                return "";
            }
            return nodes.Select(n => "[" + this.Transpile(n) + "]").Aggregate((p, c) => p + c);
        }

        private string CommaSeparatedExpressions(IEnumerable<ISyntaxNode> nodes)
        {
            // Same reason as for brackets: with no nodes the seedless Aggregate would have nothing
            // to combine.
            if (!nodes.Any())
            {
                return "";
            }
            return nodes.Select(n => this.Transpile(n)).Aggregate((p, c) => p + ", " + c);
        }

        /// <summary>
        /// Bool maps to False, Real to 0.0, and any other type to 0.
        /// </summary>
        private static string DefaultValue(string type) => StType.TryGetDefaultTypes(type) == StType.Bool ? "False" : StType.TryGetDefaultTypes(type) == StType.Real ? "0.0" : "0";

        /// <summary>
        /// The guard is needed because Program and Repeat can push the level below zero at top
        /// level. Repeat throws on a negative count, and a seedless Aggregate throws on an empty
        /// sequence. Level 2 yields eight spaces.
        /// </summary>
        private static string NestingToSpaces(int nestingLevel) => nestingLevel <= 0 ? "" : Enumerable.Repeat("    ", nestingLevel).Aggregate((p, c) => p + c);
    }
}
