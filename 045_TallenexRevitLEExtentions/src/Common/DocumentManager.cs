using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// The documents the tools work on: the document itself and the models linked into it, each
    /// with the link instance that places it.
    /// </summary>
    public partial class DocumentManager
    {
        /// <summary>
        /// The document (with no link instance) followed by each loaded linked document.
        /// </summary>
        public static List<LinkedDocumentInformation> GetAllDocumentsInformation(Document document)
        {
            List<LinkedDocumentInformation> result = new List<LinkedDocumentInformation> { new LinkedDocumentInformation(document, null) };
            try
            {
                foreach (RevitLinkInstance link in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)))
                {
                    Document linkDocument = link.GetLinkDocument();
                    if (linkDocument != null)
                        result.Add(new LinkedDocumentInformation(linkDocument, link));
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAllDocumentsInformation(Document document)  ", ex);
            }
            return result;
        }

        /// <summary>
        /// The link, among those given, whose document holds the element; null for an element of
        /// the document itself.
        /// </summary>
        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> documentsInformation, Element element)
        {
            return documentsInformation.FirstOrDefault(info => info.instance != null && info.document.Equals(element.Document));
        }

        /// <summary>
        /// Whether both elements' documents are the same one.
        /// </summary>
        public static bool IsActiveUIDocument(Document document1, Document document2)
        {
            return document1.Equals(document2);
        }

        public static void RegenerateDocument(Document document)
        {
            Utilities.Utilities.RegenerateDocument(document);
        }

        /// <summary>
        /// Regenerates the document; its view is redrawn by the host when the command ends.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Document document)
        {
            RegenerateDocument(document);
        }
    }
}
