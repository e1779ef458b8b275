/*
 * Collects, for each spatial element key, the sprinklers, pipes, pipe fittings and pipe
 * accessories lying inside it, appends them to selectedElements and records each element id
 * against its key in elementSpaceDictionary. A first pass gathers, per key, the system
 * classification strings of the sprinkler family instances found there. The second pass keeps
 * every sprinkler but keeps a piping element only when its classification is in that key's set.
 * Only the keys of spatialCategoryElements are read; the lists inside it are not.
 */
using System;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
  public class SprinklerSystemInterferenceElementFillManager : I_InterferenceElementFillManager
  {

    public SprinklerSystemInterferenceElementFillManager()
    {
    }

    /// <summary>
    /// With a null doc the method returns after at most creating the dictionary, adding nothing.
    /// </summary>
    public void FillSpatialElementCategoriesList(
      Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements
      , Dictionary<int, SpatialElement> spatialElementsDictionary
      , ref List<Element> selectedElements
      , ref Dictionary<int, int> elementSpaceDictionary
      , Document doc = null
      , bool searchOnlyForElementsWithSameType = false)
    {
      // Created through the ref parameter, so the caller receives the new dictionary.
      if (elementSpaceDictionary == null)
      {
        elementSpaceDictionary = new Dictionary<int, int>();
      }
      if (doc != null)
      {
        Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();
        List<int> categoryIdSprinkler = new List<int>() { (int)BuiltInCategory.OST_Sprinklers }; // because BuiltInCategory is int enum and type is List<int>)BuiltInCategory)};
        GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary, sprinklerSystemClasificationDictionary, categoryIdSprinkler);

        List<int> categoryId = new List<int>() { (int)BuiltInCategory.OST_Sprinklers, (int)BuiltInCategory.OST_PipeCurves, (int)BuiltInCategory.OST_PipeAccessory, (int)BuiltInCategory.OST_PipeFitting }; // because BuiltInCategory is int enum and type is List<int>)BuiltInCategory)};
        foreach (KeyValuePair<int, Dictionary<int, List<Element>>> spatialCategoryElement in spatialCategoryElements)
        {
          // Every key must exist in spatialElementsDictionary; this lookup sits outside the
          // per-element try, so a missing key throws out of the method.
          List<Element> list = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[spatialCategoryElement.Key], categoryId, false);
          if (list != null && list.Count > 0)
          {
            foreach (Element item in list)
            {
              try
              {
                bool included = true; // because need check this
                // Sprinklers skip this check and are always included; the three piping categories
                // must match a sprinkler classification under the same key.
                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves
                  || item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting
                  || item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeAccessory)
                {
                  Parameter parameter = item.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                  if (parameter != null)
                  {
                    // A key with no entry had no sprinklers inside, so all of its piping is
                    // dropped.
                    if (sprinklerSystemClasificationDictionary.ContainsKey(spatialCategoryElement.Key))
                    {
                      string familyName = parameter.AsString();
                      // Example: if the sprinklers under a key report classifications "A" and "B",
                      // a pipe with "A" is kept, and one with "C" or an empty value is dropped.
                      if (string.IsNullOrEmpty(familyName)       
                         || (!string.IsNullOrEmpty(familyName) && !sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Contains(familyName)))
                      {
                        included = false;
                      }
                    }
                    else
                    {
                      included = false;
                    }
                  }
                  else
                  {
                    // Piping without a classification parameter is dropped as well.
                    included = false;
                  }
                }
                if (included)
                {
                  // Each element id may map to only one room; if an element lies in two rooms, Add
                  // throws on the second, the catch skips it, and the element stays in
                  // selectedElements once, under the first room.
                  elementSpaceDictionary.Add(item.Id.IntegerValue, spatialCategoryElement.Key);
                  selectedElements.Add(item);
                }
              }
              catch
              {
              }
            }//foreach (Element item in list)
          }
        }//foreach (KeyValuePair<int, Dictionary<int, List<Element>>> spatialCategoryElement in spatialCategoryElements)
      }

    }//public void FillSpatialElementCategoriesList(

    /// <summary>
    /// Fills sprinklerSystemClasificationDictionary with one set per key that holds at least one
    /// sprinkler; the set contains the distinct non-empty classification values of those
    /// sprinklers.
    /// </summary>
    private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, List<int> categoryIdSprinkler)
    {
      foreach (KeyValuePair<int, Dictionary<int, List<Element>>> spatialCategoryElement in spatialCategoryElements)
      {
        List<Element> list = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[spatialCategoryElement.Key], categoryIdSprinkler, false);
        if (list != null && list.Count > 0)
        {
          if (!sprinklerSystemClasificationDictionary.ContainsKey(spatialCategoryElement.Key))
          {
            // The entry is created as soon as the list is non-empty, so a key whose sprinklers all
            // lack a classification gets an empty set and keeps none of its piping.
            sprinklerSystemClasificationDictionary.Add(spatialCategoryElement.Key, new HashSet<string>());
          }
          foreach (Element item in list)
          {
            // Only family instances are read; other elements in the list add nothing.
            if (item != null && item is FamilyInstance)
            {
              Parameter parameter = item.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
              if (parameter != null)
              {
                string familyName = parameter.AsString();
                if (!string.IsNullOrEmpty(familyName) && !sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Contains(familyName))
                {
                  sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Add(familyName);
                }
              }
            }
          }//foreach (Element item in list)
        }
      }
    }//private static void GetSpaceSprinklerSystemClassifications(
  }
}
