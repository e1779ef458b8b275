using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places air terminals on the points of a virtual grid: unhosted ones at the point, hosted
    /// ones on the element of their kind of host over or under the point (the temporary floor
    /// standing in for one when there is none), wall-hosted ones on the grid's wall.
    /// </summary>
    public class DiffuserInsertManager : IElementInsertion
    {
        public bool WallBased { get; set; }
        public Element Host { get; set; }
        public XYZ VectorToSpace { get; set; }
        public ReferencePlane RPlane { get; set; }
        public Floor TmpFloor { get; set; }

        /// <summary>
        /// The name of the instance parameter holding the throw (the calculated one when asked),
        /// as the type names it, and its value on the first instance having it.
        /// </summary>
        public Tuple<string, double> GetThrowNameAndValue(List<FamilyInstance> instances, bool calculated)
        {
            FamilyInstance first = instances.FirstOrDefault(i => i?.Symbol != null);
            string name = first?.Symbol.get_Parameter(calculated ? GlobalParametersVG.VirtualGridCalculatedThrowParameter : GlobalParametersVG.VirtualGridThrowParameter)?.AsString();
            if (string.IsNullOrEmpty(name))
                return null;
            Parameter value = instances.Select(i => i?.get_Parameter(name)).FirstOrDefault(p => p != null);
            return Tuple.Create(name, value?.AsDouble() ?? 0);
        }

        public InsertedElement AddNoneSingle(Document doc, XYZ point, FamilySymbol fs, int xIndex, int yIndex, Level level)
        {
            FamilyInstance fi = level == null ? doc.Create.NewFamilyInstance(point, fs, StructuralType.NonStructural)
                : doc.Create.NewFamilyInstance(point, fs, level, StructuralType.NonStructural);
            return fi == null ? null : new InsertedElement(fi, point, xIndex, yIndex);
        }

        public void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Wall wall, XYZ targetPoint, Level level, Outline searchBox = null)
        {
            if (wall != null)
                AddHosted(doc, fs, inserted, gridPoint, xIndex, yIndex, wall, level);
        }

        public void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox)
        {
            AddHosted(doc, fs, inserted, gridPoint, xIndex, yIndex, FindHost(hostDocument, BuiltInCategory.OST_Floors, searchPoint, searchBox) ?? TmpFloor, level);
        }

        public void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox)
        {
            AddHosted(doc, fs, inserted, gridPoint, xIndex, yIndex, FindHost(hostDocument, BuiltInCategory.OST_Ceilings, searchPoint, searchBox), level);
        }

        public void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox)
        {
            AddHosted(doc, fs, inserted, gridPoint, xIndex, yIndex, FindHost(hostDocument, BuiltInCategory.OST_Roofs, searchPoint, searchBox), level);
        }

        public void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, FilteredElementCollector faceHosts)
        {
            Element host = faceHosts?.FirstOrDefault(e => Covers(e, searchPoint)) ?? TmpFloor;
            AddHosted(doc, fs, inserted, gridPoint, xIndex, yIndex, host, level);
        }

        /// <summary>
        /// The element of the category whose box covers the point in plan, the nearest in height
        /// first (only those within the search box, when one is given).
        /// </summary>
        private static Element FindHost(Document document, BuiltInCategory category, XYZ point, Outline searchBox)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType()
                .Where(e => Covers(e, point) && (searchBox == null || searchBox.Contains(point, 1e-6)))
                .OrderBy(e => Math.Abs((e.get_BoundingBox(null).Min.Z + e.get_BoundingBox(null).Max.Z) / 2 - point.Z))
                .FirstOrDefault();
        }

        private static bool Covers(Element host, XYZ point)
        {
            BoundingBoxXYZ box = host?.get_BoundingBox(null);
            return box != null && point.X >= box.Min.X && point.X <= box.Max.X && point.Y >= box.Min.Y && point.Y <= box.Max.Y;
        }

        private static void AddHosted(Document doc, FamilySymbol fs, List<InsertedElement> inserted, XYZ point, int xIndex, int yIndex, Element host, Level level)
        {
            if (host == null)
                return;
            FamilyInstance fi = doc.Create.NewFamilyInstance(point, fs, host, level, StructuralType.NonStructural);
            if (fi != null)
                inserted.Add(new InsertedElement(fi, point, xIndex, yIndex));
        }
    }
}
