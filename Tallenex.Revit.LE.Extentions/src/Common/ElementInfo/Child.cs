/*
 * Holds a child element's integer id and its mark, type, family and category text in public
 * fields, with no logic.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Common.ElementInfo
{
    public class Child
    {

        public int ChildID;

        public string ChildMark;
        public string ChildType;
        public string ChildFamily;
        public string ChildCategory;

        public Child()
        {

        }

    }
}
