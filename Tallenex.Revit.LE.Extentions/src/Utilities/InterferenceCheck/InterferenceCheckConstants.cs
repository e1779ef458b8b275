/*
 * Holds the fixed names used by the interference check: family parameter names for size, and the
 * names of rule fields such as Guid, RuleName, Shape and Active. They are static fields read at
 * run time from this one shared place.
 */
namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck
{
	public class InterferenceCheckConstants
	{
		/// <summary>
		/// These four name family size parameters; the fields from Guid_FieldName on name rule data
		/// fields.
		/// </summary>
		public static string Width_ParameterName = "Width";
		public static string Height_ParameterName = "Height";
		public static string Radius_ParameterName = "Radius";
		public static string Depth_ParameterName = "Depth";
		public static string Guid_FieldName = "Guid";
		public static string RuleParameterSet_FieldName = "RuleParameterSet";
		public static string RelatedCategory_FieldName = "RelatedCategory";
		public static string RelatedCategory1_FieldName = "RelatedCategory1";
		public static string RuleName_FieldName = "RuleName";
		public static string InsertFamilyType_FieldName = "InsertFamilyType";
		public static string FunctionName_FieldName = "FunctionName";
		public static string Shape_FieldName = "Shape";
		public static string Active_FieldName = "Active";
	}
}
