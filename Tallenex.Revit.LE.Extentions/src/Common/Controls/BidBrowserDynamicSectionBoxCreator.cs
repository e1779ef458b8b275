using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Moves the active 3D view's section box around the elements chosen in a browser, and puts
    /// the view's own box back when reset. cantCreate tells that the active view is no 3D view.
    /// </summary>
    public class BidBrowserDynamicSectionBoxCreator
    {
        public bool cantCreate;

        /// <summary>
        /// Room left around the elements (feet).
        /// </summary>
        public double Margin = 1;

        private readonly UIDocument _uidoc;
        private readonly View3D _view;
        private readonly BoundingBoxXYZ _originalBox;

        public BidBrowserDynamicSectionBoxCreator(UIDocument uidoc)
        {
            _uidoc = uidoc;
            _view = uidoc.ActiveView as View3D;
            cantCreate = _view == null;
            if (_view != null)
                _originalBox = _view.GetSectionBox();
        }

        public void ResetSectionBox()
        {
            if (_view != null)
                _view.SetSectionBox(_originalBox);
        }

        /// <summary>
        /// The box around the elements of the grid's selected rows (their elements are in the
        /// given column).
        /// </summary>
        public void BoxLevelsWithSelectedElements(DataGridView dataGridView, string objectColumnName, Document document)
        {
            List<Element> elements = new List<Element>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                ElementInfoCS elementInfo = row.Cells[objectColumnName].Value as ElementInfoCS;
                if (elementInfo?.Element != null && elementInfo.Element.Document == document)
                    elements.Add(elementInfo.Element);
            }
            BoxElements(elements);
        }

        public void BoxElements(List<Element> elements)
        {
            List<BoundingBoxXYZ> boxes = elements.Select(e => e.get_BoundingBox(null)).Where(b => b != null).ToList();
            if (_view == null || boxes.Count == 0)
                return;
            XYZ min = new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z));
            XYZ max = new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z));
            SetBox(min, max);
        }

        /// <summary>
        /// The box around a point and, when given, the host element.
        /// </summary>
        public void BoxPoint(XYZ point, Element hostElement)
        {
            if (_view == null || point == null)
                return;
            XYZ min = point, max = point;
            BoundingBoxXYZ hostBox = hostElement?.get_BoundingBox(null);
            if (hostBox != null)
            {
                min = new XYZ(System.Math.Min(min.X, hostBox.Min.X), System.Math.Min(min.Y, hostBox.Min.Y), System.Math.Min(min.Z, hostBox.Min.Z));
                max = new XYZ(System.Math.Max(max.X, hostBox.Max.X), System.Math.Max(max.Y, hostBox.Max.Y), System.Math.Max(max.Z, hostBox.Max.Z));
            }
            SetBox(min, max);
        }

        private void SetBox(XYZ min, XYZ max)
        {
            XYZ margin = new XYZ(Margin, Margin, Margin);
            _view.SetSectionBox(new BoundingBoxXYZ { Min = min - margin, Max = max + margin });
            _uidoc.RefreshActiveView();
        }
    }
}
