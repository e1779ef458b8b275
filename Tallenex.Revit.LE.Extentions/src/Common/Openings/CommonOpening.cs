using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    /// <summary>
    /// What the opening tools share: the size of a window or opening, the walls a window sits in,
    /// whether such a wall already has an opening for it, and the opening family's types.
    /// </summary>
    public static class CommonOpening
    {
        /// <summary>
        /// The window's width and height in internal units: its built-in width and height (of the
        /// instance or its type), else the section sizes or named parameters beams give them in.
        /// </summary>
        public static void GetDimensionsApiUnits(Element window, ref double width, ref double height, Document document)
        {
            if (HasValidBuiltinWidthAndHeigthParameters(window))
            {
                width = GetBuiltin(window, BuiltInParameter.FAMILY_WIDTH_PARAM);
                height = GetBuiltin(window, BuiltInParameter.FAMILY_HEIGHT_PARAM);
            }
            else if (window is FamilyInstance familyInstance)
                InsertBeam.Util.GetWidthAndHeight(familyInstance, ref width, ref height);
        }

        /// <summary>
        /// The window's width and height in the document's length unit.
        /// </summary>
        public static void GetDimensions(Element window, ref double width, ref double height, Document document)
        {
            GetDimensionsApiUnits(window, ref width, ref height, document);
            width = MyUnit.CovertFromAPI(document, UnitType.UT_Length, width);
            height = MyUnit.CovertFromAPI(document, UnitType.UT_Length, height);
        }

        /// <summary>
        /// Whether the window (or its type) gives its size in the built-in width and height
        /// parameters.
        /// </summary>
        public static bool HasValidBuiltinWidthAndHeigthParameters(Element window)
        {
            return GetBuiltin(window, BuiltInParameter.FAMILY_WIDTH_PARAM) > 0 && GetBuiltin(window, BuiltInParameter.FAMILY_HEIGHT_PARAM) > 0;
        }

        /// <summary>
        /// A wall with a location line of some length and a height.
        /// </summary>
        public static bool IsWallValid(Wall wall)
        {
            Curve curve = MyGeometry.GetLocationCurveCurve(wall);
            BoundingBoxXYZ box = wall.get_BoundingBox(null);
            return curve != null && curve.Length > MyGeometry.TOLLERANCE && (box == null || box.Max.Z - box.Min.Z > MyGeometry.TOLLERANCE);
        }

        /// <summary>
        /// The walls the window of a linked model stands in: those whose location line passes its
        /// point, placed in this model, within half the wall's width.
        /// </summary>
        public static IList<Wall> GetValidWallsForLinkedWindow(IList<Wall> walls, Instance linkInstance, Element window)
        {
            XYZ point = MyGeometry.GetLocationPointPoint(window);
            return point == null ? new List<Wall>() : WallsAt(walls, linkInstance.GetTransform().OfPoint(point));
        }

        public static IList<Wall> GetValidWallsForLocalWindow(IList<Wall> walls, Element window)
        {
            XYZ point = MyGeometry.GetLocationPointPoint(window);
            return point == null ? new List<Wall>() : WallsAt(walls, point);
        }

        private static IList<Wall> WallsAt(IList<Wall> walls, XYZ point)
        {
            return walls.Where(wall =>
            {
                Curve curve = MyGeometry.GetLocationCurveCurve(wall);
                if (curve == null)
                    return false;
                XYZ start = curve.GetEndPoint(0), end = curve.GetEndPoint(1);
                XYZ flat = new XYZ(point.X, point.Y, start.Z);
                Curve line = Line.CreateBound(start, new XYZ(end.X, end.Y, start.Z));
                IntersectionResult projected = line.Project(flat);
                return projected != null && projected.Distance <= wall.Width / 2 + MyGeometry.TOLLERANCE;
            }).ToList();
        }

        /// <summary>
        /// Whether one of the openings found in the window's place is hosted by the wall and has
        /// the window's size.
        /// </summary>
        public static bool CheckIfExistsGoodOpening(Element window, Wall wall, IList<Element> openings)
        {
            double width = 0, height = 0;
            GetDimensionsApiUnits(window, ref width, ref height, window.Document);
            foreach (FamilyInstance opening in openings.OfType<FamilyInstance>())
            {
                double openingWidth = 0, openingHeight = 0;
                GetDimensionsApiUnits(opening, ref openingWidth, ref openingHeight, opening.Document);
                if (opening.Host != null && opening.Host.Id == wall.Id && DoubleUtilities.IsDoublesEqual(width, openingWidth) && DoubleUtilities.IsDoublesEqual(height, openingHeight))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the opening family's size is a property of its types.
        /// </summary>
        public static bool IsDimensionsTypeParam(FamilySymbol openingType)
        {
            return TypeSize(openingType) != null;
        }

        /// <summary>
        /// Whether the opening type has the window's size.
        /// </summary>
        public static bool IsDimensionsEqual(FamilySymbol openingType, Element window)
        {
            double width = 0, height = 0;
            GetDimensionsApiUnits(window, ref width, ref height, window.Document);
            Tuple<double, double> size = TypeSize(openingType);
            return size != null && DoubleUtilities.IsDoublesEqual(size.Item1, width) && DoubleUtilities.IsDoublesEqual(size.Item2, height);
        }

        /// <summary>
        /// The type of the family with the size (in the document's length unit); null when there is
        /// none.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double width, double height, Document document)
        {
            double apiWidth = MyUnit.CovertToAPI(width, document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits);
            double apiHeight = MyUnit.CovertToAPI(height, document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits);
            foreach (FamilySymbol symbol in family.Symbols)
            {
                Tuple<double, double> size = TypeSize(symbol);
                if (size != null && DoubleUtilities.IsDoublesEqual(size.Item1, apiWidth) && DoubleUtilities.IsDoublesEqual(size.Item2, apiHeight))
                    return symbol;
            }
            return null;
        }

        /// <summary>
        /// A new type of the opening family with the size (in the document's length unit), named
        /// by the naming: its name, its separator and the next free symbol after lastSymbol (1, 2,
        /// ... or A, B, ... as the naming's suffix is).
        /// </summary>
        public static void CreateNewType(Document document, FamilySymbol openingType, NewTypeNaming naming, ref string lastSymbol, Element window, double width, double height, ref FamilySymbol newType)
        {
            HashSet<string> names = new HashSet<string>(openingType.Family.Symbols.Cast<FamilySymbol>().Select(s => s.Name));
            string symbol = string.IsNullOrEmpty(lastSymbol) ? (int.TryParse(naming.Suffix, out int number) ? "1" : naming.Suffix?.ToUpper() == naming.Suffix ? "A" : "a") : NextSymbol(lastSymbol);
            while (names.Contains(naming.Name + naming.Separator + symbol))
                symbol = NextSymbol(symbol);
            newType = openingType.Duplicate(naming.Name + naming.Separator + symbol) as FamilySymbol;
            DisplayUnitType unit = document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            SetSize(newType, BuiltInParameter.FAMILY_WIDTH_PARAM, MyUnit.CovertToAPI(width, unit));
            SetSize(newType, BuiltInParameter.FAMILY_HEIGHT_PARAM, MyUnit.CovertToAPI(height, unit));
            lastSymbol = symbol;
        }

        /// <summary>
        /// Turns the opening to face the side the wall faces.
        /// </summary>
        public static void FlipFacingIfNeeded(FamilyInstance opening, Wall wall)
        {
            if (opening.CanFlipFacing && opening.FacingOrientation.DotProduct(wall.Orientation) < 0)
                opening.flipFacing();
        }

        private static string NextSymbol(string symbol)
        {
            if (int.TryParse(symbol, out int number))
                return (number + 1).ToString();
            char last = symbol[symbol.Length - 1];
            return last == 'Z' || last == 'z' ? symbol + (last == 'Z' ? "A" : "a") : symbol.Substring(0, symbol.Length - 1) + (char)(last + 1);
        }

        private static double GetBuiltin(Element element, BuiltInParameter parameter)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameter) > 0 ? ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameter)
                : ElementInfoCS.GetParameterValueAsDoubleNotNullable(ElementInfoCS.GetObjectTypeAsElement(element), parameter);
        }

        private static Tuple<double, double> TypeSize(FamilySymbol type)
        {
            Parameter width = type.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter height = type.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            return width == null || height == null ? null : Tuple.Create(width.AsDouble(), height.AsDouble());
        }

        private static void SetSize(FamilySymbol type, BuiltInParameter parameter, double value)
        {
            Parameter size = type.get_Parameter(parameter);
            if (size != null && !size.IsReadOnly)
                size.Set(value);
        }
    }
}
