using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The grouping configuration of the element browser: the filter control fills the form, and
    /// its OK saves the chosen fields and groups and closes the form as OK.
    /// </summary>
    public class FormConfgirueFilterModify2 : Form
    {
        public ElementFilterControlModify2 elementFilter;

        public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
        {
            elementFilter = new ElementFilterControlModify2 { Name = "elementFilter", Dock = DockStyle.Fill };
            Text = caption;
            Name = "FormConfgirueFilterModify2";
            ClientSize = new Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(elementFilter);
            elementFilter.Init(filter, filterSelected);
        }
    }
}
