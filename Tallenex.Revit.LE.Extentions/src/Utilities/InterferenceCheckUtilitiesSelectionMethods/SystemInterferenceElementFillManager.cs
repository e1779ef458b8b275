/*
 * Picks, space by space, the elements to check for clashes, using the public category lists set on
 * the instance before the call. For each key of spatialCategoryElements it looks up the space and
 * gathers the non-empty system classifications of the categoryIdSprinkler elements in it. It then
 * walks the categoryId elements of that space. An element whose category is also in
 * categoryIdConnected is kept only if its classification is among those gathered. Kept elements go
 * into selectedElements and into elementSpaceDictionary, which maps element id to space id. Both
 * are shared across all spaces of the call.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    /// <summary>
    /// Chooses, for each selected space, the elements of categoryId in it; those of
    /// categoryIdConnected only when they share a system classification with an element of
    /// categoryIdSprinkler in the same space.
    /// </summary>
    public class SystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        /// <summary>
        /// Categories whose elements in a space supply the classifications that connected elements
        /// must match.
        /// </summary>
        public List<int> categoryIdSprinkler;
        public List<int> categoryId;
        /// <summary>
        /// Categories of categoryId elements held to the classification match; when null, every
        /// categoryId element is kept.
        /// </summary>
        public List<int> categoryIdConnected;

        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
                                                     Dictionary<int, SpatialElement> spatialElementsDictionary,
                                                     ref List<Element> selectedElements,
                                                     ref Dictionary<int, int> elementSpaceDictionary,
                                                     Document doc = null,
                                                     bool searchOnlyForElementsWithSameType = false)
        {
            if (elementSpaceDictionary == null)
            {
                // Made here when null so the caller gets a filled map back through ref.
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            foreach (int spatialId in spatialCategoryElements.Keys)
            {
                // The indexer throws KeyNotFoundException when a key of spatialCategoryElements
                // has no entry here.
                SpatialElement spatial = spatialElementsDictionary[spatialId];
                // Rebuilt for each space, so a connected element matches only sprinklers of its
                // own space.
                HashSet<string> classifications = new HashSet<string>();
                // A null result counts as no elements.
                foreach (Element item in SpatialElementUtilities.GetAllElementsInSpatialElements(spatial, categoryIdSprinkler, false) ?? new List<Element>())
                {
                    string classification = item.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM)?.AsString();
                    if (!string.IsNullOrEmpty(classification))
                    {
                        classifications.Add(classification);
                    }
                }
                foreach (Element item in SpatialElementUtilities.GetAllElementsInSpatialElements(spatial, categoryId, false) ?? new List<Element>())
                {
                    if (categoryIdConnected != null && categoryIdConnected.Contains(item.Category.Id.IntegerValue))
                    {
                        string classification = item.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM)?.AsString();
                        // Example: the sprinklers in a space carry "Wet". A connected element
                        // there with "Dry", or with no classification, is skipped.
                        if (string.IsNullOrEmpty(classification) || !classifications.Contains(classification))
                        {
                            continue;
                        }
                    }
                    // An element in two spaces is taken under the first.
                    if (!elementSpaceDictionary.ContainsKey(item.Id.IntegerValue))
                    {
                        selectedElements.Add(item);
                        elementSpaceDictionary.Add(item.Id.IntegerValue, spatialId);
                    }
                }
            }
        }
    }
}
