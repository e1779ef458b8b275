/*
 * Builds the element list for an interference check from elements already grouped per space and
 * per category, and records for each element the space it came from. A category that already holds
 * more than one element is taken as it is; a null, empty or single-element category is looked up
 * again inside its space through SpatialElementUtilities. Each element is first appended to
 * selectedElements and then mapped by integer id to its space id. An element id that is already
 * mapped makes Dictionary.Add throw, and the empty catch keeps the first space id while the
 * element is still appended to the list again.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// This class managed filling
    /// </summary>
    public class StandartInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        #region I_InterferenceElementFillManager methods

        /// <summary>
        /// Method fill selectedElements from SpatialElements
        /// </summary>
        /// <param name="spatialCategoryElements">
        /// INT(SpatialElement is) - INT(category) - LIST(all range spatial ids) - LIST(all elements)
        /// </param>
        /// <param name="spatialElementsDictionary">
        /// INT(spatial ID) - SpatialElement
        /// </param>
        /// <param name="selectedElements">
        /// data to interference check
        /// </param>
        /// <param name="elementSpaceDictionary">
        /// key - ElementId -> value - spatial Id
        /// </param>
        /// <param name="doc"></param>
        public void FillSpatialElementCategoriesList(
            Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary,
            ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary,
            Document doc = null,
            bool searchOnlyForElementsWithSameType = false)
        {
            // A null dictionary is replaced through the ref parameter, so the caller receives the
            // new instance.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }

            foreach (var spatialElementWithPairCategories in spatialCategoryElements)
            {
                if (spatialElementWithPairCategories.Value != null)
                {
                    foreach (var onePairCategories in spatialElementWithPairCategories.Value)
                    {
                        // More than one element is taken as enough, and no spatial search runs for
                        // that category.
                        if (onePairCategories.Value != null && onePairCategories.Value.Count > 1)
                        {
                            // no need range elements finding
                            foreach (var oneElement in onePairCategories.Value)
                            {
                                try
                                {
                                    selectedElements.Add(oneElement);
                                    elementSpaceDictionary.Add(oneElement.Id.IntegerValue, spatialElementWithPairCategories.Key);
                                }
                                catch
                                {
                                }
                            }

                            continue;
                        }

                        var allRangesIds = new List<int>();
                        // The category key is passed as the single id in the list given to the
                        // spatial search.
                        allRangesIds.Add(onePairCategories.Key);
                        // The space lookup is outside any try, so a space id missing from
                        // spatialElementsDictionary throws KeyNotFoundException to the caller.
                        var allRangesElements = SpatialElementUtilities.GetAllElementsInSpatialElements(
                                spatialElementsDictionary[spatialElementWithPairCategories.Key],
                                allRangesIds,
                                true);
                        if (allRangesElements != null && allRangesElements.Count > 0)
                        {
                            foreach (var oneElement in allRangesElements)
                            {
                                try
                                {
                                    selectedElements.Add(oneElement);
                                    elementSpaceDictionary.Add(oneElement.Id.IntegerValue, spatialElementWithPairCategories.Key);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
