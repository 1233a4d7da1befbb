/*
 * Listens to the editor's text area preview key events between OnAttached and OnDetaching. On the
 * shortcut it re-reads the bound Snippets, opens a CompletionWindow that starts at the identifier
 * before the caret, and fills it with one SnippetCompletionData per snippet. The chosen entry
 * inserts the snippet's source, indented for the current line, and selects the range the snippet
 * names.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Jalmenex.STEditor.Editor.Behaviors
{
    // Ctrl+Space offers the unit's snippets; the chosen one replaces the word before the caret
    public class SnippetsCompletionBehavior : Behavior<TextEditor>
    {
        /// <summary>
        /// Bindable list of snippets; while it is null, the key handler shows an empty window.
        /// </summary>
        public static readonly DependencyProperty SnippetsProperty = DependencyProperty.Register(nameof(Snippets), typeof(IEnumerable<ISnippet>), typeof(SnippetsCompletionBehavior), new PropertyMetadata(null));

        public IEnumerable<ISnippet> Snippets
        {
            get { return (IEnumerable<ISnippet>)GetValue(SnippetsProperty); }
            set { SetValue(SnippetsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TextArea.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.TextArea.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Space with Control and no other modifier opens the window; Ctrl+Shift+Space and
            // plain Space pass through.
            if (e.Key != Key.Space || Keyboard.Modifiers != ModifierKeys.Control) return;

            // Marking the event handled keeps the space from being typed into the document.
            e.Handled = true;
            BindingOperations.GetBindingExpression(this, SnippetsProperty)?.UpdateTarget(); // the unit's snippets change with every parse

            TextArea textArea = AssociatedObject.TextArea;
            var window = new CompletionWindow(textArea);
            int wordStart = textArea.Caret.Offset;
            // Walks left over letters, digits and underscores; in "x := my_va" with the caret at
            // the end, wordStart moves back five characters to the 'm'.
            while (wordStart > 0 && (char.IsLetterOrDigit(textArea.Document.GetCharAt(wordStart - 1)) || textArea.Document.GetCharAt(wordStart - 1) == '_'))
            {
                wordStart--;
            }
            window.StartOffset = wordStart;

            foreach (var snippet in Snippets ?? Enumerable.Empty<ISnippet>())
            {
                window.CompletionList.CompletionData.Add(new SnippetCompletionData(snippet));
            }
            window.Show();
        }

        private class SnippetCompletionData : ICompletionData
        {
            private readonly ISnippet _snippet;

            public SnippetCompletionData(ISnippet snippet)
            {
                _snippet = snippet;
            }

            public ImageSource Image => null;
            public string Text => _snippet.Name;
            public object Content => _snippet.Name;
            public object Description => _snippet.Description;
            public double Priority => 0;

            public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
            {
                DocumentLine line = textArea.Document.GetLineByOffset(completionSegment.Offset);
                // Counts the leading whitespace characters of the line, so a tab counts as one;
                // the snippet indents its following lines by this count.
                int identation = TextUtilities.GetLeadingWhitespace(textArea.Document, line).Length;
                string source = _snippet.GetSourceForCurrentIdentation(identation);

                textArea.Document.Replace(completionSegment, source);

                // SelectionPosition: Start is the 1-based column in the snippet's line Line; lines after the first are indented
                SelectionRange range = _snippet.SelectionPosition;
                string[] lines = source.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                int start = completionSegment.Offset
                            + lines.Take(range.Line).Sum(l => l.Length + Environment.NewLine.Length)
                            + (range.Line > 0 ? identation : 0)
                            + range.Start - 1;
                textArea.Selection = Selection.Create(textArea, start, start + range.Length);
                // The caret ends after the selection, so typing replaces the selected text.
                textArea.Caret.Offset = start + range.Length;
            }
        }
    }
}
