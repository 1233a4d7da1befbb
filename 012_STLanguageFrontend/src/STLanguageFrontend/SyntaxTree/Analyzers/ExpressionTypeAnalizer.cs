/*
 * Infers the type of each expression node in a syntax tree, stores it in the node's Type, and
 * reports type errors as ProgramError values found against the given ProgramEnvironment. Analize
 * dispatches on the node's inner expression, and most handlers recurse back through Analize or
 * AnalizeChildren so that operand types are set before the parent reads them. Every handler is a
 * lazy iterator, so Type assignments happen only while the returned sequence is enumerated. A
 * caller that drops or only partly consumes the errors leaves types unset.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ExpressionTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            // Expression kinds not listed fall to the default case, which returns no errors and
            // leaves Type untouched.
            switch (node.InnerNode)
            {
                case IntegerExpression _:
                    return AnalizeLiteralNode(node, StType.AnyNumber);
				case FloatExpression _:
                    return AnalizeLiteralNode(node, StType.Real);
                case BooleanExpression _:
                    return AnalizeLiteralNode(node, StType.Bool);
                case VariableExpression v:
                    return AnalizeVariableExpression(node, v, environment);
                case FunctionInvocationExpression f:
                    return AnalizeFunctionExpression(node, f, environment);
                // The comparison case must stay before the BinaryExpression case, because a
                // ComparsionBinaryExpression is also a BinaryExpression and would otherwise be
                // caught there.
                case ComparsionBinaryExpression b:
                    return AnalizeComparsionBinaryExpression(node, b, environment);
                case BinaryExpression b:
                    return AnalizeBinaryExpression(node, b, environment);
                case NegationExpression _:
                    return AnalizeNegationExpression(node, environment);
                case NotExpression _:
                    return AnalizeNotExpression(node, environment);
                case GroupingExpression _:
                    return AnalizeGroupingExpression(node, environment);
                case ArrayIndexInvocationExpression ai:
                    return AnalizeArrayIndexInvocationExpression(node, ai, environment);
                case BitAccessExpression ba:
                    return AnalizeBitAccessExpression(node, ba, environment);
                default:
                    return Enumerable.Empty<ProgramError>();
            }
        }

        private IEnumerable<ProgramError> AnalizeBitAccessExpression(SyntaxNode node, BitAccessExpression ba, ProgramEnvironment environment)
        {
            var operand = node.Children[0];
			// Bit access is rejected outright for anything but a plain variable, and the operand
			// is then not analyzed at all.
			if(!(operand.InnerNode is VariableExpression))
			{
				yield return new ProgramError(node.InnerNode, Resources.ProgramError_BitAccessCanBeAppliedOnlyToAVariable, environment.SourceFile); 
				yield break;
			}
            var childErrors = Analize(operand, environment);
            foreach (var error in childErrors)
                yield return error;
            // The operand must be exactly Int and the bit below 32, so bit 31 passes and bit 32
            // fails. On failure Type stays as it was, not Bool.
            if(!(operand.Type==StType.Int && ba.Bit.Value < 32))
			{
				yield return new ProgramError(node.InnerNode, Resources.ProgramError_BitAccesssMustBeIntInRange, environment.SourceFile); 
				yield break;
			}
			node.Type = StType.Bool;
        }

        private IEnumerable<ProgramError> AnalizeArrayIndexInvocationExpression(SyntaxNode node, ArrayIndexInvocationExpression ai, ProgramEnvironment environment)
        {
            // Every child is analyzed, including the first; only children after the first are then
            // checked as Int indexes.
            var childErrors = AnalizeChildren(node, environment);
            foreach (var error in childErrors)
                yield return error;

            foreach (var numberIndex in node.Children.Skip(1).Where(c => !StType.Int.AreEquivalent(c.Type)))
                yield return new ProgramError(numberIndex.InnerNode, Resources.ProgramError_ArrayIndexMustBeInt, environment.SourceFile);

            var variable = environment.GetVariable(ai.Name);

            // Type becomes the element type only when the variable is declared with an ArrayType;
            // otherwise Type is left unchanged.
            if (variable == null)
                yield return new ProgramError(node.InnerNode, string.Format(Resources.ProgramError_VariableIsNotDeclared, ai.Name), environment.SourceFile);
            else if (!(variable.Type is ArrayType arrayType))
                yield return new ProgramError(node.InnerNode, string.Format(Resources.ProgramError_VariableIsNotDeclared, ai.Name), environment.SourceFile);
            else
                node.Type = arrayType.ElementType;
        }
        private IEnumerable<ProgramError> AnalizeGroupingExpression(SyntaxNode node, ProgramEnvironment environment)
        {
            var childErrors = Analize(node.Children[0], environment);
            foreach (var error in childErrors)
                yield return error;

            // Parentheses pass the inner type through unchanged, including an unset or Undefined
            // one.
            node.Type = node.Children[0].Type;
        }
        private IEnumerable<ProgramError> AnalizeNotExpression(SyntaxNode node, ProgramEnvironment environment)
        {
            var childErrors = Analize(node.Children[0], environment);
            foreach (var error in childErrors)
                yield return error;

            var child = node.Children[0];
            // The check is exact equality with Bool, not AreEquivalent. Type is set to Bool even
            // after an error, so parents keep checking against Bool.
            if (child.Type != StType.Bool)
                yield return new ProgramError(node.InnerNode, Resources.ProgramError_CanNegateOnlyBoolExpression, environment.SourceFile);

            node.Type = StType.Bool;
        }
        private IEnumerable<ProgramError> AnalizeNegationExpression(SyntaxNode node, ProgramEnvironment environment)
        {
            var childErrors = Analize(node.Children[0], environment);
            foreach (var error in childErrors)
                yield return error;

            var child = node.Children[0];
            // Any type equivalent to AnyNumber is accepted, and the result keeps the operand's
            // type.
            if (!child.Type.AreEquivalent(StType.AnyNumber))
                yield return new ProgramError(node.InnerNode, Resources.ProgramError_CanNegateOnlyIntAndRealTypes, environment.SourceFile);

            // A minus applied directly to an integer literal is always reported, on top of any
            // type error.
            if (child.InnerNode is IntegerExpression)
                yield return new ProgramError(node.InnerNode, Resources.ProgramError_CanBeOnlyPositiveNumber, environment.SourceFile);

            node.Type = child.Type;
        }
        private IEnumerable<ProgramError> AnalizeComparsionBinaryExpression(SyntaxNode node, ComparsionBinaryExpression b, ProgramEnvironment environment)
        {
            // Operand checks and the supported-type check run first; Type is then overwritten with
            // Bool even when those checks reported errors.
            var relateErrors = AnalizeBinaryExpression(node, b, environment);
            foreach (var error in relateErrors)
                yield return error;

            node.Type = StType.Bool;
        }

        private IEnumerable<ProgramError> AnalizeBinaryExpression(SyntaxNode node, BinaryExpression b, ProgramEnvironment environment)
        {
            var childErrors = AnalizeChildren(node, environment);
            foreach (var error in childErrors)
                yield return error;
            // Stops without adding an error when an operand's type is Undefined, leaving this
            // node's Type unchanged.
            if (node.Children.Any(c => c.Type == StType.Undefined))
                yield break;

            var leftType = node.Children[0].Type;
            var rightType = node.Children[1].Type;
            // Equivalence is tested in both directions, so the pair is accepted when either side's
            // AreEquivalent holds.
            if (!leftType.AreEquivalent(rightType) && !rightType.AreEquivalent(leftType))
            {
                yield return new ProgramError(node.InnerNode, Resources.ProgramError_TypesDoNotMatch, environment.SourceFile);
                yield break;
            }

            // The result takes the more specific side. For example, with a literal of type
            // AnyNumber on the left and a right operand whose type has AnyNumber as its base, the
            // right operand's type is used.
            node.Type = leftType.IsBaseTypeOf(rightType) ? rightType : leftType;

            // The operator's SupportedTypes are checked against the resolved type, not against
            // each operand separately.
            if (!b.SupportedTypes.Any(s => node.Type.AreEquivalent(s)))
            {
                var message = string.Format(Resources.ProgramError_ExpressionDoesNotSupportNodeOfType, b, node.Type);
                yield return new ProgramError(node.InnerNode, message, environment.SourceFile);
            }
        }

        private IEnumerable<ProgramError> AnalizeFunctionExpression(SyntaxNode node, FunctionInvocationExpression f, ProgramEnvironment environment)
        {
            var function = environment.GetFunction(f.Name);

            // Arguments are analyzed only when the function resolves to a defined type. A function
            // that exists but has an Undefined type gets neither argument analysis nor an error.
            node.Type = function?.Type ?? StType.Undefined;
            if (node.Type != StType.Undefined)
                foreach (var error in AnalizeChildren(node, environment))
                    yield return error;
            else if (function == null)
            {
                var message = string.Format(Resources.ProgramError_FunctionIsNotDeclared, f.Name);
                // Unlike most errors here, this one is attached to the expression f rather than
                // node.InnerNode.
                yield return new ProgramError(f, message, environment.SourceFile);
            }
        }

        private IEnumerable<ProgramError> AnalizeVariableExpression(SyntaxNode node, VariableExpression v, ProgramEnvironment environment)
        {
            var variable = environment.GetVariable(v.Name);
            // On an undeclared name, Type is not assigned, so a parent binary expression will see
            // whatever Type the node already had.
            if (variable != null)
            {
                node.Type = variable.Type;
                yield break;
            }

            var message = string.Format(Resources.ProgramError_VariableIsNotDeclared, v.Name);
            yield return new ProgramError(v, message, environment.SourceFile);
        }

        private IEnumerable<ProgramError> AnalizeLiteralNode(SyntaxNode node, StType type)
        {
            // Even this assignment is deferred until the returned empty sequence is enumerated.
            node.Type = type;
            yield break;
        }
        private IEnumerable<ProgramError> AnalizeChildren(SyntaxNode node, ProgramEnvironment environment)
        {
            // Children are analyzed in order and their errors streamed in that order.
            foreach (var syntaxNode in node.Children)
                foreach (var error in Analize(syntaxNode, environment))
                    yield return error;
        }
    }
}
