/*
 * Code-behind for the editor control. The ST syntax highlighting definition is loaded once from an
 * embedded resource into a static field that all instances share, and each new control applies it
 * together with its editor options.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using Jalmenex.STEditor.Editor.ContextMenu;

namespace Jalmenex.STEditor.Editor
{
    /// <summary>
    /// Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView : UserControl
    {
        public static IHighlightingDefinition  StHighligher;

        /// <summary>
        /// Runs once per application domain, before the first EditorView is created.
        /// </summary>
        static EditorView()
        {
            using (Stream resourceStream = typeof(EditorView).Assembly.GetManifestResourceStream("Jalmenex.STEditor.ST.xshd"))
            using (XmlTextReader xshdReader = new XmlTextReader(resourceStream))
            {
                StHighligher = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(xshdReader, HighlightingManager.Instance);
            }
        }

        
        public EditorView()
        {
            InitializeComponent();

            Unloaded += OnUnloaded;

            Editor.SyntaxHighlighting = StHighligher;
            // Pressing Tab inserts spaces, and whitespace markers are hidden.
            Editor.Options = new TextEditorOptions { ShowSpaces = false, ConvertTabsToSpaces = true };
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Editor.ContextMenu = null;
        }
    }
}
