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
        /// The link instances placed in the document.
        /// </summary>
        public static List<Element> GetLinkedDocumentsInstances(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).ToElements().ToList();
        }

        /// <summary>
        /// The given link instances grouped by the name of their link type.
        /// </summary>
        public static Dictionary<string, List<Instance>> GetLinkedDocumentsFromLinkElements(List<Element> linkElements, Document document)
        {
            Dictionary<string, List<Instance>> instancesByType = new Dictionary<string, List<Instance>>();
            foreach (RevitLinkInstance link in linkElements.OfType<RevitLinkInstance>())
            {
                string typeName = document.GetElement(link.GetTypeId())?.Name ?? link.Name;
                if (!instancesByType.ContainsKey(typeName))
                    instancesByType.Add(typeName, new List<Instance>());
                instancesByType[typeName].Add(link);
            }
            return instancesByType;
        }

        /// <summary>
        /// The document of each loaded link instance with that instance.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document, Dictionary<string, List<Instance>> instancesByType)
        {
            List<LinkedDocumentInformation> result = new List<LinkedDocumentInformation>();
            foreach (RevitLinkInstance link in instancesByType.Values.SelectMany(l => l).OfType<RevitLinkInstance>())
            {
                Document linkDocument = link.GetLinkDocument();
                if (linkDocument != null)
                    result.Add(new LinkedDocumentInformation(linkDocument, link));
            }
            return result;
        }

        /// <summary>
        /// The entries, among those given, of the element's document: one per placement of a
        /// linked model.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentEPP(List<LinkedDocumentInformation> documentsInformation, Element element)
        {
            return documentsInformation.Where(info => info.document != null && info.document.Equals(element.Document)).ToList();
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
