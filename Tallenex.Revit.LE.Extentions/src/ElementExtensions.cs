/*
 * Extension methods that let callers write element.GetLevel(),
 * document.GetElementsOfCategory(category) and the like. Most hand their arguments unchanged to
 * static helpers (ElementInfoCS, MyGeometry, SubComponentsUtilities, ViewUtilities and others),
 * whose results they return as they are. A few do their work here with the Revit API: reading a
 * shell's faces, filtering by category or box, a box's middle and a point at a new height. None
 * keeps state, so the calls can come in any order.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions
{
    /// <summary>
    /// The calls the part's files make on host objects as if they were their members: the
    /// element's phase, group, level, type and parameter values (as ElementInfoCS reads and writes
    /// them), a point moved to another height, the ids of a set, a room's or space's faces.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// Whatever comes back for an element without a phase is decided by ElementInfoCS.
        /// </summary>
        public static Phase GetPhase(this Element element)
        {
            return ElementInfoCS.GetPhase(element);
        }

        public static Group GetGroup(this Element element)
        {
            return ElementInfoCS.GetGroup(element);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter parameter)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameter);
        }

        public static Level GetLevel(this Element element)
        {
            return ElementInfoCS.GetLevel(element);
        }

        /// <summary>
        /// One of two ways to reach the type: this returns an ElementType, while
        /// GetObjectTypeAsElement also takes the document and returns a plain Element.
        /// </summary>
        public static ElementType GetObjectTypeAsElementType(this Element element)
        {
            return ElementInfoCS.GetObjectTypeAsElementType(element);
        }

        /// <summary>
        /// Finds the parameter by its built-in id; the overload below finds it by name, and both
        /// return the helper's bool result.
        /// </summary>
        public static bool SetParameterValue(this Element element, BuiltInParameter parameter, object value)
        {
            return ElementInfoCS.SetParameterValue(element, parameter, value);
        }

        public static bool SetParameterValue(this Element element, string parameterName, object value)
        {
            return ElementInfoCS.SetParameterValue(element, parameterName, value);
        }

        /// <summary>
        /// Keeps X and Y and replaces Z: (3, 4, 0) with z 10 gives (3, 4, 10); a new XYZ is made,
        /// since XYZ values are immutable.
        /// </summary>
        public static XYZ GetXYZWithZ(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        public static List<ElementId> GetElementIds(this ElementSet elementSet)
        {
            return ElementInfoCS.GetElementIds(elementSet);
        }

        /// <summary>
        /// The faces of the solids of the room's or space's closed shell.
        /// </summary>
        public static List<Face> GetClosedShellFaces(this SpatialElement spatialElement)
        {
            List<Face> faces = new List<Face>();
            // Room and Space each expose ClosedShell, so the element is tried as each in turn; any
            // other spatial element, such as an area, leaves shell null and gives an empty list.
            GeometryElement shell = (spatialElement as Room)?.ClosedShell ?? (spatialElement as Space)?.ClosedShell;
            if (shell != null)
            {
                foreach (GeometryObject geometryObject in shell)
                {
                    // Only solids are read; other geometry objects in the shell are skipped.
                    if (geometryObject is Solid solid)
                    {
                        foreach (Face face in solid.Faces)
                            faces.Add(face);
                    }
                }
            }
            return faces;
        }

        /// <summary>
        /// defaultValue goes through to the helper, which decides when it is returned.
        /// </summary>
        public static int GetParameterValueAsInteger(this Element element, BuiltInParameter parameter, int defaultValue)
        {
            return ElementInfoCS.GetParameterValueAsInteger(element, parameter, defaultValue);
        }

        public static Parameter GetParameter(this Element element, BuiltInParameter parameter)
        {
            return ElementInfoCS.GetParameter(element, parameter);
        }

        public static Element GetObjectTypeAsElement(this Element element, Document document)
        {
            return ElementInfoCS.GetObjectTypeAsElement(element, document);
        }

        /// <summary>
        /// Returns the ids the helper reports as deleted.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Element element)
        {
            return ElementInfoCS.DeleteElement(element);
        }

        public static XYZ GetLocationPointPoint(this Element element)
        {
            return MyGeometry.GetLocationPointPoint(element);
        }

        /// <summary>
        /// Moves the element (by nothing, to have the host redraw it); an assembly's view moves as
        /// any element.
        /// </summary>
        public static void MoveElement(this Element element, XYZ translation, bool assemblyViews)
        {
            ElementTransformUtilities.MoveElement(element, translation, false);
        }

        public static bool HasSubComponents(this FamilyInstance familyInstance)
        {
            return SubComponentsUtilities.HasSubComponents(familyInstance);
        }

        public static List<Element> GetSubComponents(this FamilyInstance familyInstance)
        {
            return SubComponentsUtilities.GetSubComponents(familyInstance);
        }

        public static FamilyInstance GetSuperComponentFromElement(this FamilyInstance familyInstance)
        {
            return SubComponentsUtilities.GetSuperComponentFromElement(familyInstance);
        }

        /// <summary>
        /// Results are appended to the caller's list, passed by ref, and not returned.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(this FamilyInstance superComponent, ref List<Element> result)
        {
            SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponent, ref result);
        }

        /// <summary>
        /// For a built-in category this equals the integer value of the category's ElementId.
        /// </summary>
        public static int CIntId(this BuiltInCategory category)
        {
            return (int)category;
        }

        public static XYZ GetBoundingBoxMidPoint(this BoundingBoxXYZ box)
        {
            // The middle of Min and Max: (0, 0, 0) and (2, 4, 6) give (1, 2, 3). Min and Max are
            // in the box's own coordinates, so a box with a Transform gives a point in those.
            return (box.Min + box.Max) / 2;
        }

        public static List<View> GetAllAssemblyViews(this AssemblyInstance assembly)
        {
            return ViewUtilities.GetAllAssemblyViews(assembly);
        }

        public static void SetViewScale(this View view, int scale)
        {
            ViewUtilities.SetViewScale(view, scale);
        }

        public static List<Element> GetElementsOfClass(this Document document, System.Type type)
        {
            return FilteredElementCollectorUtilities.GetElementsOfClass(document, type);
        }

        public static List<Element> GetElementTypesOfClass(this Document document, System.Type type)
        {
            return FilteredElementCollectorUtilities.GetElementTypesOfClass(document, type);
        }

        /// <summary>
        /// The instances of the category in the document.
        /// </summary>
        public static List<Element> GetElementsOfCategory(this Document document, BuiltInCategory category)
        {
            // WhereElementIsNotElementType drops the types, and the collector is read into a new
            // list at once.
            return new List<Element>(new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType());
        }

        public static Category GetCategory(this Document document, BuiltInCategory category)
        {
            return Category.GetCategory(document, category);
        }

        public static string GetLabelFor(this Document document, BuiltInCategory category)
        {
            return Utilities.Utilities.GetLabelFor(document, category);
        }

        /// <summary>
        /// Both the category and the class go to the helper, which applies them to the selection.
        /// </summary>
        public static List<Element> GetElementsSelected(this ExternalCommandData commandData, BuiltInCategory category, System.Type type)
        {
            return ElementInfoCS.GetElementsSelected(commandData, category, type);
        }

        public static List<CompoundStructureLayer> GetCompoundStructureLayers(this HostObjAttributes elementType)
        {
            return CompoundStructureLayerUtilities.GetCompoundStructureLayers(elementType);
        }

        /// <summary>
        /// The elements whose boxes meet the box between the two points; only instances when
        /// justNotElementTypes is set.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(this Document document, XYZ min, XYZ max, bool justNotElementTypes)
        {
            // min and max become the Outline's corners, and BoundingBoxIntersectsFilter keeps
            // elements whose bounding boxes meet it.
            FilteredElementCollector collector = new FilteredElementCollector(document).WherePasses(new BoundingBoxIntersectsFilter(new Outline(min, max)));
            // Without the flag, element types are kept too; the collector is returned unread, so
            // callers can add more filters first.
            return justNotElementTypes ? collector.WhereElementIsNotElementType() : collector;
        }
    }
}
