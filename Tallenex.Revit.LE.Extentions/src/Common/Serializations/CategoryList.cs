/*
 * Holds a list of Revit built-in categories in a public field.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;


namespace Tallenex.Revit.LE.Extentions.Common.Serializations
{
    public class CategoryList
    {

        public List<BuiltInCategory> Categories;
    }

     
}
