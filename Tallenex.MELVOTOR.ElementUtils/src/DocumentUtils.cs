/*
 * Lists the Revit link instances placed in a document, gathers the host document together with the
 * loaded link documents, and deletes a list of elements in one call.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public class DocumentUtils {

        public static List<Element> GetLinkedDocumentsInstances(Document document) {
            FilteredElementCollector c = new FilteredElementCollector(document);
            // Both filters apply to the same collector, so the result holds link instances and not
            // link types.
            c.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));

            return c.ToElements().ToList();
        }

        /// <summary>
        /// The document, then the documents of the links placed in it.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document) {
            List<Document> documents = new List<Document> { document };
            // GetLinkDocument is null for a link that is not loaded, and such links are dropped;
            // the host document stays at index 0.
            documents.AddRange(GetLinkedDocumentsInstances(document).Select(l => (l as RevitLinkInstance)?.GetLinkDocument()).Where(d => d != null));
            return documents;
        }

        public static void DeleteElements<T>(List<T> elements, Document document) where T : Element {
            // Deleting modifies the model, so the caller must have a transaction open.
            document.Delete(elements.Select(e => e.Id).ToList());
        }
    }
}
