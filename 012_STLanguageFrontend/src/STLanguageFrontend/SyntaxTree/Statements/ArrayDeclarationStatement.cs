/*
 * Declaration statement for arrays that adds a list of default value expressions and a list of
 * index ranges to what DeclarationStatement holds.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ArrayDeclarationStatement : DeclarationStatement
    {
        /// <summary>
        /// Passes null as the base constructor's last argument and keeps the array's defaults in
        /// DefaultValues instead.
        /// </summary>
        public ArrayDeclarationStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, IEnumerable<VariableInDeclarationStatement> variables, string type, IList<IExpression> defaultValues, IList<ArrayRange> dimensions) : base(offset, length, line, column, generalErrorPosition, variables, type, null)
        {
            DefaultValues = defaultValues;
            Dimensions = dimensions;
        }

        public IList<IExpression> DefaultValues { get; }

        public IList<ArrayRange> Dimensions { get; }
    }
}
