/*
 * Answers room questions for Revit elements: which room an element belongs to, the room's boundary
 * as curve loops or raw curve lists, its closed-shell geometry and its height. GetRoom tries a
 * chain of sources in a fixed order and returns the first room found, looking into group members
 * once when asked. The boundary helpers read the room's boundary segments, one list per loop, and
 * the single-loop variants return a result only when there is exactly one loop. Most methods catch
 * exceptions, log them through DebugUtilities and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
	//Класс расширения запросов к помещениям
	public class RoomUtilities
    {
        //Получение помещения
        public static Room GetRoom(Element element, bool checkGroup)
        {
            // The sources are tried in this order: the HOST_ROOM_ID parameter, the family
            // instance's room and from/to rooms, the element itself if it is a Room, the room at
            // an Area's location point, and the rooms of its group's members. Each later source is
            // tried only while no room has been found.
            Room room = null;

            Parameter pSub = element.get_Parameter(BuiltInParameter.HOST_ROOM_ID);
            if (pSub != null)
            {
                // -1 marks an unset id; any other id is looked up and cast directly to Room.
                if (pSub.AsElementId().IntegerValue != -1)
                {
                    var prj = ElementInfoCS.GetElement(element.Document, pSub.AsElementId());
                    room = (Room)(prj);
                    return room;
                }
            }

            if (element is FamilyInstance)
            {
                FamilyInstance instance = (FamilyInstance)element;

                // Any exception in the instance lookups is ignored, and the search goes on with
                // the later sources.
                try
                {
                    var phase = element.GetPhase();

                    Phase p = phase;
                    // A phase from GetPhase selects the phased Room lookup; without one, the
                    // instance's Room property is used.
                    if (p != null) room = instance.get_Room(p); else room = instance.Room;
                    if (room != null)
                        return room;

                    // Doors check ToRoom before FromRoom and other instances the reverse, first
                    // for the phase, then through the unphased properties, which override the
                    // phased pick when set.
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    {
                        if (p != null)
                            if (instance.get_ToRoom(p) != null)
                                room = instance.get_ToRoom(p);
                            else
                            if (instance.get_FromRoom(p) != null)
                                room = instance.get_FromRoom(p);

                        // These two checks run one after the other, so a set FromRoom replaces
                        // whatever was chosen above.
                        if (instance.ToRoom != null)
                            room = instance.ToRoom;

                        if (instance.FromRoom != null)
                            room = instance.FromRoom;
                    }
                    else
                    {
                        if (p != null)
                            if (instance.get_FromRoom(p) != null)
                                room = instance.get_FromRoom(p);
                            else
                            if (instance.get_ToRoom(p) != null)
                                room = instance.get_ToRoom(p);

                        // Here the unphased pair is an if/else, so FromRoom wins and ToRoom is
                        // used only when FromRoom is null.
                        if (instance.FromRoom != null)
                            room = instance.FromRoom;
                        else
                        if (instance.ToRoom != null)
                            room = instance.ToRoom;
                    }

                    if (room != null)
                        return room;

                }
                catch (Exception)
                {
                }
            }

            if (element is Room)
            {
                return (Room)element;
            }

            // Areas are matched by their location point, in the element's phase when one is
            // available.
            if ((element is Area) && element.Location is LocationPoint)
            {
                var phase = element.GetPhase();

                if (phase != null)
                    room = element.Document.GetRoomAtPoint(((LocationPoint)(element.Location)).Point, phase);
                else
                    room = element.Document.GetRoomAtPoint(((LocationPoint)(element.Location)).Point);
            }

            if (room != null)
                return room;

            // Members are resolved with checkGroup false, so the search into the group stops after
            // one level. Type elements are left out, and duplicate rooms are merged by
            // ElementComparer.
            if (checkGroup && element.Group != null)
            {
                var roomEls = SubComponentsUtilities.GetGroupElements(element.GetGroup());

                var els = roomEls.Cast<Element>().Where(el => !(el is ElementType))
                                                   .Select(el => GetRoom(el, false))
                                                   .Where(el0 => el0 != null)
                                                   .Distinct(ElementComparer<Room>.Instance);

                // If members resolve to more than one distinct room, SingleOrDefault throws
                // InvalidOperationException, which this method does not catch.
                if (els.Count() > 0)
                    room = els.SingleOrDefault();
            }

            return room;
        }




        //Получить замкнутый контур помещения (Основной контур)
        //Если кривые не смыкаются - возможные проблемы в определении пола, стен и площади
        public static CurveLoop GetBoundaryCurveLoop(Room room)
        {
            try
            {
                // A null from GetBoundaryCurveLoops throws on Count and ends in the catch. A room
                // with inner loops also gives null, since only a single loop is returned.
                var roomCurveLoops = GetBoundaryCurveLoops(room);

                if (roomCurveLoops.Count == 1)
                    return roomCurveLoops[0];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBoundaryCurveLoop(Room room)  ", ex);
            }

            return null;
        }

        //Получить замкнутые контуры помещения
        //Учитываем внутренние контура
        public static List<CurveLoop> GetBoundaryCurveLoops(Room room)
        {
            // Default boundary options are used; the overload below takes options to control the
            // boundary location.
            var spatialElementBoundaryOptions1 = new SpatialElementBoundaryOptions();
            return GetBoundaryCurveLoops(room, spatialElementBoundaryOptions1);
        }

        //Получить замкнутые контуры помещения
        //Учитываем внутренние контура
        public static List<CurveLoop> GetBoundaryCurveLoops(Room room, SpatialElementBoundaryOptions options)
        {
            try
            {
                var curveLoops = new List<CurveLoop>();
                var boundarySegments = room.GetBoundarySegments(options);
                foreach (var sgs in boundarySegments)
                {
                    var segments = new List<Curve>();
                    foreach (var item in sgs)
                    {
                        segments.Add(item.Curve);
                    }

                    // If CurveLoop.Create throws for any loop, the catch returns null rather than
                    // the loops built so far.
                    CurveLoop ioop = CurveLoop.Create(segments);
                    curveLoops.Add(ioop);
                }

                // A room with no boundary loops gives null rather than an empty list.
                if(curveLoops.Count>0)
                return curveLoops;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBoundaryCurveLoops(this Room room)  ", ex);
            }

            return null;
        }

        //Получить кривые контура помещения (Основной контур)
        public static List<Curve> GetBoundaryCurveList(Room room, SpatialElementBoundaryOptions options)
        {
            try
            {
                // Same single-loop rule as GetBoundaryCurveLoop, but the curves are not passed
                // through CurveLoop.Create, so gaps between segments are not detected here.
                var curveLoops = GetBoundaryCurveListList(room, options);

                if (curveLoops.Count == 1)
                    return curveLoops[0];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        //Получить кривые контуров помещения
        //Учитываем внутренние контура
        public static List<List<Curve>> GetBoundaryCurveListList(Room room, SpatialElementBoundaryOptions options)
        {
            try
            {
                var curveLoops = new List<List<Curve>>();
                var boundarySegments = room.GetBoundarySegments(options);
                foreach (var sgs in boundarySegments)
                {
                    var segments = new List<Curve>();
                    foreach (var item in sgs)
                    {
                        segments.Add(item.Curve);
                    }

                    curveLoops.Add(segments);
                }

                if (curveLoops.Count > 0)
                    return curveLoops;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaa  ", ex);
            }

            return null;
        }

        //Получить солид закрытого помещения
        public static Solid GetClosedShellSolid(Room room)
        {
            try
            {
                // ClosedShell is enumerated as geometry objects. A solid comes back only when
                // there is exactly one object and it is a Solid.
                if (room.ClosedShell.Count() == 1)
                {
                    foreach (var sh in room.ClosedShell)
                    {
                        var solid = sh as Solid;
                        if (solid != null)
                            return solid;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetClosedShellSolid(Room room)  ", ex);
            }

            return null;
        }

        public static GeometryElement GetClosedShell(Room room)
        {
            try
            {
                // Returns the room's shell geometry as it is; an exception while reading it is
                // logged and gives null.
                return room.ClosedShell;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GGetClosedShell(Room room)  ", ex);
            }

            return null;
        }

        public static double CalculateRoomHeigth(Room oRoom)
        {
            // -1 marks a null room. Example: upper level 10, limit offset 2, level 0, base offset
            // 1 gives 10 + 2 - 0 - 1 = 11; the base offset is subtracted.
            double roomHeight = -1;
            // Elevations and offsets are in Revit internal units, so the height is in those units
            // too.
            if (oRoom != null)
                roomHeight = oRoom.UpperLimit.Elevation + oRoom.LimitOffset - oRoom.Level.Elevation - oRoom.BaseOffset;
            return roomHeight;
        }

        private static double _defaulHeight = 13.123359580052494;
    }
}
