// Stand-in for the CAD host's API type Viewport.
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A view placed on a sheet, centred at a point of the sheet; its box is the view's
    /// box scaled down to the sheet.</summary>
    public class Viewport : Element
    {
        private Viewport(Document document, ViewSheet sheet, View view, XYZ point) : base(document, view.Name, BuiltInCategory.OST_Viewports)
        {
            SheetId = sheet.Id;
            ViewId = view.Id;
            OwnerViewId = sheet.Id;
            Location = new LocationPoint(point);
            new Parameter(this, "Sheet Number", sheet.SheetNumber, null, BuiltInParameter.VIEWPORT_SHEET_NUMBER, System.Guid.Empty, true);
            new Parameter(this, "View Name", view.Name, null, BuiltInParameter.VIEWPORT_VIEW_NAME, System.Guid.Empty, true);
            if (view.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER) == null)
                new Parameter(view, "Sheet Number", sheet.SheetNumber, null, BuiltInParameter.VIEWPORT_SHEET_NUMBER, System.Guid.Empty, true);
        }

        private XYZ center => ((LocationPoint)Location).Point;

        public ElementId SheetId { get; }
        public ElementId ViewId { get; }

        /// <summary>A view goes on one sheet only (schedules are placed otherwise).</summary>
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId)
            => document.GetElement(viewSheetId) is ViewSheet && document.GetElement(viewId) is View view && !(view is ViewSchedule || view is ViewSheet)
               && !document.Elements.OfType<Viewport>().Any(v => v.ViewId == viewId);

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(document, viewSheetId, viewId))
                throw new Exceptions.ArgumentException("The view cannot be placed on the sheet.");
            return new Viewport(document, (ViewSheet)document.GetElement(viewSheetId), (View)document.GetElement(viewId), point);
        }

        public XYZ GetBoxCenter() => center;
        public void SetBoxCenter(XYZ point)
        {
            XYZ old = center;
            Document.Changed(() => ((LocationPoint)Location).Point = old);
            ((LocationPoint)Location).Point = point;
        }

        /// <summary>The view's box (1 foot square when it has none) divided by its scale, about the centre.</summary>
        public Outline GetBoxOutline()
        {
            View view = (View)Document.GetElement(ViewId);
            BoundingBoxXYZ box = view.get_BoundingBox(null);
            XYZ half = box == null ? new XYZ(0.5, 0.5, 0) : (box.Max - box.Min) / 2;
            half = new XYZ(half.X, half.Y, 0) / System.Math.Max(1, view.Scale);
            return new Outline(center - half, center + half);
        }
    }
}
