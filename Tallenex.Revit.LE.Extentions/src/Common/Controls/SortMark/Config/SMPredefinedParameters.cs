/*
 * Builds the fixed set of SMParameter descriptors offered as sort-mark options. There are three
 * kinds. Calculated entries use a BID_ internal name and a display name from
 * Localization.GetString, which falls back to the English text given. One placeholder entry stands
 * for the result parameter. Built-in entries carry a Revit BuiltInParameter name and a null
 * display name. Every descriptor is a public mutable field, and CollectParameters reads several of
 * them through config.PredefinedParameters and sets their Exists flags in place. Those flag
 * changes therefore stay on this object across calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
  /// <summary>
  /// Contains types of standart
  /// predefined parameters.
  /// </summary>
  public class SMPredefinedParameters
  {
    /// <summary>
    /// Sort Mark Number parameter.
    /// </summary>
    public SMParameter ParameterSortMarkNumber;

    /// <summary>
    /// Sort Mark SubNumber parameter.
    /// </summary>
    public SMParameter ParameterSortMarkSubNumber;

    /// <summary>
    /// Sort Mark parameter.
    /// </summary>
    public SMParameter ParameterSortMark;

    /// <summary>
    /// Calculated X position parameter.
    /// </summary>
    public SMParameter ParameterPositionX;

    /// <summary>
    /// Calculated -X position parameter.
    /// </summary>
    public SMParameter ParameterPositionMinusX;

    /// <summary>
    /// Calculated Y position parameter.
    /// </summary>
    public SMParameter ParameterPositionY;

    /// <summary>
    /// Calculated -Y position parameter.
    /// </summary>
    public SMParameter ParameterPositionMinusY;

    /// <summary>
    /// Calculated Z position parameter.
    /// </summary>
    public SMParameter ParameterPositionZ;

    /// <summary>
    /// Calculated -Z position parameter.
    /// </summary>
    public SMParameter ParameterPositionMinusZ;

    /// <summary>
    /// Calculated by Model Lines position parameter.
    /// </summary>
    public SMParameter ParameterByModelLines;

    /// <summary>
    /// Level Name parameter.
    /// </summary>
    public SMParameter ParameterLevelName;

    /// <summary>
    /// Level Number parameter.
    /// </summary>
    public SMParameter ParameterLevelNumber;

    /// <summary>
    /// Level Elevation parameter.
    /// </summary>
    public SMParameter ParameterLevelElevation;

    /// <summary>
    /// From Room Number parameter.
    /// </summary>
    public SMParameter ParameterFromRoomNumber;

    /// <summary>
    /// From Room Name parameter.
    /// </summary>
    public SMParameter ParameterFromRoomName;

    /// <summary>
    /// To Room Number parameter.
    /// </summary>
    public SMParameter ParameterToRoomNumber;

    /// <summary>
    /// To Room Name parameter.
    /// </summary>
    public SMParameter ParameterToRoomName;

    /// <summary>
    /// Current element Room Number parameter.
    /// </summary>
    public SMParameter ParameterRoomNumber;

    /// <summary>
    /// Current element Room Name parameter.
    /// </summary>
    public SMParameter ParameterRoomName;

    /// <summary>
    /// Structural Material Type parameter.
    /// </summary>
    public SMParameter ParameterStructuralMaterialType;

    /// <summary>
    /// Structural Usage parameter.
    /// </summary>
    public SMParameter ParameterStructuralUsage;

    /// <summary>
    /// Family Name parameter.
    /// </summary>
    public SMParameter ParameterFamilyName;

    /// <summary>
    /// Type Name parameter.
    /// </summary>
    public SMParameter ParameterTypeName;

    /// <summary>
    /// Element Id parameter.
    /// </summary>
    public SMParameter ParameterElementId;

    /// <summary>
    /// Element Unique Id parameter.
    /// </summary>
    public SMParameter ParameterElementUniqueId;

    /// <summary>
    /// Host Family Name parameter.
    /// </summary>
    public SMParameter ParameterHostFamilyName;

    /// <summary>
    /// Host Type Name parameter.
    /// </summary>
    public SMParameter ParameterHostTypeName;

    /// <summary>
    /// Host Mark parameter.
    /// </summary>
    public SMParameter ParameterHostMark;

    /// <summary>
    /// Host Element Id parameter.
    /// </summary>
    public SMParameter ParameterHostElementId;

    /// <summary>
    /// Space Name parameter.
    /// </summary>
    public SMParameter ParameterSpaceName;

    /// <summary>
    /// Space Number parameter.
    /// </summary>
    public SMParameter ParameterSpaceNumber;

    /// <summary>
    /// Space Zone Name parameter.
    /// </summary>
    public SMParameter ParameterSpaceZoneName;

    /// <summary>
    /// Constructor.
    /// </summary>
    public SMPredefinedParameters()
    {
      // Sort-mark number and sub-number are Integer calculated entries. The final constructor flag
      // is true for these two entries, the result entry and the seven position entries, and false
      // for every level, room, unique-id and built-in entry below.
      this.ParameterSortMarkNumber = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Integer,
        SMParameter.ParameterStorageType.Integer, "BID_SortMarkNumber",
        Localization.GetString("SortMark_Parameter_SortMarkNumber",
        "Calculated: Sort Mark Number"), true);
      // Paired with the number entry above and built the same way, with only the internal name and
      // localization key different.
      this.ParameterSortMarkSubNumber = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Integer,
        SMParameter.ParameterStorageType.Integer, "BID_SortMarkSubNumber",
        Localization.GetString("SortMark_Parameter_SortMarkSubNumber",
        "Calculated: Sort Mark SubNumber"), true);

      // This is the only entry here with ParameterType.Parameter, and its display text is a
      // literal rather than a localized string. CollectParameters checks it with get_Parameter by
      // InternalName. It is therefore marked as existing only when an element has a parameter
      // whose name equals InternalName at that moment.
      this.ParameterSortMark = new SMParameter(SMParameter.ParameterType.Parameter,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "(Result parameter name)",
        "Instance: (Result parameter name)", true);

      // The position entries are six separate Double calculated entries, one per signed axis: X,
      // -X, Y, -Y, Z and -Z. Each one can be chosen as its own sort key rather than as an axis
      // plus a direction flag.
      this.ParameterPositionX = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionX",
        Localization.GetString("SortMark_Parameter_PositionX",
        "Instance: Element position X"), true);
      this.ParameterPositionMinusX = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionMinusX",
        Localization.GetString("SortMark_Parameter_PositionMinusX",
        "Instance: Element position -X"), true);
      // Y uses the same Double pairing as X; only the internal name and localization key change.
      this.ParameterPositionY = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionY",
        Localization.GetString("SortMark_Parameter_PositionY",
        "Instance: Element position Y"), true);
      this.ParameterPositionMinusY = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionMinusY",
        Localization.GetString("SortMark_Parameter_PositionMinusY",
        "Instance: Element position -Y"), true);
      // Z entries end the axis group; the localization fallback text is passed on the same line.
      this.ParameterPositionZ = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionZ",
        Localization.GetString("SortMark_Parameter_PositionZ", "Instance: Element position Z"), true);
      this.ParameterPositionMinusZ = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_PositionMinusZ",
        Localization.GetString("SortMark_Parameter_PositionMinusZ", "Instance: Element position -Z"), true);
      // Position by model lines is stored and shown as String, unlike the Double axis entries
      // above it.
      this.ParameterByModelLines = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_ByModelLines",
        Localization.GetString("SortMark_Parameter_ByModelLines",
        "Instance: Element position by model lines"), true);
      // The three level entries use "BID_Level:" plus a field name. Their storage types differ:
      // Name is String, Number is Integer and Elevation is Double.
      this.ParameterLevelName = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_Level:Name",
        Localization.GetString("SortMark_Parameter_LevelName",
        "Instance: Level - Name"), false);
      // Stored as Integer although the fallback text says the number comes from the level name.
      this.ParameterLevelNumber = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Integer,
        SMParameter.ParameterStorageType.Integer, "BID_Level:Number",
        Localization.GetString("SortMark_Parameter_LevelNumber",
        "Instance: Level - Number (from Name)"), false);
      // Elevation is the only Double entry in the level group.
      this.ParameterLevelElevation = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Double,
        SMParameter.ParameterStorageType.Double, "BID_Level:Elevation",
        Localization.GetString("SortMark_Parameter_LevelElevation",
        "Instance: Level - Elevation"), false);
      // The four From/To room entries are added to the candidate list by CollectParameters only
      // when the element is a FamilyInstance. All four are String, including the room numbers.
      this.ParameterFromRoomNumber = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_FromRoom:Number",
        Localization.GetString("SortMark_Parameter_FromRoomNumber",
        "Instance: From Room - Number"), false);
      this.ParameterFromRoomName = new SMParameter(
        SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_FromRoom:Name",
        Localization.GetString("SortMark_Parameter_FromRoomName",
        "Instance: From Room - Name"), false);
      // To-room entries mirror the from-room entries, with "BID_ToRoom:" internal names.
      this.ParameterToRoomNumber = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_ToRoom:Number",
        Localization.GetString("SortMark_Parameter_ToRoomNumber",
        "Instance: To Room - Number"), false);
      this.ParameterToRoomName = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_ToRoom:Name",
        Localization.GetString("SortMark_Parameter_ToRoomName",
        "Instance: To Room - Name"), false);
      // Unlike From/To room, CollectParameters adds the plain room number and name for every
      // representative element, whatever its class.
      this.ParameterRoomNumber = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_Room:Number",
        Localization.GetString("SortMark_Parameter_RoomNumber",
        "Instance: Room - Number"), false);
      this.ParameterRoomName = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, "BID_Room:Name",
        Localization.GetString("SortMark_Parameter_RoomName",
        "Instance: Room - Name"), false);
      //Structural properties
      this.ParameterStructuralMaterialType = new SMParameter(
        SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Family,
        SMParameter.ParameterStorageType.Integer,
        SMParameter.ParameterStorageType.String,
        ((BuiltInParameter)(-1001550)).ToString(), null, false);
      // Built-in entries cast an integer to BuiltInParameter and store its ToString result, which
      // is the member name when defined and the digits otherwise. CollectCheckPredefinedParams
      // turns this string back with Enum.Parse, which accepts either form. The display name is
      // null here; it is filled from the Revit parameter's definition name when that check finds
      // the parameter.
      this.ParameterStructuralUsage = new SMParameter(
        SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.Integer,
        SMParameter.ParameterStorageType.String,
        ((BuiltInParameter)(-1001381)).ToString(), null, false);

      // Family and type name are read from the element's type object, since the source is Type.
      // The internal name is the BuiltInParameter member name text.
      this.ParameterFamilyName = new SMParameter(
        SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Type,
        SMParameter.ParameterStorageType.String, SMParameter.ParameterStorageType.String,
        BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM.ToString(), null, false);
      this.ParameterTypeName = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Type,
        SMParameter.ParameterStorageType.String, SMParameter.ParameterStorageType.String,
        BuiltInParameter.SYMBOL_NAME_PARAM.ToString(), null, false);
      // Element id pairs ElementId with Integer, so the two storage values differ.
      this.ParameterElementId = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.ElementId,
        SMParameter.ParameterStorageType.Integer, BuiltInParameter.ID_PARAM.ToString(), null, false);
      // Unique id is calculated and localized, not read from a built-in parameter, although it
      // sits among the built-in entries.
      this.ParameterElementUniqueId = new SMParameter(SMParameter.ParameterType.Calculated,
        SMParameter.ParameterSource.Instance,
        SMParameter.ParameterStorageType.String, SMParameter.ParameterStorageType.String,
        "BID_UniqueId", Localization.GetString("SortMark_Parameter_UniqueId", "Instance: Unique Id"), false);
      // Uses the same built-in names as the family and type name entries, but the HostType source
      // makes the lookup run on the type of the host element.
      this.ParameterHostFamilyName = new SMParameter(
        SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.HostType, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM.ToString(),
        null, false);
      this.ParameterHostTypeName = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.HostType, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, BuiltInParameter.SYMBOL_NAME_PARAM.ToString(),
        null, false);
      // Host mark and host element id are read from the host element itself (Host source), not
      // from its type.
      this.ParameterHostMark = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Host, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, BuiltInParameter.ALL_MODEL_MARK.ToString(),
        null, false);
      this.ParameterHostElementId = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Host, SMParameter.ParameterStorageType.ElementId,
        SMParameter.ParameterStorageType.Integer, BuiltInParameter.ID_PARAM.ToString(),
        null, false);

      // Space entries are resolved through the element's related space and use the ROOM_NAME and
      // ROOM_NUMBER built-ins on that space.
      this.ParameterSpaceName = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Space, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, BuiltInParameter.ROOM_NAME.ToString(),
        null, false);
      this.ParameterSpaceNumber = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Space, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, BuiltInParameter.ROOM_NUMBER.ToString(),
        null, false);
      // Space zone name uses the same integer-to-BuiltInParameter cast as the structural entries.
      this.ParameterSpaceZoneName = new SMParameter(SMParameter.ParameterType.BuildInParameter,
        SMParameter.ParameterSource.Space, SMParameter.ParameterStorageType.String,
        SMParameter.ParameterStorageType.String, ((BuiltInParameter)(-1114384)).ToString(),
        null, false);
    }
  }
}
