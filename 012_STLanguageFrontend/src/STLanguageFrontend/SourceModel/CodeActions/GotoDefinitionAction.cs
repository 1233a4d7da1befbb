using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree;

namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions
{
	public class GotoDefinitionAction : GotoCodeAction
	{
		public GotoDefinitionAction(ICodeElement element, string sourceFile)
			: base(element, sourceFile)
		{

		}

		public GotoDefinitionAction(int offset, int length, int line, int column, string sourceFile)
			: base(offset, length, line, column, sourceFile)
		{

		}

		public override bool Equals(object obj)
		{
			// Two GotoDefinitionActions are equal if they share the same source file, since there can only ever be one definition of a variable, class, enum,
			// etc, per file anyway (barring some dumb edge cases).
			var other = obj as GotoDefinitionAction;
			// Offset and position are ignored, so a hash set keeps at most one of these per source
			// file.
			return other != null && SourceFile == other.SourceFile;
		}

		public override int GetHashCode()
		{
			// Hashes only SourceFile to agree with Equals; a null SourceFile hashes to zero.
			return unchecked(-933339797 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(SourceFile);
		}
	}
}
