/*
 * Reads one sort parameter from a Revit element and returns it as an integer, double, string, mark
 * or null. GetParameterValue first picks the element that carries the parameter: the element
 * itself, its type, family, host, host type or space. It then reads the value one of three ways:
 * configurable integer parameters become marks through the config's enums, ordinary parameters are
 * read by storage type, and calculated ones are derived from location, level, rooms or sort
 * curves. The constructor's element list serves only to pick sort curves, which are then kept in
 * the config.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;
using Tallenex.Revit.UnitUtilitiesLD;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Controllers
{
    /// <summary>
    /// A reader is built for one element set and then queried per element; it keeps no state
    /// besides that set.
    /// </summary>
    public class SMParameterReader
    {
        /// <summary>
        /// Element set passed to config.PickSortCurves the first time a model-line sort value is
        /// requested while the config has no sort curves yet.
        /// </summary>
        private List<Element> _elements;

        public SMParameterReader(List<Element> elements)
        {
            _elements = elements;
        }

        /// <summary>
        /// Returns the same value as GetParameterValue, except that null becomes DBNull.Value, the
        /// ADO.NET marker for a missing value.
        /// </summary>
        public object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            object oValue = GetParameterValue(element, param, config, linkedDocuments);
            return oValue == null ? DBNull.Value : oValue;
        }

        /// <summary>
        /// Works in two stages: resolve which element holds the parameter from param.Source, then
        /// read it according to whether the parameter is configurable and what its Type is. Every
        /// failed lookup, unmatched storage type and swallowed exception ends in null.
        /// </summary>
        private object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            Element elemWithParam = null;
            switch (param.Source)
            {
                case SMParameter.ParameterSource.Instance:
                    elemWithParam = element;
                    break;
                case SMParameter.ParameterSource.Type:
                    elemWithParam = ElementInfoCS.GetObjectTypeAsElement(element);
                    break;
                case SMParameter.ParameterSource.Family:
                    // Family values resolve only for family instances that have a symbol; any
                    // other element leaves elemWithParam null.
                    if (element is FamilyInstance)
                    {
                        FamilyInstance inst = element as FamilyInstance;
                        if (inst.Symbol != null)
                            elemWithParam = inst.Symbol.Family;
                    }
                    break;
                // Host takes the host element itself, while HostType below takes the type of that
                // host when a host exists.
                case SMParameter.ParameterSource.Host:
                    ElementInfoCS infoCS = ElementInfoCS.GetHostData(element);
                    elemWithParam = infoCS.HostElement;
                    break;
                case SMParameter.ParameterSource.HostType:
                    ElementInfoCS infoCS2 = ElementInfoCS.GetHostData(element);
                    if (infoCS2.HostElement != null)
                        elemWithParam = ElementInfoCS.GetObjectTypeAsElement(infoCS2.HostElement);
                    break;
                case SMParameter.ParameterSource.Space:
                    // Builds an ElementInfoCS for the element with true as its second argument and
                    // takes its Space, which may be null.
                    ElementInfoCS infoCS3 = new ElementInfoCS(element, true);
                    elemWithParam = infoCS3.Space;
                    break;
            }
            // A Source that found no element, or a Source value not handled above, yields null
            // before any parameter is looked up.
            if (elemWithParam == null)
                return null;

            // Configurable parameters store an integer index that is mapped to a mark: a stored
            // value of 2 returns config.Enums[param.ID()].Marks[2]. Only Integer storage is
            // accepted, and Calculated parameters give null on this path.
            if (config.IsConfigurableParameter(param))
            {
                switch (param.Type)
                {
                    case SMParameter.ParameterType.Instance:
                    case SMParameter.ParameterType.Type:
                        Parameter p = null;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.Instance:
                                p = elemWithParam.get_Parameter(param.InternalName);
                                break;
                            case SMParameter.ParameterType.Type:
                                // For Type parameters, InternalName must be the name of a
                                // BuiltInParameter member, or Enum.Parse throws ArgumentException.
                                // Instance parameters are looked up by the name string instead.
                                BuiltInParameter builtInParam = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                                p = elemWithParam.get_Parameter(builtInParam);
                                break;
                        }
                        // A parameter missing from the chosen element gives null rather than a
                        // default mark.
                        if (p == null)
                            return null;
                        int value = 0;
                        switch (param.StorageType)
                        {
                            case SMParameter.ParameterStorageType.Integer:
                                value = p.AsInteger();
                                break;
                            default:
                                return null;
                        }
                        // config.Enums is keyed by param.ID(), and the mark list is indexed
                        // directly by the stored integer.
                        SMEnum enumUsed = config.Enums[param.ID()];
                        return enumUsed.Marks[Convert.ToInt32(value)];
                    default:
                        return null;
                }
            }

            // Non-configurable path: it repeats the same parameter lookup but returns the raw
            // value according to its storage type.
            switch (param.Type)
            {
                case SMParameter.ParameterType.Instance:
                case SMParameter.ParameterType.Type:
                    Parameter p2 = null;
                    switch (param.Type)
                    {
                        case SMParameter.ParameterType.Instance:
                            p2 = elemWithParam.get_Parameter(param.InternalName);
                            break;
                        case SMParameter.ParameterType.Type:
                            BuiltInParameter builtInParam = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                            p2 = elemWithParam.get_Parameter(builtInParam);
                            break;
                    }
                    if (p2 == null) return null;
                    switch (param.StorageType)
                    {
                        case SMParameter.ParameterStorageType.Integer:
                            return p2.AsInteger();
                        case SMParameter.ParameterStorageType.Double:
                            // Doubles are converted from Revit's internal units to the parameter's
                            // display unit and rounded to 2 decimals using Math.Round's default
                            // round-half-to-even, so 2.125 becomes 2.12.
                            return Math.Round(MyUnit.CovertFromAPI(p2.DisplayUnitType, p2.AsDouble()),2);
                        case SMParameter.ParameterStorageType.String:
                            return p2.AsString();
                        case SMParameter.ParameterStorageType.ElementId:
                            // DisplayType chooses whether an ElementId comes back as the raw
                            // integer id or as the referenced element's name, with an empty string
                            // if the id does not resolve. Any other DisplayType breaks out and
                            // ends in null.
                            switch (param.DisplayType)
                            {
                                case SMParameter.ParameterStorageType.Integer:
                                    return p2.AsElementId().IntegerValue;
                                case SMParameter.ParameterStorageType.String:
                                    Element eltResolved = ElementInfoCS.GetElement(element.Document, p2.AsElementId());
                                    if (eltResolved != null)
                                        return eltResolved.Name;
                                    else
                                        return "";
                            }
                            break;
                    }
                    break;
                // Calculated parameters are recognised by comparing param with each predefined
                // parameter in turn. A branch that returns nothing, or whose exception is
                // swallowed, falls through the remaining checks and ends in null.
                case SMParameter.ParameterType.Calculated:
                    if (param == config.PredefinedParameters.ParameterPositionMinusZ ||
                        param == config.PredefinedParameters.ParameterPositionX ||
                        param == config.PredefinedParameters.ParameterPositionMinusX ||
                        param == config.PredefinedParameters.ParameterPositionY ||
                        param == config.PredefinedParameters.ParameterPositionMinusY ||
                        param == config.PredefinedParameters.ParameterPositionZ)
                    {
                        // Coordinates come from the location point or the start of the location
                        // curve in Revit's internal units, with no unit conversion, rounded to 5
                        // decimals. The Minus variants negate the value, so ascending order on
                        // them is descending order on the coordinate.
                        XYZ point = GetElementLocationPoint(element);
                        if (point == null)
                            return null;
                        if (param == config.PredefinedParameters.ParameterPositionX)
                            return Math.Round(point.X,5);
                        else if (param == config.PredefinedParameters.ParameterPositionMinusX)
                            return Math.Round(-1.0 * point.X,5);
                        else if (param == config.PredefinedParameters.ParameterPositionY)
                            return Math.Round(point.Y,5);
                        else if (param == config.PredefinedParameters.ParameterPositionMinusY)
                            return Math.Round(-1.0 * point.Y,5);
                        else if (param == config.PredefinedParameters.ParameterPositionZ)
                            return Math.Round(point.Z,5);
                        else if (param == config.PredefinedParameters.ParameterPositionMinusZ)
                            return Math.Round(-1.0 * point.Z,5);
                    }
                    // Sort curves are picked once from _elements and stored in the shared config,
                    // so later calls reuse them while config.SortCurves stays set.
                    if (param == config.PredefinedParameters.ParameterByModelLines)
                    {
                        if (config.SortCurves == null)
                            config.PickSortCurves(_elements);
                        return config.GetPickSortCurvesDataMark(element);
                    }
                    // An exception while reading the level name is swallowed, so a failure ends in
                    // null.
                    if (param == config.PredefinedParameters.ParameterLevelName)
                    {
                        try
                        {
                            string levelname = LevelUtil.GetLevelName(element);
                            return levelname;
                        }
                        catch (Exception e) { ; }
                    }
                    // The level number is the last run of digits and '-' in the level name, read
                    // right to left. For "L-01 North" the scan skips "North" and the space,
                    // collects "-01", stops at 'L' and returns -1. A name with no digits, or a run
                    // such as "1-2", does not parse and gives null.
                    if (param == config.PredefinedParameters.ParameterLevelNumber)
                    {
                        try
                        {
                            string levelname = LevelUtil.GetLevelName(element);
                            if (levelname != null)
                            {
                                string levelNumber = "";
                                bool continious = false;
                                for (int i = levelname.Length - 1; i >= 0; i--)
                                {
                                    char cAt = levelname[i];
                                    if (char.IsNumber(cAt) || cAt == '-')
                                    {
                                        levelNumber = cAt + levelNumber;
                                        continious = true;
                                    }
                                    else if (continious)
                                        break;
                                }
                                int val = 0;
                                if (int.TryParse(levelNumber, out val))
                                    return val;
                                else
                                    return null;
                            }
                        }
                        catch (Exception e)
                        { ; }
                    }
                    // UniqueId is the element's string identifier, as opposed to its integer
                    // ElementId.
                    if (param == config.PredefinedParameters.ParameterElementUniqueId)
                    {
                        try
                        {
                            return element.UniqueId;
                        }
                        catch (Exception e)
                        { ; }
                    }
                    // The elevation is converted to display length units using the level's
                    // document and rounded to 2 decimals; an element without a level falls through
                    // to null.
                    if (param == config.PredefinedParameters.ParameterLevelElevation)
                    {
                        try
                        {
                            Level level = ElementInfoCS.GetLevel(element);
                            if (level != null)
                                return Math.Round(MyUnit.CovertFromAPI(level.Document,UnitType.UT_Length,level.Elevation),2);
                        }
                        catch (Exception e)
                        { ; }
                    }
                    // A space is looked for on the element itself, on a family instance's Space
                    // property (whose failure is swallowed separately so the Area check still
                    // runs), or, for a point-located Area, at that point in the element's creation
                    // phase when it has one. A room from ElementInfoCS.GetRoom, which is given the
                    // linked documents, takes precedence. Failing that, the space's room is used,
                    // and failing that, the space's associated room number or name parameter.
                    if (param == config.PredefinedParameters.ParameterRoomName ||
                        param == config.PredefinedParameters.ParameterRoomNumber)
                    {
                        try
                        {
                            Autodesk.Revit.DB.Mechanical.Space spance = null;
                            if (element is Autodesk.Revit.DB.Mechanical.Space)
                                spance = element as Autodesk.Revit.DB.Mechanical.Space;
                            if (element is FamilyInstance)
                            {
                                FamilyInstance famInst = element as FamilyInstance;
                                try
                                {
                                    if (famInst.Space != null) 
                                        spance = famInst.Space;
                                }
                                catch (Exception e) { ;}
                            }

                            if (element is Area && element.Location is LocationPoint)
                            {
                                if (element.PhaseCreated != null)
                                    spance = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                                else
                                    spance = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
                            }

                            Autodesk.Revit.DB.Architecture.Room room = ElementInfoCS.GetRoom(element, linkedDocuments); 
                            if (room == null && spance != null)
                            {
                                if (spance.Room != null)
                                    room = spance.Room;
                                else 
                                {
                                    if (param == config.PredefinedParameters.ParameterRoomNumber)
                                    {
                                        Parameter s = spance.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
                                        if (s != null)
                                            return s.AsString();
                                    }
                                    if (param == config.PredefinedParameters.ParameterRoomName)
                                    {
                                        Parameter s = spance.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
                                        if (s != null) return s.AsString();
                                    }
                                }
                            }

                            if (room != null)
                            {
                                if (param == config.PredefinedParameters.ParameterRoomNumber)
                                {
                                    Parameter s = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                    if (s != null)
                                        return s.AsString();
                                }
                                if (param == config.PredefinedParameters.ParameterRoomName)
                                {
                                    Parameter s = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                    if (s != null)
                                        return s.AsString();
                                }
                            }
                        }
                        catch (Exception e)
                        { ;}
                    }
                    // From/To room values exist only for family instances. A number parameter
                    // reads ROOM_NUMBER and a name parameter reads ROOM_NAME from the instance's
                    // from-room or to-room.
                    if (param == config.PredefinedParameters.ParameterToRoomName ||
                        param == config.PredefinedParameters.ParameterFromRoomNumber ||
                        param == config.PredefinedParameters.ParameterFromRoomName  ||
                        param == config.PredefinedParameters.ParameterToRoomNumber )
                    {
                        try
                        {
                            if (element is FamilyInstance)
                            {
                                FamilyInstance famInst = element as FamilyInstance;
                                Autodesk.Revit.DB.Architecture.Room room = null;
                                // Rooms are taken in the instance's creation phase, so they are
                                // the rooms as they exist in that phase.
                                Phase phase = famInst.PhaseCreated;
                                if ( param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                     param == config.PredefinedParameters.ParameterFromRoomName)
                                    room = famInst.get_FromRoom(phase);
                                if (param == config.PredefinedParameters.ParameterToRoomNumber ||
                                    param == config.PredefinedParameters.ParameterToRoomName)
                                    room = famInst.get_ToRoom(phase);
                                if (room != null)
                                {
                                    if (param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                        param == config.PredefinedParameters.ParameterToRoomNumber)
                                    {
                                        Parameter s = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                        if (s != null)
                                            return s.AsString();
                                    }
                                    if (param == config.PredefinedParameters.ParameterFromRoomName ||
                                        param == config.PredefinedParameters.ParameterToRoomName)
                                    {
                                        Parameter s = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                        if (s != null)
                                            return s.AsString();
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {; }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns the point of a point-located element or the start (index 0) of a curve-located
        /// element's curve; any other location, or none, gives null.
        /// </summary>
        private static XYZ GetElementLocationPoint(Element element)
        {
            XYZ point = null;
            if (element.Location != null)
            {
                if (element.Location is LocationPoint)
                {
                    LocationPoint loc = (LocationPoint)element.Location;
                    point = loc.Point;
                }
                else if (element.Location is LocationCurve)
                {
                    LocationCurve loc = (LocationCurve)element.Location;
                    Curve c = loc.Curve;
                    point = MyGeometry.GetEndPoint(c, 0);
                }
            }
            return point;
        }

    }
}
