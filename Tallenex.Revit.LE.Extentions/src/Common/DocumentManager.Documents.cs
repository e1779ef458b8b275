using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class DocumentManager
    {
        /// <summary>
        /// The document followed by each loaded linked document.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document)
        {
            return GetAllDocumentsInformation(document).Select(info => info.document).ToList();
        }

        /// <summary>
        /// The document, followed by its loaded linked documents when asked.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document, bool includeLinked)
        {
            return includeLinked ? GetAllDocuments(document) : new List<Document> { document };
        }

        /// <summary>
        /// Whether the document is the one open in front.
        /// </summary>
        public static bool IsActiveUIDocument(UIApplication application, Document document)
        {
            return application.ActiveUIDocument != null && application.ActiveUIDocument.Document.Equals(document);
        }

        /// <summary>
        /// The link, among those given, placed by the link instance of the unique id; null when
        /// there is none (as for the document itself).
        /// </summary>
        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> documentsInformation, string instanceUniqueId)
        {
            return documentsInformation?.FirstOrDefault(info => info.instance != null && info.instance.UniqueId == instanceUniqueId);
        }
    }
}
