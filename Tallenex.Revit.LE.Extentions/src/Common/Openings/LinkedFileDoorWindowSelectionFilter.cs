/*
 * Selection filter for interactive picking that admits Revit link instances, doors and windows,
 * and rejects everything else, including elements without a category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class LinkedFileDoorWindowSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem != null)
            {
                if (elem.Category != null)
                {
                    // Categories are compared by the integer value of the category id against the
                    // BuiltInCategory enum.
                    if(elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RvtLinks)
                    {
                        return true;
                    }
                    
                    if(elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    {
                        return true;
                    }
                    if(elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Always returns false, so picking by reference with this filter admits nothing.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            //only used by Reference Element selection-->skip it

            return false;
        }

        public int BuiltinCategory { get; set; }
    }
}
