/*
 * Pairs a name with a list of Revit elements; the parameterless constructor leaves both null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class NameElementList
    {
        public string Name { get; set; }
        public List<Element> Elements { get; set; }

        public NameElementList() { }
        public NameElementList(string name, List<Element> elements)
        {
            Name = name;
            Elements = elements;
        }
    }
}
