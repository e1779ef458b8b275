/*
 * Wraps Revit's ElementTransformUtils to rotate, move and copy elements. The rotate and move
 * helpers take the document from the element, or from the first element, when none is passed. They
 * then call the Revit operation and can optionally regenerate; each exception is logged through
 * DebugUtilities and swallowed. Move reports success as a bool, and CopyElement returns null on
 * failure. All of them change the document, so the caller must already have a transaction open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class ElementTransformUtilities
    {
        /// <summary>
        /// Rotates the element around the given axis by the given angle.
        /// </summary>
        /// <param name="document">Element's document.</param>
        /// <param name="elementToRotate">Element to rotate.</param>
        /// <param name="axis">Rotate axis.</param>
        /// <param name="angle">Rotate angle.</param>
        /// <param name="regenerate">is Regenerate document.</param>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle, bool regenerate)
        {
            // The angle goes straight to Revit, which measures it in radians. A failed rotation is
            // only logged, so the caller cannot tell it apart from a success.
            try
            {
                ElementTransformUtils.RotateElement(document, elementToRotate, axis, angle);

                // Without regeneration, geometry-derived data such as bounding boxes stays stale
                // until the document is regenerated later.
                if (regenerate)
                {
                    Utilities.RegenerateDocument(document);
                }
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", ex);
            }

        }

        /// <summary>
        /// Rotates the element around the given axis by the given angle.
        /// </summary>
        /// <param name="elementToRotate">Element to rotate.</param>
        /// <param name="axis">Rotate axis.</param>
        /// <param name="angle">Rotate angle.</param>
        /// <param name="regenerate">is Regenerate document.</param>
        public static void RotateElement(Autodesk.Revit.DB.Element elementToRotate, Line axis, double angle, bool regenerate)
        {
            try
            {
                // Same as the overload above, but the document is taken from the element itself. A
                // null element throws here and is logged like any other failure.
                Document document = elementToRotate.Document;

                ElementTransformUtils.RotateElement(document, elementToRotate.Id, axis, angle);

                if (regenerate)
                {
                    Utilities.RegenerateDocument(document);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", ex);
            }
        }

        /// <summary>
        /// Moves all the given elements by the same vector in one Revit call, then optionally
        /// regenerates once afterwards.
        /// </summary>
        public static void MoveElements(List<Autodesk.Revit.DB.Element> elements, XYZ translation, bool regenerate)
        {
            try
            {

                // The document comes from the first element, so every element is assumed to belong
                // to it. An empty list throws here, and the call only logs the error.
                Document document = elements[0].Document;

                List<ElementId> elementIds = new List<ElementId>();

                foreach (var item in elements)
                {
                    elementIds.Add(item.Id);
                }

                ElementTransformUtils.MoveElements(document, elementIds, translation);

                if (regenerate)
                {

                    Utilities.RegenerateDocument(document);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }

        }

        /// <summary>
        /// Move element 1 according to the middle point of element 2.
        /// </summary>
        /// <param name="element1">Element to transform</param>
        /// <param name="element2">Reference element</param>
        /// <param name="regenerate">is Regenerate document.</param>
        /// <param name="view">View used for the bounding boxes.</param>
        public static void MoveElement2BoundigBoxMiddlePoint(Autodesk.Revit.DB.Element element1, Autodesk.Revit.DB.Element element2, bool regenerate, View view = null)
        {
            try
            {
                // When a view is passed, each box is the one seen in that view; with the default
                // null, both are model boxes. A missing box throws when .Min is read, and the move
                // is then skipped with only a log entry.
                var bbox1 = element1.get_BoundingBox(view);
                var bbox2 = element2.get_BoundingBox(view);

                var p1 = MyGeometry.GetMiddlePoint(bbox1.Min, bbox1.Max);
                var p2 = MyGeometry.GetMiddlePoint(bbox2.Min, bbox2.Max);

                // Moving element1 by p2 - p1 carries its point p1 exactly onto p2. For example, p1
                // (1,1,0) and p2 (4,3,0) give a translation of (3,2,0).
                var translation = p2 - p1;

                MoveElement(element1, translation, regenerate);
                
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
        }

        /// <summary>
        /// Moves one element and reports the outcome: true when Revit accepted the move, false
        /// after any exception, which is logged. It never regenerates, and the element's id is
        /// resolved in the document that is passed in.
        /// </summary>
        public static bool Move(Document document, Autodesk.Revit.DB.Element elementToMove, XYZ translation)
        {
            try
            {
                ElementTransformUtils.MoveElement(document, elementToMove.Id, translation);
                return true;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Move(Document document, Element elementToMove, XYZ translation)  ", ex);
            }
            return false;
        }


        /// <summary>
        /// Performs the same move as Move, with the document taken from the element and optional
        /// regeneration, but failures are only logged and nothing is returned.
        /// </summary>
        public static void MoveElement(Autodesk.Revit.DB.Element element, XYZ translation, bool regenerate)
        {
            try
            {
                Document document = element.Document;
                ElementTransformUtils.MoveElement(document, element.Id, translation);

                if(regenerate)
                {
                    
                    Utilities.RegenerateDocument(document);
                }  
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
        }

        /// <summary>
        /// Copies an element by the given offset inside a SubTransaction. It returns the new
        /// element, or null after rolling the copy back.
        /// </summary>
        public static Autodesk.Revit.DB.Element CopyElement(Autodesk.Revit.DB.Element element, XYZ translation)
        {

            Document document = element.Document;

            SubTransaction todo = new SubTransaction(document);

            // Start is outside the try, so if it fails, for example when no transaction is open,
            // the exception reaches the caller instead of being logged.
            todo.Start();
            try
            {
                var idlist = ElementTransformUtils.CopyElement(document, element.Id, translation).ToList<ElementId>();
                // A copy is kept only when Revit returned exactly one new id; zero or several ids
                // lead to the rollback.
                if (idlist.Count == 1)
                {

                    // The document is regenerated through the DocumentManager helper before the
                    // new element is looked up by its id.
                    Common.DocumentManager.RegenerateWithRefreshActiveView(document);

                    var newEle = Common.ElementInfoCS.GetElement(document, idlist[0]);

                    if (newEle != null)
                    {
                        // The method commits and returns only when the lookup yields an element.
                        // Every other path, including a caught exception, falls through to the
                        // rollback below.
                        todo.Commit();
                        return newEle;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }

            // Undoes the copy inside the SubTransaction, so a null result leaves no copied element
            // behind.
            todo.RollBack();
            return null;
        }
    }
}
