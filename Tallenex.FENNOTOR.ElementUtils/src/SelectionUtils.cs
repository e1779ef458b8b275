using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Reads the user's selection or asks for a pick; a cancelled pick gives null.
    /// </summary>
    public static class SelectionUtils
    {
        /// <summary>
        /// The selected elements of the categories (all selected elements when none is given).
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument uiDoc, List<long> categoryIds)
        {
            return uiDoc.Selection.GetElementIds()
                .Select(id => uiDoc.Document.GetElement(id))
                .Where(e => e != null && (categoryIds == null || categoryIds.Count == 0 || e.Category != null && categoryIds.Contains(e.Category.Id.IntOrLong())))
                .ToList();
        }

        /// <summary>
        /// The selected elements the filter allows, else the elements the user picks.
        /// </summary>
        public static List<Element> GetSelectedElementsOrPrompt(UIDocument uiDoc, ISelectionFilter filter, string message)
        {
            List<Element> elements = GetElementsFromSelection(uiDoc, null).Where(filter.AllowElement).ToList();
            if (elements.Count > 0)
            {
                return elements;
            }
            try
            {
                return uiDoc.Selection.PickObjects(ObjectType.Element, filter, message).Select(r => uiDoc.Document.GetElement(r)).ToList();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            return new List<Element>();
        }

        /// <summary>
        /// The first selected element the filter allows, else the element the user picks.
        /// </summary>
        public static Element GetElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter, string message, bool repeatUntilAllowed)
        {
            UIDocument uiDoc = new UIDocument(doc);
            return GetElementsFromSelection(uiDoc, null).FirstOrDefault(filter.AllowElement)
                   ?? PromptUserToSelectInModel(uiDoc, ObjectType.Element, filter, message, repeatUntilAllowed);
        }

        /// <summary>
        /// The picked element; with repeatUntilAllowed a pick the filter rejects is asked again.
        /// Null when the user cancels.
        /// </summary>
        public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, ISelectionFilter filter, string message, bool repeatUntilAllowed = false)
        {
            try
            {
                while (true)
                {
                    Element element = uiDoc.Document.GetElement(uiDoc.Selection.PickObject(objectType, filter, message));
                    if (!repeatUntilAllowed || filter == null || filter.AllowElement(element))
                    {
                        return element;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            return null;
        }

        public static Reference PromptUserToSelectAndGetReference(UIApplication uiApp, ObjectType objectType, ISelectionFilter filter, string message)
        {
            try
            {
                return uiApp.ActiveUIDocument.Selection.PickObject(objectType, filter, message);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            return null;
        }
    }
}
