/*
 * Holds shared string constants for the element filter: a placeholder for empty data, two
 * file-name parts ending in .xml, and labels such as Level, Family, RoomName, Phase or Id. A small
 * companion class pairs one such field name with a caption for grouping chosen categories.
 */
namespace Tallenex.Revit.LorroZo.ElementsFilter
{

    public class GlobalConstants
    {
        public GlobalConstants() { }

        /// <summary>
        /// These are static fields rather than const, so any code can reassign them while the
        /// program runs.
        /// </summary>
        public static string emptyDataString = "<Empty>";
        public static string File_FilterFile = "_elementFilter.xml";
        public static string File_ChosedCats = "_ChoosedCategories.xml";
        public static string Global_AllElements = "All elements";
        public static string Global_Name = "Name";
        public static string Global_Categories = "Categories";

        public static string Global_Document = "Document";
        public static string Global_Functionality = "Functionality";
        public static string Global_HostFamily = "HostFamily";
        public static string Global_HostType = "HostType";

        public static string Global_Category = "Category";
        public static string Global_Level = "Level";
        public static string Global_Family = "Family";
        public static string Global_Type = "Type";
        public static string Global_RoomName = "RoomName";
        public static string Global_RoomNumber = "RoomNumber";
        public static string Global_Department = "Department";
        public static string Global_ZoneName = "ZoneName";
        public static string Global_SpaceName = "SpaceName";
        public static string Global_SpaceNumber = "SpaceNumber";
        public static string Global_Phase = "Phase";
        public static string Global_Id = "Id";
    }

    public class agaChoosedCategoryGroupingField
    {
        public string FieldName;
        public string Caption;

        public agaChoosedCategoryGroupingField() { }

        /// <summary>
        /// With this constructor Caption stays null until it is assigned directly.
        /// </summary>
        public agaChoosedCategoryGroupingField(string FieldName)
        {
            this.FieldName = FieldName;
        }

    }
}
