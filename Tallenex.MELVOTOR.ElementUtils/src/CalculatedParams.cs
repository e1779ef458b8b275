/*
 * Derives values for an element from where it sits: its level, the room, space or zone that
 * contains it, and its location coordinates, with a fallback to a parameter of a given name on the
 * element or its type. GetCalculatedParameter dispatches on a fixed set of names and relies on
 * GetRoom and GetSpace. Those try the family instance's spatial calculation point, then the
 * door/window from/to points, then the bounding-box middle. The from/to helpers treat index 1 of
 * the calculation points as the "to" side and index 0 as the "from" side, and the room methods
 * search without a phase while the space methods take an optional one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.Geometry;

using System;
using System.Collections.Generic;

namespace Tallenex.MELVOTOR.ElementUtils {
    public static class CalculatedParams {

        /// <summary>
        /// Results differ by name: "Level" yields a Level, the coordinate names a boxed double, and
        /// the room, space and zone names a Parameter object rather than its value. An unknown name
        /// yields null unless defaultToNative is set.
        /// </summary>
        public static object GetCalculatedParameter(this Element e, string Name, bool defaultToNative = false) {
            try {
                // The middle point is computed before the switch for every name, so an exception
                // here makes even non-coordinate lookups return null through the catch.
                XYZ point = LocationUtils.GelLocationMiddlePoint(e);
                switch (Name) {
                    case "Level":
                        return LevelUtils.GetLevel(e);
                    case "Department":
                        // GetParameter with a BuiltInParameter returns null for a null element, so
                        // an element in no room yields null rather than throwing.
                        return ParameterUtilsAc.GetParameter(e.GetRoom(), BuiltInParameter.ROOM_DEPARTMENT);
                    case "Room Type":
                        return ParameterUtilsAc.GetParameter(e.GetRoom(), BuiltInParameter.ROOM_TYPE);
                    case "Room Name":
                        // A Room reads its own Name; any other element reads the Name of the room
                        // GetRoom finds for it.
                        if (e is Room) {
                            return ParameterUtilsAc.GetParameter(e, "Name");
                        } else {
                            return ParameterUtilsAc.GetParameter(e.GetRoom(), "Name");
                        }
                    case "Room Number":
                        if (e is Room) {
                            return ParameterUtilsAc.GetParameter(e, "Number");
                        } else {
                            return ParameterUtilsAc.GetParameter(e.GetRoom(), "Number");
                        }
                    case "Space Name":
                        // Same pattern as rooms: a Space reads itself, and other elements use
                        // GetSpace without a phase.
                        if (e is Space) {
                            return ParameterUtilsAc.GetParameter(e, "Name");
                        } else {
                            return ParameterUtilsAc.GetParameter(e.GetSpace(), "Name");
                        }
                    case "Space Number":
                        if (e is Space) {
                            return ParameterUtilsAc.GetParameter(e, "Number");
                        } else {
                            return ParameterUtilsAc.GetParameter(e.GetSpace(), "Number");
                        }
                    case "Zone Name":
                        // The zone is reached only through the containing space; no space, or a
                        // space with no zone, gives null.
                        Space space = e.GetSpace();
                        if (space != null && space.Zone != null) {
                            return ParameterUtilsAc.GetParameter(space.Zone, "Name");
                        }
                        return null;
                    case "Coordinate_X":
                        // The cast to object boxes the coordinate so both branches share a type;
                        // with no point the null itself is returned.
                        return point != null ? (object)point.X : point;
                    case "Coordinate_Y":
                        return point != null ? (object)point.Y : point;
                    case "Coordinate_Z":
                        return point != null ? (object)point.Z : point;
                    default:
                        // The name is looked up on the instance first, then on its type.
                        if (defaultToNative) {
                            return ParameterUtilsAc.GetParameter_InstanceOrType(e, Name);
                        }
                        return null;
                }
            } catch (Exception) {
                return null;
            }
        }

        public static Element GetHost(this Element element) {
            // HOST_ID_PARAM holds the host's id; an element without that parameter has no host
            // here and null is returned.
            Parameter HOST_ID_PARAM = ParameterUtilsAc.GetParameter(element, BuiltInParameter.HOST_ID_PARAM);
            if (HOST_ID_PARAM == null) { return null; }
            return element.Document.GetElement(HOST_ID_PARAM.AsElementId());
        }

        public static Element GetAssembly(this Element element) {
            // AssemblyInstanceId is resolved in the element's own document.
            return element.Document.GetElement(element.AssemblyInstanceId);
        }

        /// <summary>
        /// Tries three points in order, stopping at the first that lies in a room: the spatial
        /// calculation point, the door/window from/to points with the "to" side first, and the
        /// bounding-box middle. Elements that are not family instances skip straight to the
        /// bounding box.
        /// </summary>
        public static Room GetRoom(this Element e) {
            XYZ spacialPoint = GetSpacialPoint(e);
            Room room = null;
            if (spacialPoint != null) {
                room = e.Document.GetRoomAtPoint(spacialPoint);
            }

            if (room == null) {
                room = GetWindowDoorRoom(e);
            }

            if (room == null) {
                XYZ middle = BoundingBoxUtils.GetBoundingBoxMidPoint(e);
                if (middle != null) {
                    room = e.Document.GetRoomAtPoint(middle);
                }
            }

            return room;
        }

        /// <summary>
        /// Only family instances with from/to calculation points give a room. The "to" side (index
        /// 1) is preferred, and the "from" side (index 0) is used when no room lies at the first
        /// point.
        /// </summary>
        public static Room GetWindowDoorRoom(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[1];
                    XYZ secondarySpatialPoint = points[0];
                    Room primaryRoom = e.Document.GetRoomAtPoint(primarySpatialPoint);
                    if (primaryRoom == null) {
                        return e.Document.GetRoomAtPoint(secondarySpatialPoint);
                    }
                    return primaryRoom;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetWindowDoorRoom for spaces. A null phase selects the GetSpaceAtPoint overload
        /// without a phase; any other phase is passed to both lookups.
        /// </summary>
        public static Space GetWindowDoorSpace(this Element e, Phase phase = null) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[1];
                    XYZ secondarySpatialPoint = points[0];
                    Space primarySpace = phase == null
                       ? e.Document.GetSpaceAtPoint(primarySpatialPoint)
                       : e.Document.GetSpaceAtPoint(primarySpatialPoint, phase);
                    if (primarySpace == null) {
                        return phase == null
                            ? e.Document.GetSpaceAtPoint(secondarySpatialPoint)
                            : e.Document.GetSpaceAtPoint(secondarySpatialPoint, phase);
                    }
                    return primarySpace;
                }
            }
            return null;
        }

        /// <summary>
        /// Null for anything but a family instance that has a spatial calculation point.
        /// </summary>
        public static XYZ GetSpacialPoint(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementCalculationPoint) {
                    return instance.GetSpatialElementCalculationPoint();
                }
            }
            return null;
        }

        public static Space GetSpace(this Element e, Phase phase = null) {
            // Unlike GetRoom, a spatial point ends the search: the space at that point is returned
            // even when it is null. The from/to points and the bounding box are tried only for
            // elements without such a point.
            XYZ spacialPoint = GetSpacialPoint(e);
            if (spacialPoint != null) {
                return phase == null
                    ? e.Document.GetSpaceAtPoint(spacialPoint)
                    : e.Document.GetSpaceAtPoint(spacialPoint, phase);
            }

            Space space = GetWindowDoorSpace(e, phase);
            if (space == null) {
                XYZ middle = BoundingBoxUtils.GetBoundingBoxMidPoint(e);
                if (middle != null) {
                    space = phase == null
                        ? e.Document.GetSpaceAtPoint(middle)
                        : e.Document.GetSpaceAtPoint(middle, phase);
                }
            }

            return space;
        }

        /// <summary>
        /// Looks only at the "to" side, index 1, with no fallback to the other side.
        /// </summary>
        public static Room GetWindowDoorRoomTo(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[1];
                    return e.Document.GetRoomAtPoint(primarySpatialPoint);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the "from" side, index 0, with no fallback.
        /// </summary>
        public static Room GetWindowDoorRoomFrom(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[0];
                    return e.Document.GetRoomAtPoint(primarySpatialPoint);
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the X and Y of the "to" point and replaces its Z with the bounding-box middle's Z,
        /// so the lookup happens at the element's mid-height. For example, (10, 5, 0.1) with a
        /// middle Z of 3.5 becomes (10, 5, 3.5).
        /// </summary>
        public static Room GetWindowDoorRoomToByElevatingSpatialPointToMiddle(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[1];
                    XYZ middle = BoundingBoxUtils.GetBoundingBoxMidPoint(e);
                    primarySpatialPoint = new XYZ(primarySpatialPoint.X, primarySpatialPoint.Y, middle.Z);
                    return e.Document.GetRoomAtPoint(primarySpatialPoint);
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the "to" variant, but starts from the "from" point at index 0.
        /// </summary>
        public static Room GetWindowDoorRoomFromByElevatingSpatialPointToMiddle(this Element e) {
            if (e is FamilyInstance) {
                FamilyInstance instance = e as FamilyInstance;
                if (instance.HasSpatialElementFromToCalculationPoints) {
                    IList<XYZ> points = instance.GetSpatialElementFromToCalculationPoints();
                    XYZ primarySpatialPoint = points[0];
                    XYZ middle = BoundingBoxUtils.GetBoundingBoxMidPoint(e);
                    primarySpatialPoint = new XYZ(primarySpatialPoint.X, primarySpatialPoint.Y, middle.Z);
                    return e.Document.GetRoomAtPoint(primarySpatialPoint);
                }
            }
            return null;
        }
    }
}
