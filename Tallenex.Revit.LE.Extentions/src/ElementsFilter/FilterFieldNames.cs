/*
 * Lists the string keys that name the fields elements can be filtered on: general element data,
 * room data, space and phase, and element id.
 */
namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    public class FilterFieldNames
    {
        public const string Category = "Category";
        public const string Level = "Level";
        public const string Family = "Family";
        public const string Type = "Type";

        public const string RoomName = "RoomName";
        public const string RoomNumber = "RoomNumber";
        public const string Department = "Department";

        public const string SpaceName = "SpaceName";
        public const string Phase = "Phase";

        public const string Id = "Id";
    }
}
