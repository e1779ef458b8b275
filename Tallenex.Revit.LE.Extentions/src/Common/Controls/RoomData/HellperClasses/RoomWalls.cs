using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// The walls around rooms, segment by segment, with their length, height and area.
    /// </summary>
    public static class RoomWalls
    {
        /// <summary>
        /// Adds the table "RoomCurves" to the data set: a row for each wall segment bounding each
        /// room of roomIds (its "ElementObject" column), measured on the walls' centre lines or
        /// finish faces, of the walls given only when some are given, without rooms that enclose
        /// nothing when skipUnbounded is set. The height is the room's (CeilingHeight) or the
        /// lower of the wall's and the room's (LessWall). False when there are no rooms.
        /// </summary>
        public static bool GetRoomsWalls(ExternalCommandData commandData, ref DataSet ds, ref DataTable roomIds, WallCalculationMetod wallCalculationMetod,
            bool wallCenter, bool withMaterials, List<Element> walls, bool skipUnbounded)
        {
            DataTable table = new DataTable("RoomCurves");
            table.Columns.Add("RoomId", typeof(int));
            table.Columns.Add("RoomName", typeof(string));
            table.Columns.Add("WallId", typeof(int));
            table.Columns.Add("Material", typeof(string));
            table.Columns.Add("Length", typeof(double));
            table.Columns.Add("Height", typeof(double));
            table.Columns.Add("Area", typeof(double));
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions { SpatialElementBoundaryLocation = wallCenter ? SpatialElementBoundaryLocation.Center : SpatialElementBoundaryLocation.Finish };
            bool anyRoom = false;
            foreach (DataRow row in roomIds.Rows)
            {
                SpatialElement room = row["ElementObject"] as SpatialElement;
                if (room == null || (skipUnbounded && room.Area <= 0))
                    continue;
                anyRoom = true;
                double roomHeight = GetRoomHeight(room);
                foreach (IList<BoundarySegment> loop in room.GetBoundarySegments(options))
                {
                    foreach (BoundarySegment segment in loop)
                    {
                        Wall wall = room.Document.GetElement(segment.ElementId) as Wall;
                        if (wall == null || (walls != null && !walls.Contains(wall)) || segment.GetCurve() == null)
                            continue;
                        double wallHeight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
                        double height = wallCalculationMetod == WallCalculationMetod.CeilingHeight || wallHeight <= 0 ? roomHeight : roomHeight > 0 ? Math.Min(wallHeight, roomHeight) : wallHeight;
                        int materialId = -1;
                        string material = withMaterials ? WallMaterials.GetWallInteriorMaterial(ref wall, ref materialId) : "";
                        double length = segment.GetCurve().Length;
                        table.Rows.Add(room.Id.IntegerValue, room.Name, wall.Id.IntegerValue, material, length, height, length * height);
                    }
                }
            }
            ds.Tables.Add(table);
            return anyRoom;
        }

        /// <summary>
        /// The width and height of a door or window: the instance's own, else its type's (left
        /// unchanged when neither has them).
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance familyInstance, ref double width, ref double height)
        {
            Parameter w = familyInstance.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM) ?? familyInstance.Symbol?.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter h = familyInstance.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM) ?? familyInstance.Symbol?.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if (w != null)
                width = w.AsDouble();
            if (h != null)
                height = h.AsDouble();
        }

        private static double GetRoomHeight(SpatialElement spatialElement)
        {
            Room room = spatialElement as Room;
            if (room == null || room.Level == null)
                return 0;
            Level upper = room.UpperLimit ?? room.Level;
            return upper.Elevation + room.LimitOffset - room.Level.Elevation - room.BaseOffset;
        }
    }
}
