/*
 * Filters a list of families by the request held in SearchRequestManager: by family name, by type
 * name, or by a parameter name that can be paired with a parameter value. Search walks each family
 * once and picks a branch from SearchType. Each branch asks CompareType whether a stored text
 * matches the user's text under a named condition such as equals, contains or is greater than. A
 * family-name match adds the family itself, while type and parameter matches add a copy that keeps
 * only the matching types. Matches collect in FoundFamilies, and Search returns that list, or null
 * when nothing matched.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LoadFamily.XMLDataClases;

#endregion

namespace LoadFamily
{
    public class SearchManager
    {
        #region Properties

        /// <summary>
        /// Input list from the constructor; Search reads it by index and adds or removes no
        /// entries.
        /// </summary>
        private List<oFamily> Families { get; set; }

        /// <summary>
        /// Supplies SearchType, SearchText and SearchCondition, plus the SearchTextAnd and
        /// SearchConditionAnd pair that is used only for parameter values.
        /// </summary>
        private SearchRequestManager SearchSettings { get; set; }

        /// <summary>
        /// Created once by the constructor; Search appends to it and returns this same list
        /// instance when it is not empty.
        /// </summary>
        private List<oFamily> FoundFamilies { get; set; }

        #endregion

        public SearchManager(List<oFamily> families, SearchRequestManager searchSettings)
        {
            FoundFamilies = new List<oFamily>();
            Families = families;
            SearchSettings = searchSettings;
        }

        #region Methods

        /// <summary>
        /// Returns null rather than an empty list when no family matched, so callers must test for
        /// null. A SearchType that none of the cases names matches nothing.
        /// </summary>
        public List<oFamily> Search()
        {
            int familyCnt = Families.Count;

// ReSharper disable once ForCanBeConvertedToForeach
            for (int n = 0; n < familyCnt; n++)
            {
                switch (SearchSettings.SearchType)
                {
                    // Name search passes isDouble false, so only text conditions and equals or
                    // does not equal can match here; a matching family is added with all of its
                    // types.
                    case "Family Name":
                        if (CompareType(SearchSettings.SearchText, Families[n].oFamilyName, false, SearchSettings.SearchCondition))
                        {
                            FoundFamilies.Add(Families[n]);
                        }
                        break;

                    // A type is kept when its TypeName passes the condition; for example, contains
                    // with "wall" keeps "Wall 200" and "Curtain wall" and drops "Door".
                    case "Family Type":
                        {
                            List<oType> foundTypes = new List<oType>();

// ReSharper disable once ForCanBeConvertedToForeach
                            for (int j = 0; j < Families[n].Types.Count; j++)
                            {
                                if (CompareType(SearchSettings.SearchText, Families[n].Types[j].TypeName, 
                                    false, SearchSettings.SearchCondition))
                                {
                                    foundTypes.Add(Families[n].Types[j]);
                                }
                            }

                            if (foundTypes.Count > 0)
                            {
                                // A copy keeps only the matching types; the input's family keeps
                                // all of them.
                                oFamily foundFamily = Families[n].Copy();
                                foundFamily.Types = foundTypes;

                                FoundFamilies.Add(foundFamily);
                            }
                        }
                        break;
                    // Each type is tested parameter by parameter; the first parameter that matches
                    // adds the type, and the break ends that type's loop, so a type is added at
                    // most once.
                    case "Parameter Name":
                        {
                            List<oType> foundTypes = new List<oType>();

// ReSharper disable once ForCanBeConvertedToForeach
                            for (int type = 0; type < Families[n].Types.Count; type++)
                            {
                                for (int param = 0; param < Families[n].Types[type].Parameters.Count; param++)
                                {
// ReSharper disable once CommentTypo
                                    //no "parameter value" text in text field
                                    if (String.IsNullOrEmpty(SearchSettings.SearchTextAnd))
                                    {
                                        // With no value text, only the parameter name is compared,
                                        // as text.
                                        if (CompareType(SearchSettings.SearchText, Families[n].Types[type].Parameters[param].ParameterName, false, SearchSettings.SearchCondition))
                                        {
                                            foundTypes.Add(Families[n].Types[type]);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // With value text, the name and the value must both match
                                        // on the same parameter. The value uses the second
                                        // condition and is compared as a number when the parameter
                                        // is flagged as a double.
                                        bool isDouble = Families[n].Types[type].Parameters[param].ParameterIsDouble;
                                        bool parameterName = CompareType(SearchSettings.SearchText, Families[n].Types[type].Parameters[param].ParameterName, false, SearchSettings.SearchCondition);
                                        bool parameterValue = CompareType(SearchSettings.SearchTextAnd, Families[n].Types[type].Parameters[param].ParameterValue, isDouble, SearchSettings.SearchConditionAnd);

                                        if (parameterName && parameterValue)
                                        {
                                            foundTypes.Add(Families[n].Types[type]);
                                            break;
                                        }
                                    }
                                }
                            }
                            if (foundTypes.Count > 0)
                            {
                                // Same narrowing of a copy's Types as for the family type search.
                                oFamily foundFamily = Families[n].Copy();
                                foundFamily.Types = foundTypes;

                                FoundFamilies.Add(foundFamily);
                            }
                        }

                        break;
                }
            }

            if (FoundFamilies.Count > 0)
            {
                return FoundFamilies;
            }
            return null;
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Tests fromS, the stored text, against searchS, the user's text, and returns false for
        /// any condition string it does not list. Text conditions work only when isDouble is false,
        /// and the ordering conditions only when it is true; equals and does not equal work in both
        /// modes.
        /// </summary>
        private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            bool isMatched = false;
            double searchD = 0;
            bool bSearchD = false;

            double fromD = 0;
            bool bfromD = false;

            // Both strings are rewritten to use the current culture's decimal separator so that
            // either '.' or ',' input parses. For example, with ',' as the separator "2.5" becomes
            // "2,5" and parses as 2.5; with '.' as the separator "2,5" becomes "2.5".
            if (isDouble)
            {
                if (searchS.Contains('.'))
                {
                    searchS = searchS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else if (searchS.Contains(','))
                {
                    searchS = searchS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }

                if (fromS.Contains('.'))
                {
                    fromS = fromS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    fromS = fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
            }

            // bSearchD records whether the search text parsed. bfromD is set only when both
            // strings parsed, so the ordering conditions below need two numbers.
            if (isDouble)
            {
                if (Double.TryParse(searchS, out searchD))
                {
                    bSearchD = true;
                }
                if (Double.TryParse(fromS, out fromD))
                {
                    if (bSearchD)
                    {
                        bfromD = true;
                    }
                }
            }

            switch (condition)
            {
                case "equals":

                    if (isDouble)
                    {
                        // Numeric equality allows a difference of up to 0.001: 2.0004 against 2
                        // matches, while 2.002 does not.
                        if (Math.Abs(fromD - searchD) <= 0.001)
                        {
                            isMatched = true;
                        }
                    }
                    else if (fromS == searchS)
                    {
                        isMatched = true;
                    }

                    break;

                case "does not equal":

                    if (isDouble)
                    {
                        // Numeric inequality is exact and uses no tolerance.
                        if (fromD != searchD)
                        {
                            isMatched = true;
                        }
                    }
                    else if (fromS != searchS)
                    {
                        isMatched = true;
                    }

                    break;

                case "is greater than":

                    if (isDouble && bfromD && bSearchD)
                    {
                        if (fromD > searchD)
                        {
                            isMatched = true;
                        }
                    }

                    break;

                case "is greater than or equals to":

                    if (isDouble && bfromD && bSearchD)
                    {
                        // The or-equal tests treat values within 0.0001 as equal: 5.00005 counts
                        // as 5, so it passes the greater-or-equal test and the less-or-equal test.
                        if (fromD > searchD || (Math.Abs(fromD - searchD) < 0.0001))
                        {
                            isMatched = true;
                        }
                    }

                    break;

                case "is less than":

                    if (isDouble && bfromD && bSearchD)
                    {
                        if (fromD < searchD)
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "is less than or equals to ":

                    if (isDouble && bfromD && bSearchD)
                    {
                        if (fromD < searchD || (Math.Abs(fromD - searchD) < 0.0001))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                // Text tests lowercase both sides first, so "Door" contains "DOO"; for numeric
                // parameters these cases never match.
                case "contains":
                    if (!isDouble)
                    {
                        if (fromS.ToLower().Contains(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "does not contain":

                    if (!isDouble)
                    {
                        if (!fromS.ToLower().Contains(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "begins with":

                    if (!isDouble)
                    {
                        if (fromS.ToLower().StartsWith(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "does not begin with":

                    if (!isDouble)
                    {
                        if (!fromS.ToLower().StartsWith(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "ends with":
                    if (!isDouble)
                    {
                        if (fromS.ToLower().EndsWith(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;

                case "does not end with":

                    if (!isDouble)
                    {
                        if (!fromS.ToLower().EndsWith(searchS.ToLower()))
                        {
                            isMatched = true;
                        }
                    }
                    break;
            }
            return isMatched;
        }

        #endregion Private Methods
    }
}
