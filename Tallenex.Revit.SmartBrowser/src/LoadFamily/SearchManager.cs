/*
 * Filters a list of families by one search criterion and returns the matches, or null when none
 * match. The constructor stores the families and the request. Search then compares
 * SearchSettings.SearchType, ignoring case, with the GlobalParameters keys for family name, family
 * type, parameter name, element price and version. For each family it hands the chosen field to
 * CompareType, together with the search text and condition. Type and parameter searches add a copy
 * of the family whose Types list holds only the matching types, while the other modes add the
 * family object itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.ParameterUtils;

namespace LoadFamily
{
    public class SearchManager
    {
        /// <summary>
        /// Search reads this list by index and does not change it; families from it are added to
        /// results as they are.
        /// </summary>
        List<oFamily> Families { get; set; }
        SearchRequestManager SearchSettings { get; set; }

        /// <summary>
        /// Results gather here and the list is not cleared, so calling Search twice on one instance
        /// returns the first call's matches followed by those of the second.
        /// </summary>
        List<oFamily> FoundFamilies { get; set; }

        public SearchManager(List<oFamily> families, SearchRequestManager searchSettings)
        {
            FoundFamilies = new List<oFamily>();
            Families = families;
            SearchSettings = searchSettings;
        }

        public List<oFamily> Search()
        {
            int count = Families.Count;

            for (int familyIndex = 0; familyIndex < count; familyIndex++)
            {
                // One branch runs per family, chosen by the first GlobalParameters key equal to
                // SearchType ignoring case; an unrecognised SearchType matches nothing and Search
                // returns null.
                if (GlobalParameters.FamilyName.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // Name and version searches compare as text, so only string conditions such as
                    // equals, contains or beginsWith can succeed; the greater and less conditions
                    // always return false here.
                    if (CompareType(SearchSettings.SearchText, Families[familyIndex].oFamilyName, false, SearchSettings.SearchCondition))
                    {
                        FoundFamilies.Add(Families[familyIndex]);
                    }
                }
                else if (GlobalParameters.FamilyType.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // Families with a null or empty Types list are skipped in this mode.
                    if (Families[familyIndex].Types != null && Families[familyIndex].Types.Count > 0)
                    {
                        List<oType> foundTypes = new List<oType>();
                        for (int typeIndex = 0; typeIndex < Families[familyIndex].Types.Count; typeIndex++)
                        {
                            if (CompareType(SearchSettings.SearchText, Families[familyIndex].Types[typeIndex].TypeName, false, SearchSettings.SearchCondition))
                            {
                                foundTypes.Add(Families[familyIndex].Types[typeIndex]);
                            }
                        }

                        if (foundTypes.Count > 0)
                        {
                            // A copy keeps only the matching types; the library's family keeps all.
                            oFamily tmpFamily = Families[familyIndex].Copy();
                            tmpFamily.Types = foundTypes;
                            FoundFamilies.Add(tmpFamily);
                        }
                    }

                }
                else if (GlobalParameters.ParameterName.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    if (Families[familyIndex].Types != null && Families[familyIndex].Types.Count > 0)
                    {
                        List<oType> foundTypes = new List<oType>();
                        for (int typeIndex = 0; typeIndex < Families[familyIndex].Types.Count; typeIndex++)
                        {
                            for (int paramIndex = 0; paramIndex < Families[familyIndex].Types[typeIndex].Parameters.Count; paramIndex++)
                            {
                                // With no second text, a type matches when any of its parameter
                                // names meets the condition; break stops at the first hit, so a
                                // type is added once.
                                if (string.IsNullOrEmpty(SearchSettings.SearchTextAnd))
                                {
                                    if (CompareType(SearchSettings.SearchText, Families[familyIndex].Types[typeIndex].Parameters[paramIndex].ParameterName, false, SearchSettings.SearchCondition))
                                    {
                                        foundTypes.Add(Families[familyIndex].Types[typeIndex]);
                                        break;
                                    }
                                }
                                else
                                {
                                    //Если имя параметра совпало и совпало значение параметра.
                                    bool isDoubleValue = Families[familyIndex].Types[typeIndex].Parameters[paramIndex].ParameterIsDouble;
                                    // Both tests apply to the same parameter: the name against
                                    // SearchText with SearchCondition, the value against
                                    // SearchTextAnd with SearchConditionAnd, parsed as numbers
                                    // when the parameter is flagged as double.
                                    bool ParameterIsOk = CompareType(SearchSettings.SearchText, Families[familyIndex].Types[typeIndex].Parameters[paramIndex].ParameterName, false, SearchSettings.SearchCondition);
                                    bool ParameterValueIsOk = CompareType(SearchSettings.SearchTextAnd, Families[familyIndex].Types[typeIndex].Parameters[paramIndex].ParameterValue, isDoubleValue, SearchSettings.SearchConditionAnd);
                                    if (ParameterIsOk)
                                    {
                                        if (ParameterValueIsOk)
                                        {
                                            foundTypes.Add(Families[familyIndex].Types[typeIndex]);
                                            break;
                                        }
                                    }

                                }
                            }
                        }

                        if (foundTypes.Count > 0)
                        {
                            oFamily tmpFamily = Families[familyIndex].Copy();
                            tmpFamily.Types = foundTypes;
                            FoundFamilies.Add(tmpFamily);
                        }
                    }
                }
                else if (GlobalParameters.ElementPrice.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // Price search applies only to families with fromWeb set; no other family is
                    // added in this mode.
                    if (Families[familyIndex].fromWeb)
                    {
                        //* Получаем параметр и обрабатываем на цену.
                        bool isDoubleValue = true;
                        // The price is always compared as a number; for example, SearchText "100"
                        // with isLessThan matches a price of 99.5.
                        bool ParameterIsOk = CompareType(SearchSettings.SearchText, Families[familyIndex].oPrice.ToString(), isDoubleValue, SearchSettings.SearchCondition);
                        if (ParameterIsOk)
                        {
                            FoundFamilies.Add(Families[familyIndex]);
                        }

                    }
                }
                else if (GlobalParameters.VersionValue.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    if (CompareType(SearchSettings.SearchText, Families[familyIndex].oVersion, false, SearchSettings.SearchCondition))
                    {
                        FoundFamilies.Add(Families[familyIndex]);
                    }
                }
            }

            // Callers get null, not an empty list, when nothing matched.
            if (FoundFamilies.Count > 0)
                return FoundFamilies;
            else
                return null;
        }

        /// <summary>
        /// Выполняет операцию сравнения переданных значений.
        /// </summary>
        /// <param name="searchS">Значение для поиска</param>
        /// <param name="fromS">Значение параметра у семейства</param>
        /// <param name="isDouble">true-нужно приводить параметры к типу данных double.</param>
        /// <param name="condition">Условие</param>
        /// <returns></returns>
        private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            // Text conditions use the raw strings, and numeric ones use outDouble1 for the search
            // text and outDouble2 for the family value; each number stays 0 when isDouble is false
            // or its string does not parse.
            bool ok = false;
            double outDouble1 = 0;
            bool isDoubleSearch = false;
            double outDouble2 = 0;

            if (isDouble)
            {
                //* Производим замену на правильное вычисление строки в данном регионе
                if (searchS.Contains('.'))
                {
                    // The separator in the search text becomes the current culture's one, so "2.5"
                    // and "2,5" both parse as 2.5 under a comma culture; only the first kind found
                    // is replaced, so a text holding both keeps its commas.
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
                    // When the family value has no dot, its commas are replaced instead.
                    fromS = fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
            }

            if (isDouble)
            {
                // isDoubleSearch records whether the search text parsed; the ordering conditions
                // need it, while equals, doesNotEqual and contains compare against 0 when it is
                // false.
                if (double.TryParse(searchS, out outDouble1))
                {
                    isDoubleSearch = true;
                }

                //* Парсим переданное значение.
                if (double.TryParse(fromS, out outDouble2))
                {
                    if (isDoubleSearch)
                        isDoubleSearch = true;
                }
            }

            // Condition names are matched ignoring case; a name not in this chain leaves ok false.
            if (GlobalParameters.equals.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    // Text equality is exact and case-sensitive, unlike contains and the begins
                    // and ends conditions, which lower-case both sides.
                    if (fromS == searchS) ok = true;
                }
                else
                {
                    // Numeric equality allows a difference of 0.001: 2.5 and 2.5004 are equal, 2.5
                    // and 2.502 are not.
                    if (System.Math.Abs(outDouble2 - outDouble1) <= 0.001) ok = true;
                }
            }
            else if (GlobalParameters.doesNotEqual.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (fromS != searchS) ok = true;
                }
                else
                {
                    // Numeric inequality is exact, with no tolerance.
                    if (outDouble2 != outDouble1) ok = true;
                }
            }
            else if (GlobalParameters.isGreaterThan.ToLower().Equals(condition.ToLower()))
            {
                if (isDouble)
                {
                    if (isDoubleSearch)
                    {
                        if (isDoubleSearch && outDouble2 > outDouble1) ok = true;
                    }
                }
            }
            else if (GlobalParameters.isGreaterThanOrEqualsTo.ToLower().Equals(condition.ToLower()))
            {
                if (isDouble)
                {
                    if (isDoubleSearch)
                    {
                        // The tolerance here is 0.0001, tighter than the 0.001 used by equals, so
                        // 5 and 5.0005 are not treated as equal.
                        if (isDoubleSearch && (outDouble2 > outDouble1 || (System.Math.Abs(outDouble2 - outDouble1) < 0.0001))) ok = true; //InvariantEqual
                    }
                }
            }
            else if (GlobalParameters.isLessThan.ToLower().Equals(condition.ToLower()))
            {
                if (isDouble)
                {
                    if (isDoubleSearch)
                    {
                        if (isDoubleSearch && outDouble2 < outDouble1) ok = true;
                    }
                }
            }
            else if (GlobalParameters.isLessThanOrEqualsTo.ToLower().Equals(condition.ToLower()))
            {
                if (isDouble)
                {
                    if (isDoubleSearch)
                    {
                        if (isDoubleSearch && (outDouble2 < outDouble1 || (System.Math.Abs(outDouble2 - outDouble1) < 0.0001))) ok = true;
                    }
                }
            }
            else if (GlobalParameters.contains.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().Contains(searchS.ToLower())) ok = true;
                }
                else
                {
                    // For numbers, contains behaves like equals with the 0.001 tolerance.
                    if (System.Math.Abs(outDouble2 - outDouble1) <= 0.001) ok = true;
                }
            }
            else if (GlobalParameters.doesNotContain.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    // This condition and the begins and ends conditions below have no numeric
                    // branch, so they return false whenever isDouble is true.
                    if (!fromS.ToLower().Contains(searchS.ToLower())) ok = true;
                }
            }
            else if (GlobalParameters.beginsWith.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().StartsWith(searchS.ToLower())) ok = true;
                }
            }
            else if (GlobalParameters.doesNotBeginWith.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().StartsWith(searchS.ToLower())) ok = true;
                }
            }
            else if (GlobalParameters.endsWith.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().EndsWith(searchS.ToLower())) ok = true;
                }
            }
            else if (GlobalParameters.doesNotEndWith.ToLower().Equals(condition.ToLower()))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().EndsWith(searchS.ToLower())) ok = true;
                }
            }

            return ok;
        }
    }
}
