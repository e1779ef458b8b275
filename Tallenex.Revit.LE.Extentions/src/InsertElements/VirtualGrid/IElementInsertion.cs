/*
 * Declares how a grid's elements are placed. The unhosted case returns its placed element. The
 * wall, floor, ceiling, roof and face cases instead append to a shared list, given a host
 * document, grid point, search point and search box. The properties carry host state between
 * calls.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places the elements of a virtual grid, one per grid point, by how their family is hosted.
    /// The indexes are the point's 1-based place in the grid.
    /// </summary>
    public interface IElementInsertion
    {
        bool WallBased { get; set; }
        Element Host { get; set; }
        XYZ VectorToSpace { get; set; }
        ReferencePlane RPlane { get; set; }
        /// <summary>
        /// The insertion commands set this to a temporary floor at the grid's placement elevation
        /// and delete that floor once placing ends, so it holds only for one run and may be null.
        /// </summary>
        Floor TmpFloor { get; set; }

        InsertedElement AddNoneSingle(Document doc, XYZ point, FamilySymbol fs, int xIndex, int yIndex, Level level);
        void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Wall wall, XYZ targetPoint, Level level, Outline searchBox = null);
        void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox);
        void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox);
        void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, Outline searchBox);
        /// <summary>
        /// Face hosts are passed as a ready collector rather than a search box.
        /// </summary>
        void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool runTimeCheck, Document hostDocument, XYZ gridPoint, XYZ searchPoint, int xIndex, int yIndex, Level level, FilteredElementCollector faceHosts);
    }
}
