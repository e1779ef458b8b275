/*
 * Static string names for the columns of a shared-parameter table. Some values carry a
 * globalCaption prefix, while the guid, path, definition and BuiltIn columns use plain names. The
 * fields are public static and not readonly, so any code can reassign them, and every user sees
 * the change. The empty constructor adds nothing.
 */
namespace Tallenex.Revit.SmartBrowser.SharedParameterCreationManager
{
	public class SharedCreationManagerConstants
	{
		public static string column_GUID = "guid";
		public static string column_FilePath = "FilePath";
		public static string column_ParameterDefinition = "ParameterDefinition";
		public static string column_Selected = "globalCaptionSelected";
		public static string column_IsInstance = "globalCaptionIsInstance";
		public static string column_ParameterUnits = "globalCaptionParameterUnits";
		public static string column_ParameterGroup = "globalCaptionParameterGroup";
		public static string column_ParameterType = "globalCaptionParameterType";
		public static string column_ParameterName = "globalCaptionParameterName";
		public static string column_Group = "globalCaptionGroup";
		public static string column_FileName = "globalCaptionFileName";
		public static string column_ParameterValue = "globalCaptionParameterValue";
		public static string column_BuiltInType = "BuiltInType";
		public static string column_BuiltInUnits = "BuiltInUnits";
		public static string column_BuiltInStorageType = "BuiltInStorageType";
		

		public SharedCreationManagerConstants()
		{
		}
	}
}
