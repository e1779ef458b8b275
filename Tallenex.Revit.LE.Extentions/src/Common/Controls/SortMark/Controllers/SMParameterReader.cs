/*
 * Reads one sort or mark value for a Revit element. It first picks the element to read from based
 * on the parameter's source. It then does one of three things: maps a stored integer to a
 * configured mark, reads a built-in or named parameter by its storage type, or computes a
 * predefined value such as a position, level, room, model-line mark or unique id. The public
 * GetParameterValueAsDBValue wraps the private lookup and turns a null result into DBNull. The
 * config supplies the enums, the predefined parameter objects and the sort curves. The
 * constructor's element list is used only when sort curves are picked, and the linked documents
 * only when looking up rooms.
 */
using System;

using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;

using Tallenex.Revit.LE.Extentions.Utilities;


using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    /// <summary>
    /// Reads sort and mark values for elements. Results are int, double, string or null, with
    /// DBNull standing in for null when the value goes into a data table.
    /// </summary>
    public class SMParameterReader
    {
        /// <summary>
        /// Element list given at construction. In this class it is read only when the model-line
        /// sort curves have to be picked.
        /// </summary>
        private List<Element> _elements;

        /// <summary>
        /// Stores the list as given, without copying it, so later changes the caller makes to that
        /// list are seen when sort curves are picked.
        /// </summary>
        public SMParameterReader(List<Element> elements)
        {
            this._elements = elements;
        }

        /// <summary>
        /// Converts a null result to DBNull.Value so it can be stored in a DataRow.
        /// </summary>
        public object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            // The only public way to read a value. Every path through the private lookup returns
            // an int, double, string or null, unless an exception escapes from the non-calculated
            // branches.
            object result = GetParameterValue(element, param, config, linkedDocuments);
            if (result != null)
            {
                return result;
            }
            // A null result has several causes: a missing source element, a missing parameter, an
            // unsupported storage type or display type, or a calculated value that could not be
            // found.
            return DBNull.Value;
        }
        /// <summary>
        /// Return: object(int/double/string)/null
        /// </summary>
        private object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            // Resolves which element the parameter is read from. A missing family, host, type or
            // space leaves this null, and the whole lookup then returns null.
            Element elementToSearchIn = null;
            // The switch has no default, so a source value not listed here leaves the target
            // element null and the lookup returns null.
            switch (param.Source)
            {
                case SMParameter.ParameterSource.Instance:
                    elementToSearchIn = element;
                    break;

                case SMParameter.ParameterSource.Type:
                    // Type source reads from the element's type element rather than from the
                    // instance itself.
                    elementToSearchIn = ElementInfoCS.GetObjectTypeAsElement(element);
                    break;

                case SMParameter.ParameterSource.Family:
                    // Only family instances have a family here. Any other element, or an instance
                    // without a symbol, leaves the target null.
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi.Symbol != null)
                        {
                            elementToSearchIn = fi.Symbol.Family;
                        }
                    }
                    break;

                case SMParameter.ParameterSource.Host:
                    {
                        ElementInfoCS hData = ElementInfoCS.GetHostData(element);
                        // HostElement is read without a null check on the host data, unlike the
                        // next case which checks before getting the type.
                        elementToSearchIn = hData.HostElement;
                    }
                    break;

                case SMParameter.ParameterSource.HostType:
                    {
                        ElementInfoCS hData = ElementInfoCS.GetHostData(element);
                        // The host type is taken only when a host element exists, so unhosted
                        // elements give null for this source.
                        if (hData.HostElement != null)
                        {
                            elementToSearchIn = ElementInfoCS.GetObjectTypeAsElement(hData.HostElement);
                        }
                    }
                    break;

                case SMParameter.ParameterSource.Space:
                    {
                        // The Space source reads from the space that this info object reports for
                        // the element. If it reports none, the result is null.
                        ElementInfoCS info = new ElementInfoCS(element, true);
                        elementToSearchIn = info.Space;
                    }
                    break;
            }
            
            // The check covers calculated parameters too. Their values come from the element
            // itself, but they still return null when the chosen source element is missing.
            if (elementToSearchIn == null)
            {
                return null;
            }


            // For a configurable parameter, the stored integer is used as an index into the enum's
            // mark list, so the result is the mark, not the raw number. Storage types other than
            // Integer give null here.
            if (config.IsConfigurableParameter(param))
            {
                switch (param.Type)
                {
                    // Both parameter kinds share one lookup. They differ only in whether the
                    // parameter is found by built-in id or by name.
                    case SMParameter.ParameterType.BuildInParameter:
                    case SMParameter.ParameterType.Parameter:
                        {
                            Parameter p = null;
                            Autodesk.Revit.DB.BuiltInParameter bip;
                            switch (param.Type)
                            {
                                case SMParameter.ParameterType.BuildInParameter:
                                    // InternalName must be the exact name of a BuiltInParameter
                                    // member, because Enum.Parse throws for any other text.
                                    bip = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                                    // Reads the built-in parameter from the resolved source
                                    // element, not from the original element.
                                    p = elementToSearchIn.get_Parameter(bip);
                                    break;
                                case SMParameter.ParameterType.Parameter:
                                    // Looks the parameter up by its internal name on the resolved
                                    // source element.
                                    p = elementToSearchIn.get_Parameter(param.InternalName);
                                    break;
                            }
                            if (p == null)
                            {
                                return null;
                            }
                            // Starts at 0 but is always overwritten, because every storage type
                            // other than Integer returns before the enum lookup.
                            int result = 0;
                            switch (param.StorageType)
                            {
                                case SMParameter.ParameterStorageType.Integer:
                                    // AsInteger already returns an int, so the conversion leaves
                                    // the value unchanged.
                                    result = Convert.ToInt32(p.AsInteger());
                                    break;
                                default:
                                    return null;
                            }
                            // The enum is found by the parameter's ID. The stored integer then
                            // selects its entry in Marks, so a stored value of 2 returns Marks[2].
                            SMEnum @enum = config.Enums[param.ID()];
                            return @enum.Marks[result];
                        }
                    // A configurable parameter of any other kind, including Calculated, skips both
                    // branches and reaches the final return null.
                    default:
                        break;
                }
            }
            else
            {
                switch (param.Type)
                {
                    // Non-configurable built-in or named parameters return their value in a type
                    // chosen by StorageType.
                    case SMParameter.ParameterType.BuildInParameter:
                    case SMParameter.ParameterType.Parameter:
                        Parameter parameter = null;
                        Autodesk.Revit.DB.BuiltInParameter bip;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.BuildInParameter:
                                // This parse is not inside a try block, so an InternalName that
                                // names no BuiltInParameter throws out of
                                // GetParameterValueAsDBValue.
                                bip = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                                parameter = elementToSearchIn.get_Parameter(bip);
                                break;
                            case SMParameter.ParameterType.Parameter:
                                parameter = elementToSearchIn.get_Parameter(param.InternalName);
                                break;
                        }
                        // A parameter missing on the source element gives null rather than a
                        // default value.
                        if (parameter == null) 
                        {
                            return null; 
                        }

                        switch (param.StorageType)
                        {
                            case SMParameter.ParameterStorageType.Integer:
                                // Integer storage returns the raw stored integer as a boxed int.
                                return Convert.ToInt32(parameter.AsInteger());
                            case SMParameter.ParameterStorageType.Double:
                                {
                                    double d = parameter.AsDouble();
                                    // Converted from internal API units to display units, then
                                    // rounded to 2 decimals so that near-equal values sort and
                                    // group together.
                                    d = MyUnit.CovertFromAPI(parameter.DisplayUnitType, d);
                                    // Math.Round with no mode rounds midpoints to even. For
                                    // example, a converted 12.3456 gives 12.35.
                                    return Math.Round(d, 2);
                                }
                            case SMParameter.ParameterStorageType.String:
                                return parameter.AsString();
                            case SMParameter.ParameterStorageType.ElementId:
                                // For ElementId storage, DisplayType chooses between the raw
                                // integer id and the referenced element's name. A missing element
                                // gives an empty string, and any other display type falls through
                                // to null.
                                switch (param.DisplayType)
                                {
                                    //Element Id - return Integer id
                                    case SMParameter.ParameterStorageType.Integer:
                                        // Returns the id as a plain int. An unset reference gives
                                        // the invalid id's value, which is -1.
                                        return parameter.AsElementId().IntegerValue;
                                    //Category name - return Element name
                                    case SMParameter.ParameterStorageType.String:
                                        // The id is resolved in the original element's document,
                                        // even when the parameter was read from a host, type or
                                        // space.
                                        Element e = ElementInfoCS.GetElement(element.Document, parameter.AsElementId());
                                        if (e != null)
                                        {
                                            return e.Name;
                                        }
                                        return "";
                                }
                                // Other display types leave both switches and end at the final
                                // return null.
                                break;
                        }
                        break;
                    case SMParameter.ParameterType.Calculated:
                        // Calculated values are chosen by comparing the parameter against the
                        // predefined parameter objects held by the config, one branch per group.
                        if (param == config.PredefinedParameters.ParameterPositionMinusZ ||
                            param == config.PredefinedParameters.ParameterPositionX ||
                            param == config.PredefinedParameters.ParameterPositionMinusX ||
                            param == config.PredefinedParameters.ParameterPositionY ||
                            param == config.PredefinedParameters.ParameterPositionMinusY ||
                            param == config.PredefinedParameters.ParameterPositionZ)
                        {
                            // The position is read from the original element, not from the
                            // resolved source element.
                            XYZ p = GetElementLocationPoint(element);
                            if (p == null)
                            {
                                return null;
                            }

                            // Coordinates are in internal API units without conversion and are
                            // rounded to 5 decimals. The negated variants reverse the sort
                            // direction along that axis.
                            if (param == config.PredefinedParameters.ParameterPositionX)
                            {
                                // Example: X = 10.1234567 gives 10.12346, and the matching minus
                                // parameter gives -10.12346.
                                return Math.Round(p.X, 5);
                            }
                            else if (param == config.PredefinedParameters.ParameterPositionMinusX)
                            {
                                return Math.Round(-p.X, 5);
                            }
                            else if (param == config.PredefinedParameters.ParameterPositionY)
                            {
                                return Math.Round(p.Y, 5);
                            }
                            else if (param == config.PredefinedParameters.ParameterPositionMinusY)
                            {
                                return Math.Round(-p.Y, 5);
                            }
                            else if (param == config.PredefinedParameters.ParameterPositionZ)
                            {
                                return Math.Round(p.Z, 5);
                            }
                            else if (param == config.PredefinedParameters.ParameterPositionMinusZ)
                            {
                                return Math.Round(-p.Z, 5);
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterByModelLines)
                        {
                            // The local copy is only tested for null. The mark itself is read back
                            // from the config.
                            System.Collections.Generic.List<Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config.SortCurvesData> sortCurves = config.SortCurves;
                            // Sort curves are picked on first use for the whole element list held
                            // by this reader, then reused for the following elements.
                            if (sortCurves == null)
                            {
                                // This is the only place the constructor's element list is used.
                                // It is passed to the config so the curves can be picked over the
                                // whole set.
                                config.PickSortCurves(_elements);
                            }

                            // Returns whatever mark the config assigns to this element from the
                            // picked curves.
                            return config.GetPickSortCurvesDataMark(element);
                        }

                        //Level Name-level name
                        else if (param == config.PredefinedParameters.ParameterLevelName)
                        {
                            // Any exception while reading the level name is swallowed, and the
                            // method returns null.
                            try
                            {
                                return LevelUtil.GetLevelName(element);
                            }
                            catch (Exception)
                            { }
                        }
                        //Level Number
                        else if (param == config.PredefinedParameters.ParameterLevelNumber)
                        {
                            try
                            {
                                // A null level name skips the digit scan and, like an exception,
                                // ends in null.
                                string levelName = LevelUtil.GetLevelName(element);
                                if (levelName != null)
                                {
                                    string num = "";
                                    bool wasNumber = false;
                                    // Scans from the end and keeps the last run of digits, with any
                                    // '-' characters before them. Example: "Level 03" gives "03", which parses to
                                    // 3. A name with no digits gives an empty string, the parse
                                    // fails and the result is null.
                                    for (int index = levelName.Length - 1; index >= 0; index--)
                                    {
                                        char ch = levelName[index];
                                        // A '-' is kept only after a digit has been taken.
                                        // Example: "B-2" scans '2', then '-', then stops at 'B',
                                        // giving -2.
                                        if (char.IsNumber(ch) || (ch == '-' && wasNumber))
                                        {
                                            // Characters are prepended while scanning backwards,
                                            // so num keeps the original order. Example: "L12"
                                            // builds "2", then "12".
                                            num  = ch + num;
                                            wasNumber = true;
                                        }
                                        else if (wasNumber)
                                        { break; }
                                    }
                                    
                                    Int32 levelNumber = 0;
                                    // Text that the scan keeps but that is not a valid integer
                                    // fails here and gives null. Example: "Level 1-2" keeps "1-2".
                                    if (Int32.TryParse(num, out levelNumber))
                                    {
                                        return levelNumber;
                                    }
                                    else
                                    { return null; }
                                }
                            }
                            catch (Exception)
                            { }
                        }

                        //Unique Id
                        else if (param == config.PredefinedParameters.ParameterElementUniqueId)
                        {
                            try
                            {
                                // The unique id is returned as a string, so elements sort by that
                                // text.
                                return element.UniqueId;
                            }
                            catch (Exception)
                            { }
                        }

                        //Level elevation
                        else if (param == config.PredefinedParameters.ParameterLevelElevation)
                        {
                            try
                            {
                                // An element without a level gives null, just as an exception
                                // does.
                                Level level = ElementInfoCS.GetLevel(element);
                                if (level != null)
                                {
                                    double elevation = level.Elevation;
                                    // Elevation is converted to the document's length display unit
                                    // and rounded to 2 decimals.
                                    elevation = MyUnit.CovertFromAPI(level.Document, UnitType.UT_Length, elevation);
                                    return Math.Round(elevation, 2);
                                }
                            }
                            catch (Exception)
                            { }
                        }

                        //Room name and number
                        else if (param == config.PredefinedParameters.ParameterRoomName || param == config.PredefinedParameters.ParameterRoomNumber)
                        {
                            try
                            {
                                // Holds the space found by any of the three checks below. It is
                                // used only when no room is found directly.
                                Autodesk.Revit.DB.Mechanical.Space spaceDirectLink = null;

                                // Space sources are checked in order: the element itself, the
                                // space of a family instance, then the space at an area's location
                                // point. A later match overwrites an earlier one.
                                if (element is Autodesk.Revit.DB.Mechanical.Space)
                                {
                                    spaceDirectLink = element as Autodesk.Revit.DB.Mechanical.Space;
                                }
                                if (element is FamilyInstance)
                                {
                                    FamilyInstance fi = element as FamilyInstance;
                                    try
                                    {
                                        // Reading the instance's space may throw. The inner catch
                                        // ignores that and keeps any earlier result, so the room
                                        // lookup still runs.
                                        if (fi.Space != null)
                                        {
                                            spaceDirectLink = fi.Space;
                                        }
                                    }
                                    catch (Exception)
                                    { }
                                }
                                // Only areas placed with a location point get a space from the
                                // point lookup.
                                if (element is Autodesk.Revit.DB.Area && element.Location is LocationPoint)
                                {
                                    // The area's phase is used when it has one. Otherwise the
                                    // point lookup is made without a phase.
                                    Phase phase = ElementInfoCS.GetPhase(element);
                                    if (phase != null)
                                    {
                                        spaceDirectLink = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, phase);
                                    }
                                    else
                                    {
                                        spaceDirectLink = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
                                    }
                                }
                                
                                // This is the only use of the linked documents, so rooms can be
                                // found in linked models as well as the host document.
                                Room roomDirectLink = ElementInfoCS.GetRoom(element, linkedDocuments);
                                
                                // A room found directly wins. Otherwise the space's room is used,
                                // and when the space has no room, the space's own number or name
                                // is returned.
                                if (roomDirectLink == null && spaceDirectLink != null)
                                {
                                    // A space bound to a room takes that room's number and name
                                    // instead of its own.
                                    if (spaceDirectLink.Room != null)
                                    { 
                                        roomDirectLink = spaceDirectLink.Room; 
                                    }
                                    else
                                    {
                                        // When the space has no room and its SPACE_NUMBER or
                                        // SPACE_NAME parameter is missing, roomDirectLink stays
                                        // null and the result is null.
                                        if (param == config.PredefinedParameters.ParameterRoomNumber)
                                        {
                                            Parameter p = spaceDirectLink.get_Parameter(BuiltInParameter.SPACE_NUMBER);
                                            if (p != null)
                                            {
                                                return p.AsString();
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterRoomName)
                                        {
                                            Parameter p = spaceDirectLink.get_Parameter(BuiltInParameter.SPACE_NAME);
                                            if (p != null)
                                            {
                                                return p.AsString();
                                            }
                                        }
                                    }
                                }
                                // The room found directly and a space's room are read the same
                                // way, using ROOM_NUMBER or ROOM_NAME.
                                if (roomDirectLink != null)
                                {
                                    if (param == config.PredefinedParameters.ParameterRoomNumber)
                                    {
                                        Parameter p = roomDirectLink.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                        if (p != null)
                                        {
                                            return p.AsString();
                                        }
                                    }
                                    else if (param == config.PredefinedParameters.ParameterRoomName)
                                    {
                                        Parameter p = roomDirectLink.get_Parameter(BuiltInParameter.ROOM_NAME);
                                        if (p != null)
                                        {
                                            return p.AsString();
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            { }
                        }
                        //FromRoom/ToRoom Name and Number 
                        else if (param == config.PredefinedParameters.ParameterToRoomName || param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                param == config.PredefinedParameters.ParameterFromRoomName || param == config.PredefinedParameters.ParameterToRoomNumber)
                        {
                            try
                            {
                                // From/To rooms exist only for family instances and are looked up
                                // in the element's phase. Other elements give null.
                                if (element is FamilyInstance)
                                {
                                    FamilyInstance fi = element as FamilyInstance;
                                    Room room = null;
                                    // Both rooms are looked up in the instance's own phase, so the
                                    // answer depends on which phase the element belongs to.
                                    Phase phase = ElementInfoCS.GetPhase(fi);
                                    if (param == config.PredefinedParameters.ParameterFromRoomNumber || param == config.PredefinedParameters.ParameterFromRoomName)
                                    {
                                        // From and To parameters are checked separately, and each
                                        // one sets room only for its own side.
                                        room = fi.get_FromRoom(phase);
                                    }
                                    if (param == config.PredefinedParameters.ParameterToRoomNumber || param == config.PredefinedParameters.ParameterToRoomName)
                                    {
                                        room = fi.get_ToRoom(phase);
                                    }

                                    if (room != null)
                                    {
                                        // The Number or Name choice is made after the room is
                                        // found, so the From and To variants share the same two
                                        // reads.
                                        if (param == config.PredefinedParameters.ParameterFromRoomNumber || param == config.PredefinedParameters.ParameterToRoomNumber)
                                        {
                                            Parameter p = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                            if (p != null)
                                            {
                                                return p.AsString();
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterFromRoomName || param == config.PredefinedParameters.ParameterToRoomName)
                                        {
                                            Parameter p = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                            if (p != null)
                                            {
                                                return p.AsString();
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            { }
                        }
                        // Calculated parameters that match no branch, or whose branch found
                        // nothing or threw, reach the final null.
                        break;
                }
            }
            // Shared fallback for every path that did not return a value earlier.
            return null;
        }


        /// <summary>
        /// Returns the location point, or the start point of a location curve. Elements with other
        /// location kinds, or none, give null.
        /// </summary>
        private static XYZ GetElementLocationPoint(Element element)
        {
            XYZ point = null;
            // Elements without a location give null, so their position values are null too.
            if (element.Location != null)
            {
                if (element.Location is LocationPoint)
                {
                    LocationPoint lp = (LocationPoint)element.Location;
                    // Point-located elements such as family instances use their insertion point.
                    point = lp.Point;
                }
                else if (element.Location is LocationCurve)
                {
                    LocationCurve locCurve = (LocationCurve)element.Location;
                    Autodesk.Revit.DB.Curve curve = locCurve.Curve;
                    // Index 0 selects the curve's first end, so a curve-based element is placed by
                    // where its curve starts.
                    point = MyGeometry.GetEndPoint(curve, 0);
                }
            }
            // Any other location kind leaves the point null, and the caller then returns null.
            return point;
        }

    }
}
