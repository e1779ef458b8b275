/*
 * Static helpers that move, rotate, copy and linearly array Revit elements through
 * ElementTransformUtils and LinearArray, with optional regeneration through DocumentRefreshUtils
 * afterwards. Most methods catch every exception and report failure only as a false or null
 * return, or not at all, so callers must check results rather than wait for exceptions. No method
 * here opens a Transaction, so model changes need one already open in the caller, and CopyElement
 * nests a SubTransaction inside it. The two family-instance rotators compute an angle with
 * AngleOnPlaneTo and then call RotateElement with regeneration on. The array overloads funnel into
 * the list-based ArrayWithoutAssociate and turn the returned ids back into elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.MELVOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class TransformationUtils
    {
        /// <summary>
        /// Rotates by angle radians about axis. Regeneration runs only when regenerate is true, and
        /// any failure is swallowed, so the caller gets no signal.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle, bool regenerate)
        {
            try
            {
                ElementTransformUtils.RotateElement(document, elementToRotate, axis, angle);
                if (regenerate == true) DocumentRefreshUtils.RegenerateDocument(document);
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Works like the id overload but takes the document from the element itself; a null
        /// element throws inside the try and is ignored.
        /// </summary>
        public static void RotateElement(Element elementToRotate, Line axis, double angle, bool regenerate)
        {
            try
            {
                var document = elementToRotate.Document;
                ElementTransformUtils.RotateElement(document, elementToRotate.Id, axis, angle);
                if (regenerate == true) DocumentRefreshUtils.RegenerateDocument(document);
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// All elements move in one call using the first element's document, so the list is
        /// expected to share one document. An empty list throws on elements[0], which is caught,
        /// and nothing moves.
        /// </summary>
        public static void MoveElements(List<Element> elements, XYZ translation, bool regenerate)
        {
            try
            {
                var document = elements[0].Document;
                var elementIds = new List<ElementId>();
                foreach (var element in elements)
                {
                    elementIds.Add(element.Id);
                }
                ElementTransformUtils.MoveElements(document, elementIds, translation);
                if (regenerate == true) DocumentRefreshUtils.RegenerateDocument(document);
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Moves element1 so that its bounding-box midpoint lands on element2's; for example,
        /// midpoints (1,1,1) and (5,1,1) give a translation of (4,0,0). With view null the model
        /// boxes are used, and an element without a box leads to an exception that is swallowed.
        /// </summary>
        public static void MoveElement2BoundigBoxMiddlePoint(Element element1, Element element2, bool regenerate, View view = null)
        {
            try
            {
                var bb1 = element1.get_BoundingBox(view);
                var bb2 = element2.get_BoundingBox(view);
                var movePoint1 = PointUtils.GetMiddlePoint(bb1.Min, bb1.Max);
                var movePoint2 = PointUtils.GetMiddlePoint(bb2.Min, bb2.Max);
                var translationToMiddle = movePoint2 - movePoint1;
                MoveElement(element1, translationToMiddle, regenerate);
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Unlike MoveElement, this never regenerates, and it returns false for any null argument
        /// as well as for a failed move.
        /// </summary>
        public static bool Move(Document document, Element elementToMove, XYZ translation)
        {
            try
            {
                // The cast to object makes this a plain reference check on the XYZ.
                if (document != null && elementToMove != null && (object)translation != null)
                {
                    ElementTransformUtils.MoveElement(document, elementToMove.Id, translation);
                    return true;
                }
            }
            catch (Exception ex) { }
            return false;
        }
        /// <summary>
        /// Applies a zero translation, so the element's position is unchanged.
        /// </summary>
        public static void MoveElementToRefresh(Element element)
        {
            try
            {
                ElementTransformUtils.MoveElement(element.Document, element.Id, XYZ.Zero);
            }
            catch (Exception ex) { }
        }
        public static void RotateElementToRefresh(Element element)
        {
            try
            {
                if (element != null)
                {
                    // A zero-angle rotation about the element's own location line leaves its
                    // geometry in place; when no line comes back, nothing is rotated.
                    var locationCurve = LocationUtils.GetLocationCurveLineAsCopy(element);
                    if (locationCurve != null)
                    {
                        ElementTransformUtils.RotateElement(element.Document, element.Id, locationCurve, 0);
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Returns true once the move and any requested regeneration finish; a throw from either,
        /// including one from a null element, yields false.
        /// </summary>
        public static bool MoveElement(Element element, XYZ translation, bool regenerate)
        {
            try
            {
                var document = element.Document;
                ElementTransformUtils.MoveElement(document, element.Id, translation);
                if (regenerate == true) DocumentRefreshUtils.RegenerateDocument(document);
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Rotates the instance so that its FacingOrientation follows the direction taken from the
        /// related element's location line, and does so only when that location curve is a Line.
        /// </summary>
        public static void RotateFamilyInstanceAlongLocationLine(UIApplication uiApp, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                if (LocationUtils.GetLocationCurveCurve(relatedElement) is Line locationCurve)
                {
                    var wishRotateLine = locationCurve;
                    var locationPoint = LocationUtils.GetLocationPointPoint(familyInstance);
                    var fiHandOrientationVector =
                        VectorUtils.GetVectorOfCurve(
                            LineUtils.GetHorizontalLineFromStartPoint(wishRotateLine));
                    var crossVecOfTrusses = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);
                    // AngleOnPlaneTo gives the counterclockwise angle from the line direction to
                    // FacingOrientation about the cross-product normal, in the range 0 to 2π.
                    var angleBetweenTwoVectors = fiHandOrientationVector
                        .AngleOnPlaneTo(familyInstance.FacingOrientation, crossVecOfTrusses);
                    try
                    {
                        // Angles of 0.001 radians or less count as already aligned and are
                        // skipped.
                        if (Math.Abs(angleBetweenTwoVectors) > 0.001)
                        {
                            // Turning by that angle about the reversed normal brings
                            // FacingOrientation back onto the line direction, with the axis
                            // passing through the instance's location point.
                            var axisCuttingFamily =
                                LineUtils.NewLineUnbound(locationPoint, crossVecOfTrusses * -1);
                            // The rotation runs in the active UI document, not necessarily the
                            // instance's own, and regenerates afterwards.
                            RotateElement(uiApp.ActiveUIDocument.Document, familyInstance.Id,
                                axisCuttingFamily, angleBetweenTwoVectors, true);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Rotates the instance until the angle from the curve's horizontal direction to
        /// HandOrientation equals angle. The curve is first rebuilt as a line between its two
        /// endpoints, so only those endpoints matter.
        /// </summary>
        public static void RotateFamilyInstanceAlongLocationLineAndHandOrientation(UIApplication uiApp, Curve curve, FamilyInstance familyInstance, double angle)
        {
            try
            {
                if (LineUtils.NewLineBound(CurveUtils.GetEndPoint(curve, 0),
                        CurveUtils.GetEndPoint(curve, 1)) is Line locationLine)
                {
                    var locationPoint = LocationUtils.GetLocationPointPoint(familyInstance);
                    var fiHandOrientationVector =
                        VectorUtils.GetVectorOfCurve(
                            LineUtils.GetHorizontalLineFromStartPoint(locationLine));
                    var crossVecOfTrusses = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);
                    var angleBetweenTwoVectors = fiHandOrientationVector
                        .AngleOnPlaneTo(familyInstance.HandOrientation, crossVecOfTrusses);
                    // Example: target 1.57 and a current angle of 0.57 rotates by -1.0 about the reversed normal.
                    var toRotateAngle = angleBetweenTwoVectors - angle;
                    try
                    {
                        // A remaining difference of 0.001 radians or less is left as it is.
                        if (Math.Abs(toRotateAngle) > 0.001)
                        {
                            var axisCuttingFamily =
                                LineUtils.NewLineUnbound(locationPoint, crossVecOfTrusses * -1);
                            RotateElement(uiApp.ActiveUIDocument.Document, familyInstance.Id,
                                axisCuttingFamily, toRotateAngle, true);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Copies inside a SubTransaction, which requires an open Transaction. It commits only when
        /// the copy yields exactly one id that resolves to an element after regeneration. Zero or
        /// several ids, an unresolved id or any exception roll the copy back and return null.
        /// </summary>
        public static Element CopyElement(Element element, XYZ translation)
        {
            var document = element.Document;
            var subTransaction = new SubTransaction(document);
            subTransaction.Start();
            try
            {
                var toReturn = new List<Element>();
                // ToList materialises the returned id collection so that its count can be checked.
                var copiedIdSet = ElementTransformUtils.CopyElement(document, element.Id, translation).ToList();
                if (copiedIdSet.Count == 1)
                {
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(document);
                    var elementReturn = CollectorUtils.GetElement(document, copiedIdSet[0]);
                    if (elementReturn != null)
                    {
                        subTransaction.Commit();
                        return elementReturn;
                    }
                }
            }
            catch (Exception ex) { }
            subTransaction.RollBack();
            return null;
        }
        /// <summary>
        /// Both wrappers only reorder arguments into the list-based overload and turn any exception
        /// it throws into null, whereas an empty input gives an empty list.
        /// </summary>
        public static List<Element> ArrayWithoutAssociate(Document document, List<Element> elements, int number, bool moveToLast, XYZ moveVec, View view)
        {
            try
            {
                return ArrayWithoutAssociate(elements, document, view, moveToLast, moveVec, number);
            }
            catch (Exception ex) { }
            return null;
        }
        /// <summary>
        /// Takes the document from the view, so a null view throws and yields null.
        /// </summary>
        public static List<Element> ArrayWithoutAssociate(View view, List<Element> elements, int number, bool moveToLast, XYZ moveVec)
        {
            try
            {
                return ArrayWithoutAssociate(elements, view.Document, view, moveToLast, moveVec, number);
            }
            catch (Exception ex) { }
            return null;
        }
        /// <summary>
        /// With moveToLast the vector positions the last copy (ArrayAnchorMember.Last) and copies
        /// are spread between; otherwise the vector is the spacing between neighbours (First). Ids
        /// that cannot be resolved are dropped, so the result may hold fewer elements than created.
        /// </summary>
        public static List<Element> ArrayWithoutAssociate(Element element, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            // This overload catches nothing, so a null element or a failing array call reaches the
            // caller as an exception.
            var toReturn = new List<Element>();
            var ids = new List<ElementId>();
            if (moveToLast == true)
                ids = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.Last).ToList();
            else
                ids = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.First).ToList();
            foreach (var id in ids)
            {
                var arrayedElement = CollectorUtils.GetElement(document, id);
                if (arrayedElement != null) toReturn.Add(arrayedElement);
            }
            return toReturn;
        }
        /// <summary>
        /// Arrays the ids of the whole set in one call, so every copy shares the same vector and
        /// count. Null ids are skipped, and an empty set returns an empty list without arraying.
        /// Exceptions, including one from a null element, propagate to the caller.
        /// </summary>
        public static List<Element> ArrayWithoutAssociate(List<Element> elementSet, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            var toReturn = new List<Element>();
            var ids = new List<ElementId>();
            foreach (var element in elementSet)
            {
                if (element.Id != null) ids.Add(element.Id);
            }
            var arrayedIds = new List<ElementId>();
            if (ids != null && ids.Count > 0)
            {
                if (moveToLast == true)
                    arrayedIds = LinearArray.ArrayElementsWithoutAssociation(document, view, ids,
                        number, moveVector, ArrayAnchorMember.Last).ToList();
                else
                    arrayedIds = LinearArray.ArrayElementsWithoutAssociation(document, view, ids,
                        number, moveVector, ArrayAnchorMember.First).ToList();
                foreach (var id in arrayedIds)
                {
                    var arrayedElement = CollectorUtils.GetElement(document, id);
                    if (arrayedElement != null) toReturn.Add(arrayedElement);
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Always anchors on the first member, so translationToAnchorMember is the spacing between
        /// neighbours. Null elements and lookups that throw are skipped one by one, while a failure
        /// of the array call itself returns null rather than an empty list.
        /// </summary>
        public static List<Element> ArrayElementsWithoutAssociation(View view, List<Element> selElementSet, int count, XYZ translationToAnchorMember)
        {
            try
            {
                var toReturn = new List<Element>();
                var doc = view.Document;
                var ids = new List<ElementId>();
                foreach (var element in selElementSet)
                {
                    try
                    {
                        if (element != null) ids.Add(element.Id);
                    }
                    catch { }
                }
                var resultIds = LinearArray.ArrayElementsWithoutAssociation(doc, view, ids, count,
                    translationToAnchorMember, ArrayAnchorMember.First);
                foreach (var item in resultIds)
                {
                    try
                    {
                        var element = CollectorUtils.GetElement(doc, item);
                        if (element != null) toReturn.Add(element);
                    }
                    catch { }
                }
                return toReturn;
            }
            catch (Exception ex) { }
            return null;
        }
        /// <summary>
        /// Single-id form that lets the caller choose the anchor member. Unresolved or failing
        /// lookups are dropped, and a failing array call returns null.
        /// </summary>
        public static List<Element> ArrayElementWithoutAssociation(View view, ElementId id, int count, XYZ translationToAnchorMember, ArrayAnchorMember arrayAnchorMember)
        {
            try
            {
                var toReturn = new List<Element>();
                var doc = view.Document;
                var ids = LinearArray.ArrayElementWithoutAssociation(doc, view, id, count, translationToAnchorMember, arrayAnchorMember);
                foreach (var item in ids)
                {
                    try
                    {
                        var ele = CollectorUtils.GetElement(doc, item);
                        if (ele != null) toReturn.Add(ele);
                    }
                    catch { }
                }
                return toReturn;
            }
            catch (Exception ex) { }
            return null;
        }
    }
}
