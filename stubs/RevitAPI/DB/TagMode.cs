// Stand-in for the CAD host's API type TagMode.
namespace Autodesk.Revit.DB
{
    public enum TagMode { TM_ADDBY_CATEGORY = 0, TM_ADDBY_MULTICATEGORY = 1, TM_ADDBY_MATERIAL = 2 }
}
