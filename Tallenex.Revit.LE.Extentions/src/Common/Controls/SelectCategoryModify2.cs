using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses the categories whose elements (of the active model) the browser lists; on OK they
    /// are CategoryElements.
    /// </summary>
    public class SelectCategoryModify2 : Form
    {
        public CheckedListBox listCategories;
        public Button buttonOK;
        public Button buttonCancel;

        public List<ElementInfoCS> CategoryElements = new List<ElementInfoCS>();

        private readonly Dictionary<string, List<Element>> _elementsByCategory = new Dictionary<string, List<Element>>();

        public SelectCategoryModify2(ExternalCommandData commandData)
        {
            foreach (Element element in new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document).WhereElementIsNotElementType().ToElements())
            {
                if (element.Category == null)
                    continue;
                if (!_elementsByCategory.ContainsKey(element.Category.Name))
                    _elementsByCategory.Add(element.Category.Name, new List<Element>());
                _elementsByCategory[element.Category.Name].Add(element);
            }
            listCategories = new CheckedListBox { Name = "listCategories", Location = new Point(12, 12), Size = new Size(300, 250), CheckOnClick = true };
            listCategories.Items.AddRange(_elementsByCategory.Keys.OrderBy(n => n).Cast<object>().ToArray());
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(156, 270) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(237, 270) };
            buttonOK.Click += (s, e) => CategoryElements = listCategories.CheckedItems.Cast<string>()
                .SelectMany(name => _elementsByCategory[name]).Select(element => new ElementInfoCS(element, false)).ToList();
            Text = Localization.GetString("globalCaptionSelectCategories");
            Name = "SelectCategoryModify2";
            ClientSize = new Size(324, 305);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { listCategories, buttonOK, buttonCancel });
        }
    }
}
