using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class DocumentManager
    {
        /// <summary>
        /// The loaded linked documents of the document (without the document itself).
        /// </summary>
        public static List<Document> GetLinkedDocuments(Document document)
        {
            return GetAllDocumentsInformation(document).Where(info => info.instance != null).Select(info => info.document).ToList();
        }

        /// <summary>
        /// The document of each loaded link instance placed in the document, with that instance.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document)
        {
            return GetLinkedDocumentsInformation(document, GetLinkedDocumentsFromLinkElements(GetLinkedDocumentsInstances(document), document));
        }

        /// <summary>
        /// Whether the project information can be written (the document has it); says so when not
        /// and asked to.
        /// </summary>
        public static bool IsProjectInformationAccesibile(Document document, bool showMessage)
        {
            bool accessible = document.ProjectInformation != null;
            if (!accessible && showMessage)
                Utilities.MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("messageProjectInformationNotAccessible"), System.Windows.Forms.MessageBoxIcon.Warning);
            return accessible;
        }

        public static void RegenerateWithRefreshActiveView(UIDocument uiDocument)
        {
            RegenerateWithRefreshActiveView(uiDocument.Document);
        }

        public static void RegenerateWithRefreshActiveView(ExternalCommandData commandData)
        {
            RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Adds the category's elements (not types) of each document, read for the field groups
        /// given.
        /// </summary>
        public static void GetCategoryPartialElementInfoCS(List<Document> documents, Category category, ref List<ElementInfoCS> elements, ElementInfoCS.ElementFieldGroups groups)
        {
            foreach (Document document in documents)
            {
                foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS info = new ElementInfoCS(element, false);
                    info.InitalizeFieldsByGroups(element, documents, false, groups);
                    elements.Add(info);
                }
            }
        }
    }
}
