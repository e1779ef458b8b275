/*
 * Looks up Revit elements by id, unique id or reference, in one document or across several, and
 * collects elements by class or finds an element's type or a category. Single-document lookups
 * catch exceptions and return null. The multi-document overloads search the documents in order and
 * stop at the first hit.
 */
using Autodesk.Revit.DB;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public class CollectorUtils {

        /// <summary>
        /// Null for a null document or id, and for any exception from the lookup.
        /// </summary>
        public static Element GetElement(Document oDocument, ElementId elementId) {
            try {
                if (oDocument != null && elementId != null) {
                    return oDocument.GetElement(elementId);
                }
            } catch {
                return null;
            }

            return null;
        }

        public static Element GetElement(Document oDocument, long id) {
            try {
                // The long id is wrapped by ElementIdWrapper.Create; a null document or a failure
                // in either call gives null.
                ElementId elementId = ElementIdWrapper.Create(id);
                return oDocument.GetElement(elementId);
            } catch (Exception) {
            }

            return null;
        }

        public static Element GetElement(Document oDocument, string uid) {
            try {
                if (oDocument != null && uid != null) {
                    return oDocument.GetElement(uid);
                }
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// The element in the first of the documents that has one of the id; null when none has.
        /// </summary>
        public static Element GetElement(IEnumerable<Document> documents, ElementId elementId) {
            // Select is lazy, so documents after the first match are not searched; a null sequence
            // yields null.
            return documents?.Select(d => GetElement(d, elementId)).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// The referenced element, searched as by id.
        /// </summary>
        public static Element GetElement(IEnumerable<Document> documents, Reference reference) {
            return reference == null ? null : GetElement(documents, reference.ElementId);
        }

        public static ElementType GetObjectType(Element element) {
            // Looks up the element's type id in its own document; the result is null when what is
            // found is not an ElementType.
            return element == null ? null : GetElement(element.Document, element.GetTypeId()) as ElementType;
        }

        public static Category GetCategory(Document document, long categoryId) {
            // The id is cast to BuiltInCategory, so it must be the numeric value of a built-in
            // category.
            return Category.GetCategory(document, (BuiltInCategory)categoryId);
        }

        public static List<T> GetElements<T>(Document document) where T : Element {
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// Returns the first match in document order; a null sequence throws inside the try and
        /// gives null.
        /// </summary>
        public static Element GetElement(IEnumerable<Document> documents, int id) {
            Element element = null;
            try {
                foreach (Document document in documents) {
                    element = GetElement(document, (long)id);
                    if (element != null) {
                        break;
                    }
                }
            } catch {
            }
            return element;
        }
    }
}
