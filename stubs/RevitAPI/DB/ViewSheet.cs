// Stand-in for the CAD host's API type ViewSheet.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSheet : View
    {
        public ViewSheet(Document document, string name) : base(document, name)
        {
            ViewType = ViewType.DrawingSheet;
            int number = document.Elements.OfType<ViewSheet>().Count();
            SheetNumber = "A" + number;
            new Parameter(this, "Sheet Number", SheetNumber, null, BuiltInParameter.SHEET_NUMBER, System.Guid.Empty, false);
        }

        /// <summary>
        /// Settable without a uniqueness check in this stub, unlike Revit, which rejects a sheet
        /// number already in use.
        /// </summary>
        public string SheetNumber { get; set; }

        /// <summary>The views placed on the sheet (by viewports).</summary>
        public ViewSet Views => new ViewSet(Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => Document.GetElement(v.ViewId)).OfType<View>());

        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            ViewSheet sheet = new ViewSheet(document, "Unnamed");
            if (document.GetElement(titleBlockTypeId) is FamilySymbol titleBlock)
                new Creation.Document(document).NewFamilyInstance(XYZ.Zero, titleBlock, sheet).OwnerViewId = sheet.Id;
            return sheet;
        }
    }
}
