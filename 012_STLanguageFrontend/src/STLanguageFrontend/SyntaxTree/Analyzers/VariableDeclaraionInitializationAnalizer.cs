/*
 * Checks variable declarations. A plain declaration is reported when its type name is unknown or
 * when its default value is not a literal of that type. An array declaration gets those checks
 * plus four more: it may not sit in an input block, may have only one dimension, each range must
 * end above its start, and it may not have more initial values than elements. Errors are yielded
 * lazily, so each is built only as the caller enumerates.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableDeclaraionInitializationAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
            => node.InnerNode switch
            {
                ArrayDeclarationStatement ad => AnalizeArrayDeclaration(ad, environment, node?.Parent?.InnerNode),
                DeclarationStatement d => AnalizeSimpleDeclaration(d, environment),
                _ => Enumerable.Empty<ProgramError>()
            };
        private IEnumerable<ProgramError> AnalizeSimpleDeclaration(DeclarationStatement d, ProgramEnvironment environment) 
        {
            var type = StType.TryGetDefaultTypes(d.Type);
            if(type == StType.Undefined)
                yield return new ProgramError(d, string.Format(Resources.ProgramError_UnknownType, d.Type), environment.SourceFile);
            // The literal check runs only for a known type, so an unknown type produces one error
            // rather than two.
            if(d.DefaultValue is not null && type != StType.Undefined && !IsLiteralOfType(type, d.DefaultValue))
                yield return new ProgramError(d.DefaultValue, string.Format(Resources.ProgramError_DefaultValueMustBeLiteralOfType, type), environment.SourceFile);
        }

        /// <summary>
        /// A uint literal fits any type equivalent to AnyNumber, a float literal only Real, and a
        /// bool literal only Bool. Any other expression, such as a variable, is never accepted.
        /// </summary>
        static bool IsLiteralOfType(StType type, IExpression exp) =>
            (exp, type) switch
            {
                (LiteralExpression<uint>, var t) when t.AreEquivalent(StType.AnyNumber) => true,
                (LiteralExpression<float>, var t) when t == StType.Real => true,
                (LiteralExpression<bool>, var t) when t == StType.Bool => true,
                _ => false
            };
        private IEnumerable<ProgramError> AnalizeArrayDeclaration(ArrayDeclarationStatement ad, ProgramEnvironment environment, ISyntaxNode parent)
        {
            var type = StType.TryGetDefaultTypes(ad.Type);
            if(parent is VariableStatement { Type: DeclarationType.Input})
                yield return new ProgramError(ad, Resources.ProgramError_ArraysInSignatureAreNotSupported, environment.SourceFile);
            if(type == StType.Undefined)
                yield return new ProgramError(ad, string.Format(Resources.ProgramError_UnknownType, ad.Type), environment.SourceFile);
            if(ad.Dimensions.Count > 1)
                yield return new ProgramError(ad, Resources.ProgramError_ArrayHaveOnlyOneDimension, environment.SourceFile);
            foreach (var d in ad.Dimensions)
            {
                if(d.End <= d.Start)
                    yield return new ProgramError(ad, Resources.ProgramError_LeftIsNotLowerThenRightInRange, environment.SourceFile);
            }
            if(ad.DefaultValues is null)
                yield break;
            // Element capacity adds End - Start + 1 over the dimensions; a single range 0..9 gives
            // 10.
            var count = ad.Dimensions.Sum(d => d.End - d.Start + 1);
            if(ad.DefaultValues.Count > count)
            yield return new ProgramError(ad.DefaultValues.Last(), Resources.ProgramError_DefaultValueExceedsLengthOfArray, environment.SourceFile);
            // With an unknown type the filter passes nothing, so no literal errors follow.
            foreach (var d in ad.DefaultValues.Where(d => type != StType.Undefined && !IsLiteralOfType(type, d)))
                yield return new ProgramError(d, string.Format(Resources.ProgramError_DefaultValueMustBeLiteralOfType, type), environment.SourceFile);
            
        }
    }
}
