/*
 * Plain data holders that pair a model curve with a list of elements, each stored alongside two
 * string fields.
 */
using System.Collections.Generic;
using System.Web;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    public class SortCurvesData
    {
        public ModelCurve Curve;
        public List<ElementData> Elements;
    }

    public class ElementData
    {
        public Element Element;
        public string SMmark;
        public string ElementUID;
    }
}
