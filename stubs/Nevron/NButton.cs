// Stand-in for Nevron's NButton (Nevron UI for WinForms, not served): an ordinary WinForms Button
// that shows ButtonProperties.TooltipInfo.ContentText as its tooltip.
using System;
using System.Windows.Forms;

namespace Nevron.UI.WinForm.Controls
{
    public class NButton : Button
    {
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _toolTip.SetToolTip(this, ButtonProperties.TooltipInfo.ContentText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private readonly ToolTip _toolTip = new ToolTip();
    }

    public partial class NButtonProperties
    {
        public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
    }

    public class NTooltipInfo
    {
        public string ContentText { get; set; }
    }
}
