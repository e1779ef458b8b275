/*
 * Names a list of elements, and can reduce a list of such entries to one entry per distinct name.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class NameElementList
    {
        public string Name
        {
            get;
            set;
        }

        public List<Element> Elements
        {
            get; set;
        }

        public NameElementList()
        { }

        public NameElementList(string name, List<Element> elements)
        {
            this.Name = name;
            this.Elements = elements;
        }

        /// <summary>
        /// Keeps the first entry for each Name in input order and skips null entries, so names A,
        /// B, A give the first A and B. A null input list ends in the catch and gives an empty
        /// list.
        /// </summary>
        public static List<NameElementList> GetUniqueNames(List<NameElementList> forAssembly)
        {
            var lResult = new List<NameElementList>();

            try
            {
                foreach (var name in forAssembly)
                {
                    if (name != null && !lResult.Any(x => x.Name == name.Name))
                    {
                        lResult.Add(name);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return lResult;
        }
    }
}
