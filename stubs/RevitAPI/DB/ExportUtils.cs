// Stand-in for the CAD host's API type ExportUtils.
using System;

namespace Autodesk.Revit.DB
{
    public static class ExportUtils
    {
        /// <summary>The element's id for export, which here is its unique id (a GUID).</summary>
        public static Guid GetExportId(Document document, ElementId elementId) => Guid.Parse(document.GetElement(elementId).UniqueId);
    }
}
