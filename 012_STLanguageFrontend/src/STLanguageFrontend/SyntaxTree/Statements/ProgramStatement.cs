/*
 * Node for a named program whose Children are the statement list given to the constructor.
 * ToString renders the whole tree below it as text.
 */
using System.Collections.Generic;
using System.Text;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ProgramStatement : BaseStatement
    {
        public ProgramStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            string name,
            IEnumerable<IStatement> children)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition)
        {
            Name = name;
            Children = children;
        }

        public string Name { get; }

        public override IEnumerable<ISyntaxNode> Children { get; }

        public override string ToString()
        {
            // Each child is written through its own ToString on a separate line, prefixed by a
            // tab.
            string ChildrenToString()
            {
                var sb = new StringBuilder();
                foreach (var child in Children)
                    sb.AppendLine($"\t{child}");

                return sb.ToString();
            }

            // The listing is wrapped between a header line and an end marker; for example, two
            // children print as the header, two tabbed lines, then the end marker.
            return $"Program \n {ChildrenToString()} \n end.";
        }
    }
}
