/*
 * Finds family types whose parameter names or values contain a search text, using family data read
 * from FamilyParameters.xml. The constructor loads that data once. SearchForFamily then fills
 * Found with one result per distinct type name, each holding the type name and its family's path.
 * If the XML could not be read, XMLExist is false and every search returns an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using LoadFamily;

namespace LoadFamily
{
    public class Search
    {
        /// <summary>
        /// Results of the last search; Found returns null until SearchForFamily has run once.
        /// </summary>
        private HashSet<LoadFamily.SearchRezultObject.RezultObject> _found;
        /// <summary>
        /// Type names already matched, so a type name that appears in several families yields only
        /// the first family's path.
        /// </summary>
        private HashSet<string> _foundTypes;

        public bool XMLExist
        {
            get
            {
                if (_families != null)
                    return true;
                else return false;
            }
        }

        private XMLDataClases.Families _families;

        public HashSet<LoadFamily.SearchRezultObject.RezultObject> Found              {
            get { return _found; }
        }

        private string _searchValue = string.Empty;
        /// <summary>
        /// Any exception while deserializing leaves _families null instead of propagating, which
        /// turns later searches into no-ops.
        /// </summary>
        public Search()
        {
             _families = new XMLDataClases.Families();

                try
                {
                    _families = (XMLDataClases.Families)LoadFamily.XMLUtils.ApplicationData.DeserializeXml(_families.GetType(), "FamilyParameters.xml");
                }
                catch (Exception)
                {
                    _families = null;
                } 
         }

        public void SearchForFamily(string searchValue)
        {
            _found = new HashSet<SearchRezultObject.RezultObject>();
            // Lowercased once so the parameter comparison is case-insensitive; a null search value
            // throws here, and an empty one matches every type that has at least one parameter.
            _searchValue = searchValue.ToLower();
             _foundTypes = new HashSet<string>();

             
            if (_families != null)
            {
                for (int a = 0; a < _families.OFamily.Count; a++)
                    for (int b = 0; b < _families.OFamily[a].Types.Count; b++)
                    {
                        if (!_foundTypes.Contains(_families.OFamily[a].Types[b].TypeName))
                            for (int i = 0; i < _families.OFamily[a].Types[b].Parameters.Count; i++)
                            {
                                string parName = _families.OFamily[a].Types[b].Parameters[i].ParameterName.ToLower();
                                string parValue = _families.OFamily[a].Types[b].Parameters[i].ParameterValue.ToLower();

                                // Substring test on both name and value, e.g. "steel" matches the
                                // value "Structural Steel"; the first matching parameter records
                                // the type and the break skips its remaining parameters.
                                if (parName.Contains(_searchValue) || parValue.Contains(_searchValue))
                                    if (!_foundTypes.Contains(_families.OFamily[a].Types[b].TypeName))
                                    {
                                        _foundTypes.Add(_families.OFamily[a].Types[b].TypeName);
                                        _found.Add(new SearchRezultObject.RezultObject(_families.OFamily[a].Types[b].TypeName,_families.OFamily[a].oPath));
                                        break;
                                    }
                            }
                    }
            }
        }

    }
}
