using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser
{
    /// <summary>
    /// Purges a family: the materials, fill patterns and line patterns chosen in the clean
    /// settings that no element of the family refers to are deleted.
    /// </summary>
    public class FamilyCleaner
    {
        /// <summary>
        /// Cleans the given family document, else the family file of the path (opened, saved and
        /// closed again when saveAndClose), else the active document; the number of elements deleted.
        /// </summary>
        public int CleanFamily(ExternalCommandData commandData, Document familyDocument, string familyPath, PurgeSettingsXML settings, bool saveAndClose)
        {
            Document document = familyDocument;
            bool opened = false;
            if (document == null && !string.IsNullOrEmpty(familyPath))
            {
                document = commandData.Application.Application.OpenDocumentFile(familyPath);
                opened = true;
            }
            if (document == null)
                document = commandData.Application.ActiveUIDocument.Document;

            List<Type> kinds = new List<Type>();
            if (settings.Materials) kinds.Add(typeof(Material));
            if (settings.FillPatterns) kinds.Add(typeof(FillPatternElement));
            if (settings.LinePatterns) kinds.Add(typeof(LinePatternElement));

            HashSet<ElementId> used = new HashSet<ElementId>();
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType().ToElements()
                .Concat(new FilteredElementCollector(document).WhereElementIsElementType().ToElements()))
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    if (parameter.StorageType == StorageType.ElementId)
                        used.Add(parameter.AsElementId());
                }
            }

            List<ElementId> unused = new List<ElementId>();
            foreach (Type kind in kinds)
                unused.AddRange(new FilteredElementCollector(document).OfClass(kind).ToElements().Where(e => !used.Contains(e.Id)).Select(e => e.Id));

            if (unused.Count > 0)
            {
                using (Transaction transaction = new Transaction(document, "Purge family"))
                {
                    transaction.Start();
                    document.Delete(unused);
                    transaction.Commit();
                }
            }

            if (opened && saveAndClose)
            {
                document.SaveAs(familyPath, new SaveAsOptions { OverwriteExistingFile = true });
                document.Close(false);
            }
            return unused.Count;
        }
    }
}
