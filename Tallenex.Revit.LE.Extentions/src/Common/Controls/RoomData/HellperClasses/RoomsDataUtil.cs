/*
 * Fills DataTable rows with values read from Revit rooms, and supplies the room-data
 * configuration. SetDataTableWithRoomData walks every row. For each row it takes the element
 * stored in the column named by elementField and hands it, with the row, to
 * SetDataRowWithRoomData, which writes one column per requested field name.
 * GetRoomDataConfiguration loads the settings file. When that yields null, it builds a default set
 * of room and wall-segment columns and serializes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    class RoomsDataUtil
    {

        /// <summary>
        /// Only rows whose element is a Room are touched; a null or non-room element leaves the row
        /// unchanged. Field names outside the five handled cases are ignored. A handled name must
        /// exist as a column in the row's table, or the DataRow indexer throws.
        /// </summary>
        public static void SetDataRowWithRoomData(IEnumerable<Document> documents, Element room, DataRow dr,  string[] fields)
        {
            Parameter pt = null;
            Room oRoom = room as Room;


            if ((oRoom != null))
            {
               
                foreach (string field in fields)
                {



                    switch (field)
                    {
                        case "RoomDepartment":
                            pt = oRoom.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);
                            // A missing parameter or a non-string storage type leaves the column
                            // at whatever value it already had.
                            if (pt == null)
                            {
                                break;
                            } 

                            if (pt.StorageType == StorageType.String)
                            {
                                string rPtValue = pt.AsString();
                                // A null department is stored as an empty string, while a null
                                // room name below is written as DBNull.
                                if (rPtValue == null)
                                {
                                    rPtValue = "";
                                }  
                                dr[field] = rPtValue;
                            }
                            break;
                        case "RoomName":
                            pt = oRoom.get_Parameter(BuiltInParameter.ROOM_NAME);
                            if (pt == null)
                            {
                                break;
                            }
                            if (pt.StorageType == StorageType.String)
                            {
                                // The object cast lets ?? choose between a string and DBNull, so
                                // an unset name is stored as DBNull rather than null.
                                dr[field] = (object)pt.AsString() ?? DBNull.Value;
                            }

                            break;
                        case "RoomLevel":
                            // Rooms without a level keep the column's previous value.
                            if (oRoom.Level != null)
                            {
                                dr[field] = oRoom.Level.Name;
                            }
                            break;
                        case "RoomArea":
                            // Area is read in Revit internal units and passed, with the room's own
                            // document and UT_Area, to MyUnit.CovertFromAPI; its result is stored
                            // as returned.
                            dr[field] = MyUnit.CovertFromAPI(room.Document, UnitType.UT_Area, oRoom.Area);
                            break;
                        case "RoomVolume":
                            dr[field] = MyUnit.CovertFromAPI(room.Document, UnitType.UT_Volume, oRoom.Volume);
                            break;
                    }

                }
            }

        }

        /// <summary>
        /// The element cell is cast with as, so a cell holding DBNull or any non-Element leaves
        /// that row untouched. Rows are changed in place.
        /// </summary>
        public static void SetDataTableWithRoomData(IEnumerable<Document> documents, ref DataTable oDataTable, string elementField, string[] fields)
        {
            foreach (DataRow dr in oDataTable.Rows)
            {
                SetDataRowWithRoomData(documents, dr[elementField] as Element, dr, fields);
            }
        }



        public static RoomsData GetRoomDataConfiguration()
        {
            // A non-null result is returned unchanged; only a null result triggers the defaults
            // below.
            RoomsData xmlData = RoomsData.init(false, "_RoomData.xml");
            if (xmlData == null)
            {
                xmlData = new RoomsData(true);

                xmlData.AddRoom("RoomId", "globalCaptionRoomId", true);
                xmlData.AddRoom("RoomNumber", "globalCaptionRoomNumber", true);
                xmlData.AddRoom("RoomUnboundedHeight", "RoomUnboundedHeight", true);
                xmlData.AddRoom("AreaBrutto", "globalCaptionAreaBrutto", true);
                xmlData.AddRoom("AreaNetto", "globalCaptionAreaNetto", true);
                xmlData.AddRoom("Perimeter", "globalCaptionPerimeter", true);

                xmlData.AddWallSegment("Length", "globalCaptionLength", true);
                xmlData.AddWallSegment("CalculatingHeigth", "CalculatingHeigth", true);
                xmlData.AddWallSegment("AreaBruttoS", "globalCaptionAreaBrutto", true);
                xmlData.AddWallSegment("AreaNettoS", "globalCaptionAreaNetto", true);
                xmlData.AddWallSegment("Material", "globalCaptionMaterial", true);
                xmlData.AddWallSegment("WallId", "globalCaptionWallId", true);

                // The defaults are serialized before being returned, so the caller gets the same
                // object that was written.
                xmlData.Serialize();
            }

            return xmlData;
        }









    }
}
