// Stand-in for Nevron's input controls (Nevron UI for WinForms, not served): NTextBox, NComboBox, NCheckBox,
// NListView and NListBoxItem are ordinary WinForms controls and items with the members the Modbus master
// plug-in calls; the palette settings are kept but drawing stays WinForms' own.
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Nevron.UI
{
    public enum BlendStyle
    {
        Office2007
    }
}

namespace Nevron.UI.WinForm.Controls
{
    public enum ColorScheme
    {
        Custom
    }

    public class NPalette
    {
        public ColorScheme BaseScheme { get; set; }

        public Nevron.UI.BlendStyle BlendStyle { get; set; }

        public Color Window { get; set; }
    }

    public class NTextBox : TextBox
    {
        public NPalette Palette { get; } = new NPalette();
    }

    public class NCheckBox : CheckBox
    {
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
    }

    public partial class NButtonProperties
    {
        public int BorderOffset { get; set; }
    }

    public class NListView : ListView
    {
    }

    /// <summary>An item of a Nevron list or combo box; shows its text.</summary>
    public class NListBoxItem
    {
        public NListBoxItem(string text, int imageIndex, bool checkBox, int indent, Size imageSize)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    public class NComboBox : ComboBox
    {
        public NComboBox()
        {
            Items = new NComboBoxItemCollection(base.Items);
        }

        public NPalette Palette { get; } = new NPalette();

        public NListProperties ListProperties { get; } = new NListProperties();

        public new NComboBoxItemCollection Items { get; }

        /// <summary>Creates the text editor of the combo box (WinForms' combo box edits its text itself).</summary>
        protected virtual TextBox CreateEditControl() => new TextBox();
    }

    public class NListProperties
    {
        public bool ColumnOnLeft { get; set; } = true;
    }

    /// <summary>The items of an NComboBox; AddRange also takes any collection.</summary>
    public class NComboBoxItemCollection : IEnumerable
    {
        public NComboBoxItemCollection(ComboBox.ObjectCollection items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public object this[int index] => _items[index];

        public int Add(object item) => _items.Add(item);

        public void AddRange(object[] items) => _items.AddRange(items);

        public void AddRange(IEnumerable items) => _items.AddRange(items.Cast<object>().ToArray());

        public void Clear() => _items.Clear();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        private readonly ComboBox.ObjectCollection _items;
    }
}
