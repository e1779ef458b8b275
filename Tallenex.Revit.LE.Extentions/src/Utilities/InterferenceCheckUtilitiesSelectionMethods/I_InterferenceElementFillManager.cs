/*
 * Contract for filling spatial-element lookups from a selection. Both selectedElements and
 * elementSpaceDictionary are passed by ref, so an implementation may replace either object, not
 * just change its contents. The nested dictionary is keyed by two int levels and ends in element
 * lists.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    /// <summary>
    /// The document and the same-type flag are optional and default to null and false, so an
    /// implementation gets a null document unless the caller passes one.
    /// </summary>
    public interface I_InterferenceElementFillManager
    {
        /// <summary>
        /// Method fills dictionary with space categories list
        /// </summary>
        /// <param name="spatialCategoryElements"></param>
        /// <param name="spatialElementsDictionary"></param>
        /// <param name="selectedElements"></param>
        void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
                                                     Dictionary<int, SpatialElement> spatialElementsDictionary,
                                                     ref List<Element> selectedElements,
                                                     ref Dictionary<int, int> elementSpaceDictionary, 
                                                     Document doc = null,
                                                     bool searchOnlyForElementsWithSameType = false);
    }
}
