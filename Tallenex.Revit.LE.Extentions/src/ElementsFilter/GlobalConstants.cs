/*
 * Holds the shared string values used by the element filter: the "<Empty>" placeholder, two XML
 * file names, and the labels and keys for element properties such as category, level, family,
 * room, space, phase and id. Every member is a public static field, so code reads the values
 * straight from the class and never needs an instance.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    public class GlobalConstants
    {
        /// <summary>
        /// The constructor sets nothing, because the class has no instance state; creating an
        /// object gives no access to anything the static fields do not already give.
        /// </summary>
        public GlobalConstants()
        { 
        }

        // File paths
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
}
