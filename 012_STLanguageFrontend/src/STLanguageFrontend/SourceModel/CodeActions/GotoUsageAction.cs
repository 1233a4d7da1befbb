/*
 * Represents a jump to a usage of a code element, given either as an element or as an explicit
 * offset, length, line and column in a source file; both constructors pass everything unchanged to
 * GotoCodeAction.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree;

namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions
{
	public class GotoUsageAction : GotoCodeAction
	{
		public GotoUsageAction(ICodeElement element, string sourceFile)
			: base(element, sourceFile)
		{

		}

		public GotoUsageAction(int offset, int length, int line, int column, string sourceFile)
			: base(offset, length, line, column, sourceFile)
		{

		}
	}
}
