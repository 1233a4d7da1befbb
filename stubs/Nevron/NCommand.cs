// Stand-in for Nevron's NCommand (Nevron UI for WinForms, not served): an ordinary WinForms menu item
// whose text and image come from its Properties, with sub-commands in Commands.
using System.Drawing;
using System.Windows.Forms;

namespace Nevron.UI.WinForm.Controls
{
    public class NCommand : ToolStripMenuItem
    {
        public NCommand()
            : this(new NCommandProperties())
        {
        }

        public NCommand(NCommandProperties properties)
        {
            Properties = properties;
        }

        public NCommandProperties Properties { get; }

        public ToolStripItemCollection Commands => DropDownItems;

        public override string Text
        {
            get { return Properties?.Text; }
            set
            {
                if (Properties != null)
                {
                    Properties.Text = value;
                }
            }
        }

        public override Image Image
        {
            get { return Properties?.ImageInfo.Image; }
            set
            {
                if (Properties != null)
                {
                    Properties.ImageInfo.Image = value;
                }
            }
        }
    }

    public class NCommandProperties
    {
        public string Text { get; set; }

        public NImageInfo ImageInfo { get; } = new NImageInfo();

        public NMenuOptions MenuOptions { get; } = new NMenuOptions();
    }

    public class NImageInfo
    {
        public Image Image { get; set; }
    }

    public class NMenuOptions
    {
        public bool ColumnOnLeft { get; set; } = true;

        public bool ImageSpace { get; set; } = true;
    }
}
