using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.ComponentModel;

using Tallenex.FENNOTOR.ElementUtils.ExtensionMethods;

using static Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions.ElementIdExtensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// hold all the util methods for Revit Category
    /// </summary>
    public class CategoryUtils
    {
        /// <summary>
        /// Forms key value pairs from the provided list of categories.
        /// </summary>
        /// <param name="categories">List of Categories containing all the Revit categories.</param>
        /// <returns></returns>
        public static Dictionary<long, Category> FormCategoryDic(List<Category> categories)
        {
            Dictionary<long, Category> _dicCategories = new Dictionary<long, Category>();

            // A null or empty input gives an empty dictionary, never null.
            if (categories != null && categories.Count > 0)
            {
                foreach (Category cat in categories)
                {
                    if (cat != null && cat.Id != ElementId.InvalidElementId)
                    {
                        // Keeps the first Category met for each id. Later duplicates are ignored
                        // instead of throwing from Add.
                        if (!_dicCategories.ContainsKey(cat.Id.IntOrLong()))
                        {
                            _dicCategories.Add(cat.Id.IntOrLong(), cat);
                        }
                    }
                }
            }

            return _dicCategories;
        }

        /// <summary>
        /// Gets the build in category of the provided category.
        /// </summary>
        /// <param name="category">Category for which to get its build in category.</param>
        /// <returns></returns>
        public static BuiltInCategory GetBuiltInCategory(Category category)
        {
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;

            try
            {
                // A cast to an enum never checks the value. An id that is not a built-in category
                // still comes back as that raw number, not INVALID.
                builtInCategory = (BuiltInCategory)category.Id.IntOrLong();
            }
            catch
            {

            }

            return builtInCategory;
        }

        /// <summary>
        /// Gets the build in category of the provided category.
        /// </summary>
        /// <param name="categoryId">The Category Id for which to get the Built In category.</param>
        /// <returns></returns>
        public static BuiltInCategory GetBuiltInCategory(ElementId categoryId)
        {
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;

            try
            {
                if (categoryId != null)
                {
                    // Same as above: any id is cast through unchecked, and only a null id gives
                    // INVALID.
                    builtInCategory = (BuiltInCategory)categoryId.IntOrLong();
                }
            }
            catch
            {

            }

            return builtInCategory;
        }

        /// <summary>
        /// Extract the available categories from the provided list of elements. It will exclude duplicate categories.
        /// </summary>
        /// <param name="elements">List of elements where to extract the available categories.</param>
        /// <returns></returns>
        public static List<Category> ExtractAvailableCategoriesFromElements(List<Element> elements)
        {
            List<Category> categories = new List<Category>();
            try
            {
                HashSet<long> availableCategoriesHashSet = new HashSet<long>();
                // A null list throws inside the try and gives an empty list.
                foreach (Element element in elements)
                {
                    if (element != null)
                    {
                        if (element.Category != null)
                        {
                            if (element.Category.Id != ElementId.InvalidElementId)
                            {
                                // The hash set keeps output order by first appearance while making
                                // repeats cheap to skip.
                                if (!availableCategoriesHashSet.Contains(element.Category.Id.IntOrLong()))
                                {
                                    categories.Add(element.Category);
                                    availableCategoriesHashSet.Add(element.Category.Id.IntOrLong());
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return categories;
        }

        #region Get Category functions

        /// <summary>
        /// Gets the build in category from the current project.
        /// </summary>
        /// <param name="document">The current project.</param>
        /// <param name="category">The Built-in Category.</param>
        /// <returns></returns>
        public static Category GetCategory(Document document, BuiltInCategory category)
        {
            try
            {
                // Any null link in the chain, or an item the document does not hold, gives null.
                return document?.Settings?.Categories?.get_Item(category);
            }
            catch (Exception ex) { }

            return null;
        }

        /// <summary>
        /// Get a category set based on the information in a set of built in categories.
        /// This category set will be used as a filter source to get the elements
        /// within these built in categories.
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="biCategories">An array of built in categories information.</param>
        /// <returns>Category set that filter source for these built in categories.</returns>
        public static CategorySet CombineCategorySet(Document doc, params BuiltInCategory[] biCategories)
        {
            CategorySet categorySet = doc.Application.Create.NewCategorySet();
            foreach (BuiltInCategory biCat in biCategories)
            {
                // Categories the document lacks are skipped, so the set can be smaller than the
                // input or empty.
                Category cat = GetCategory(doc, biCat);
                if (cat != null)
                {
                    categorySet.Insert(cat);
                }
            }
            return categorySet;
        }

        /// <summary>
        /// Get string categories.
        /// </summary>
        /// <param name="uiApp">Link to Revit API</param>
        /// <param name="categoryIdFilter">Category Id Filter</param>
        /// <returns>string categories</returns>
        public static string GetStringCategories(UIApplication uiApp, List<int> categoryIdFilter)
        {
            string stringCategories = string.Empty;
            Categories categories = uiApp.ActiveUIDocument.Document.Settings.Categories;
            Category _category = null;
            bool _first = true;
            foreach (int categoryId in categoryIdFilter)
            {
                // Each int is cast unchecked. If the document lacks a category, _category is null
                // and that id is skipped.
                _category = categories.get_Item((BuiltInCategory)categoryId);
                if (_category == null)
                {
                    continue;
                }
                // Produces a comma-separated list in input order. For example, two ids whose names
                // are "Walls" and "Doors" give "Walls, Doors", and an empty filter gives an empty
                // string.
                if (_first)
                {
                    stringCategories += _category.Name;
                    _first = false;
                }
                else
                {
                    stringCategories += ", " + _category.Name;
                }
            }
            return stringCategories;
        }
        #endregion

        #region Revit Categories

        /// <summary>
        /// Get dictionary of revit categories along their names
        /// that can be used for filtering
        /// </summary>
        /// <param name="uiApp">Link to Revit API</param>
        /// <returns>dictionary of categories</returns>
        public static Dictionary<string, Category> ChooseCategory(UIApplication uiApp, HashSet<long> predefinedCategoriesIds = null)
        {
            // No exclusions and no callback, and the given ids limit the candidates.
            return ChooseCategory(uiApp.ActiveUIDocument.Document, null, null, predefinedCategoriesIds);
        }

        /// <summary>
        /// Choose the Revit Categories
        /// </summary>
        /// <param name="uiApp">The link to Revit API.</param>
        /// <returns></returns>
        public static HashSet<long> ChooseCategoryIds(UIApplication uiApp)
        {
            Dictionary<string, Category> dictCategories =
                ChooseCategory(uiApp.ActiveUIDocument.Document, null, null, null);
            HashSet<long> outCategoryIds = new HashSet<long>();
            foreach (var item in dictCategories)
            {
                try
                {
                    // Ids that fail to convert are skipped without stopping the rest.
                    outCategoryIds.Add(item.Value.Id.IntOrLong());
                }
                catch
                { }
            }

            return outCategoryIds;
        }

        public static void GetGroupedAvailableCategories(Document document, List<long> excludedCategoryIds, 
            ref Dictionary<string, Category> modelCategories, ref Dictionary<string, Category> annotationCategories,
            ref Dictionary<string, Category> analyticalCategories, bool retrieveCategoriesWichOnlyAllowParameterBinding, bool DoNotCheckForElementsInModel)
        {
            // The ref arguments are always replaced with new dictionaries, so the caller's old
            // instances are never filled.
            modelCategories = new Dictionary<string, Category>();
            annotationCategories = new Dictionary<string, Category>();
            analyticalCategories = new Dictionary<string, Category>();

            // Covers the host document and every document returned by
            // DocumentUtils.GetAllDocuments, so categories of linked files are grouped too.
            List<Document> docs = DocumentUtils.GetAllDocuments(document);
            Dictionary<long, Category> availableCategories = GetCategoriesFromDocuments(docs, 
                retrieveCategoriesWichOnlyAllowParameterBinding, excludedCategoryIds);

            if (availableCategories != null && availableCategories.Count > 0)
            {
                // ---------------------------------------------
                // Identify the model categories
                foreach (Category cat in availableCategories.Values)
                {
                    // With checking on, a category is grouped only if some document holds a
                    // non-type element in it. The document loop stops at the first document that
                    // decides it.
                    if (!DoNotCheckForElementsInModel)
                    {

                        foreach (Document doc in docs)
                        {
                            if (doc != null)
                            {

                                FilteredElementCollector collector = new FilteredElementCollector(doc);
                                var elements = collector.WherePasses(new ElementCategoryFilter(cat.Id)).ToList();
                                if (elements != null)
                                {
                                    // The element list was already materialised by ToList, so the
                                    // collector can be disposed before it is iterated.
                                    collector.Dispose();
                                    bool  isFound = false;
                                    foreach (Element element in elements)
                                    {
                                        if (element != null)
                                        {
                                            if(!(element is ElementType))
                                            {
                                                if (element.Category != null)
                                                {
                                                    // Enum.IsDefined keeps out categories whose id is
                                                    // not a built-in category value, such as
                                                    // user-created subcategories, which have positive
                                                    // ids.
                                                    if (element != null && Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory)element.Category.Id.IntOrLong()))
                                                    {
                                                        // Groups are keyed by name, so a second category
                                                        // with a name already placed in any group is not
                                                        // added again, and the search for it ends.
                                                        if (!modelCategories.ContainsKey(cat.Name) && !annotationCategories.ContainsKey(cat.Name)
                                                            && !analyticalCategories.ContainsKey(cat.Name))
                                                        {
                                                            // The analytical check comes first, so an id in both
                                                            // lists is grouped as analytical regardless of
                                                            // AllowsBoundParameters.
                                                            if (analyticalCategoryIds.Contains(cat.Id.IntOrLong()))
                                                            {
                                                                analyticalCategories.Add(cat.Name, cat);
                                                                isFound = true;
                                                            }
                                                            else
                                                            {
                                                                if (cat.AllowsBoundParameters)
                                                                {
                                                                    modelCategories.Add(cat.Name, cat);
                                                                    isFound = true;
                                                                }
                                                                else if (!cat.AllowsBoundParameters)
                                                                {
                                                                    annotationCategories.Add(cat.Name, cat);
                                                                    isFound = true;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The name is already grouped, so the remaining
                                                            // elements of this category need no checking.
                                                            isFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    elements = null;
                                    if (isFound)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without the element check, every defined built-in category passing the
                        // exclusion filter is grouped. Any exception skips only that category.
                        try
                        {
                            if (cat != null && Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory)cat.Id.IntOrLong()))
                            {
                                if (!modelCategories.ContainsKey(cat.Name) 
                                    && !annotationCategories.ContainsKey(cat.Name)
                                    && !analyticalCategories.ContainsKey(cat.Name))
                                {
                                    // These ids were already dropped in
                                    // GetCategoriesFromDocuments, so this repeats that filter for
                                    // the unchecked path.
                                    if (excludedCategoryIds == null || (excludedCategoryIds != null && !excludedCategoryIds.Contains(cat.Id.IntOrLong())))
                                    {
                                        if (analyticalCategoryIds.Contains(cat.Id.IntOrLong()))
                                        {
                                            analyticalCategories.Add(cat.Name, cat);
                                        }
                                        else
                                        {
                                            if (cat.AllowsBoundParameters)
                                            {
                                                modelCategories.Add(cat.Name, cat);
                                            }
                                            else if (!cat.AllowsBoundParameters)
                                            {
                                                annotationCategories.Add(cat.Name, cat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { }

                    }
                }
            }
        }

        /// <summary>
        /// Check if the element is of a suitable category based on the set of categories
        /// </summary>
        /// <param name="element">The family element that is to be checked</param>
        /// <param name="bic">The built-in category against which to check</param>
        /// <returns>
        /// Returns true if its the element is of valid category or false if its not of valid 
        /// category
        /// </returns>
        public static bool IsElementOfCategory(Element element, BuiltInCategory bic)
        {
            if (element?.IsValidObject == true)
            {
                if (element?.Category != null)
                {
                    // The enum is widened to int before it is compared with the long id. For
                    // example, an id of -2000011 matches only the built-in category whose value is
                    // -2000011.
                    return element.Category.Id.IntOrLong() == (int)bic;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the element is of a suitable category based on the set of categories
        /// </summary>
        /// <param name="element">The family element that is to be checked</param>
        /// <param name="bics">The set of built-in categories against which to check</param>
        /// <returns>
        /// Returns true if its the element is of valid category or false if its not of valid 
        /// category
        /// </returns>
        public static bool IsElementOfCategory(Element element, IEnumerable<BuiltInCategory> bics)
        {
            // Returns at the first matching category. An empty sequence gives false.
            foreach (var bic in bics)
            {
                if (IsElementOfCategory(element, bic))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the element is of a suitable category based on the set of categories
        /// </summary>
        /// <param name="element">The family element that is to be checked</param>
        /// <param name="bics">The set of built-in categories against which to check</param>
        /// <returns>
        /// Returns true if its the element is of valid category or false if its not of valid 
        /// category
        /// </returns>
        public static bool IsElementOfCategory(Element element, params BuiltInCategory[] bics)
        {
            // Returns at the first matching category. Passing no arguments gives an empty array
            // and false.
            foreach (var bic in bics)
            {
                if (IsElementOfCategory(element, bic))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the built in category associated to the provided element.
        /// </summary>
        /// <param name="element">Element for which to get its built in category.</param>
        /// <returns></returns>
        public static BuiltInCategory GetBuiltinCategoryOfElement(Element element)
        {
            if (element?.IsValidObject == true)
            {
                if (element.Category != null)
                {
                    BuiltInCategory bic;
                    // Enum.TryParse on a numeric string accepts any number that fits the enum's
                    // type, even with no named member. Ids out of range or too large give INVALID.
                    if (Enum.TryParse(element.Category.Id.IntOrLong().ToString(), out bic))
                    {
                        return bic;
                    }
                }
            }
            return BuiltInCategory.INVALID;
        }

        /// <summary>
        /// Check if the category is one of the categories provided.
        /// </summary>
        /// <param name="categoryId">Category id to be checked</param>
        /// <param name="categories">The list of categories</param>
        /// <returns>True if the provided categoryId is one of the provided categories, otherwise false</returns>
        public static bool IsCategoryOneOf(int categoryId, params BuiltInCategory[] categories)
        {
            try
            {
                // Numeric parsing succeeds for any int that fits, so the result rests on the
                // Contains check rather than on the parse.
                if (Enum.TryParse(categoryId.ToString(), out BuiltInCategory category))
                {
                    return categories.Contains(category);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Check if the category is one of the categories provided.
        /// </summary>
        /// <param name="categoryId">Category id to be checked</param>
        /// <param name="categories">The list of categories</param>
        /// <returns>True if the provided categoryId is one of the provided categories, otherwise false</returns>
        public static bool IsCategoryOneOf(int categoryId, IEnumerable<BuiltInCategory> categories)
        {
            try
            {
                if (Enum.TryParse(categoryId.ToString(), out BuiltInCategory category))
                {
                    return categories.Contains(category);
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Gives the category name from the provided built in category
        /// </summary>
        /// <param name="doc">The <see cref="Document"/> that holds the built in categories</param>
        /// <param name="bic">Built in category that is to be used to find the category name</param>
        /// <returns>Name of the category as a string</returns>
        public static string GetLabelForBuiltinCategory(Document doc, BuiltInCategory bic)
        {
            if (doc != null)
            {
                // This goes through Category.GetCategory directly, not the local GetCategory
                // wrapper, and can return null for a category the document lacks.
                Category cat = Category.GetCategory(doc, bic);
                return cat?.Name;
            }
            // A null document gives an empty string, while a missing category gives null.
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Get dictionary of revit categories along their names
        /// that can be used for filtering
        /// </summary>
        /// <param name="docs">Documents containing Revit specific functions for document access, element creation, etc.</param>
        /// <returns>dictionary of categories</returns>
        private static Dictionary<long, Category> GetCategoriesFromDocuments(List<Document> docs, bool retrieveCategoriesWichOnlyAllowParameterBinding, List<long> excludedCategoryIds = null)
        {
            Dictionary<long, Category> _dicCategories = new Dictionary<long, Category>();

            if (docs != null && docs.Count > 0)
            {
                // Categories are merged by id across documents. The first document to supply an id
                // keeps its Category object.
                foreach (Document doc in docs) // needed for the cases of a transparent location
                {
                    if (doc != null)
                    {
                        foreach (Category cat in doc.Settings.Categories)
                        {
                            try
                            {
                                if (cat != null && cat.Id != ElementId.InvalidElementId)
                                {
                                    if (!_dicCategories.ContainsKey(cat.Id.IntOrLong()))
                                    {
                                        if (excludedCategoryIds != null && excludedCategoryIds.Count > 0)
                                        {
                                            if (excludedCategoryIds.Contains(cat.Id.IntOrLong()))
                                            {
                                                continue;
                                            }
                                        }
                                        if (retrieveCategoriesWichOnlyAllowParameterBinding && !cat.AllowsBoundParameters)
                                        {
                                            continue;
                                        }
                                        // A parent is added before its subcategories. Parents
                                        // filtered out by exclusion or binding skip their
                                        // subcategories entirely.
                                        _dicCategories.Add(cat.Id.IntOrLong(), cat);

                                        if (cat.SubCategories != null && cat.SubCategories.Size > 0)
                                        {
                                            try
                                            {
                                                foreach (Category catSub in cat.SubCategories)
                                                {
                                                    if (catSub != null && catSub.Id != ElementId.InvalidElementId)
                                                    {
                                                        if (!_dicCategories.ContainsKey(catSub.Id.IntOrLong()))
                                                        {
                                                            // Subcategories are not checked against
                                                            // excludedCategoryIds, only against the binding
                                                            // flag.
                                                            if (!retrieveCategoriesWichOnlyAllowParameterBinding || catSub.AllowsBoundParameters)
                                                            {
                                                                _dicCategories.Add(catSub.Id.IntOrLong(), catSub);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
            }

            return _dicCategories;
        }

        /// <summary>
        /// Choose the revit categories
        /// </summary>
        /// <param name="document">The link to Revit API.</param>
        /// <returns></returns>
        //extended from original due to the model groups getting excluded hence missing the parameters to be loaded
        //added an extra parameter list of excluded category ids
        public static Dictionary<string, Category> ChooseCategory(Document document, List<long> excludedCategoryIds = null,
            CancelEventHandler CheckElementCategory = null, HashSet<long> categoryIds = null, Func<Element, bool> CheckIfElementIsValidForCategory = null)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(document);
            Dictionary<string, Category> dictOutCategories = new Dictionary<string, Category>();
            // Filled with the first element found per category id but never returned.
            Dictionary<long, object> elementsByCatsDic = new Dictionary<long, object>();
            Dictionary<string, Category> candidateCategories = new Dictionary<string, Category>();

            if (categoryIds != null && categoryIds.Count > 0)
            {
                try
                {
                    List<long> categoryIdListNoInvalid = categoryIds.ToList();
                    categoryIdListNoInvalid.RemoveAll(x => x == (long)BuiltInCategory.INVALID);

                    if (categoryIdListNoInvalid != null && categoryIdListNoInvalid.Count > 0)
                    {
                        foreach (Document doc in docs)
                        {
                            if (doc != null)
                            {
                                // Iterates the original set cast to int, so each id must fit in an
                                // int. INVALID entries are skipped here and were also removed from
                                // the list used for the count above.
                                foreach (int categoryid in categoryIds)
                                {
                                    if (categoryid != (int)BuiltInCategory.INVALID)
                                    {
                                        Category cat = CollectorUtils.GetCategory(doc, categoryid);
                                        if (cat != null && !candidateCategories.ContainsKey(cat.Name))
                                        {
                                            candidateCategories.Add(cat.Name, cat);
                                        }
                                    }
                                }
                                // Stops scanning further documents once every requested valid id
                                // has resolved to a category. If a name repeats, the count can
                                // still fall short, and every document is scanned.
                                if (candidateCategories.Count == categoryIdListNoInvalid.Count)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                { }
            }

            // An empty result from the requested ids, whether none was given, none resolved, or
            // the lookup threw, falls back to every category of every document, minus the excluded
            // ids.
            if (candidateCategories == null || (candidateCategories != null && candidateCategories.Count == 0))
            {
                if (candidateCategories == null)
                {
                    candidateCategories = new Dictionary<string, Category>();
                }
                foreach (Document doc in docs)
                {
                    if (doc != null)
                    {
                        foreach (Category cat in doc.Settings.Categories)
                        {
                            try
                            {
                                if (cat != null && cat.Id != ElementId.InvalidElementId)
                                {
                                    if (excludedCategoryIds != null && excludedCategoryIds.Contains(cat.Id.IntOrLong()))
                                    {
                                        continue;
                                    }
                                    // Keyed by display name, so the first document to supply a
                                    // name wins. Same-named categories from later documents are
                                    // ignored.
                                    if (!candidateCategories.ContainsKey(cat.Name))
                                    {
                                        candidateCategories.Add(cat.Name, cat);
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
            }

            if (candidateCategories != null && candidateCategories.Count > 0)
            {
                // Each candidate is kept once some document holds an element of a model category
                // for it. Later documents only add names that are not found yet.
                foreach (Document doc in docs) // needed for the cases of a transparent location
                {
                    if (doc != null)
                    {
                        foreach (Category cat in candidateCategories.Values)
                        {
                            if (cat != null && !dictOutCategories.ContainsKey(cat.Name))
                            {
                                //Check if there are placed instances of the category in the project
                                var elements = new FilteredElementCollector(doc).WherePasses(new ElementCategoryFilter(cat.Id)).ToList();

                                if (elements != null)
                                {
                                    //check if the arg sent is null before comparing
                                    //otherwise will always jump out when we don't want that excluded list
                                    bool isBreakNow = false;
                                    foreach (Element element in elements)
                                    {
                                        if (element != null)
                                        {
                                            if (element.Category != null)
                                            {
                                                // Only non-type elements whose category is in the
                                                // cached model category set count as placed
                                                // instances. Annotation-only categories never reach
                                                // the output.
                                                if (element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                                {
                                                    if (!dictOutCategories.ContainsKey(element.Category.Name))
                                                    {
                                                        // A null exclusion list means nothing is excluded.
                                                        // The check is on the element's own category, which
                                                        // can differ from the candidate being scanned.
                                                        if (excludedCategoryIds == null || 
                                                            (excludedCategoryIds != null && !excludedCategoryIds.Contains(element.Category.Id.IntOrLong())))
                                                        {
                                                            // The handler may veto the category by setting
                                                            // Cancel. That ends the scan of this category in
                                                            // this document only, so another document can still
                                                            // add it.
                                                            if (CheckElementCategory != null)
                                                            {
                                                                CancelEventArgs cancel = new CancelEventArgs(false);
                                                                CheckElementCategory(element, cancel);
                                                                if (cancel.Cancel)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                            
                                                            // A rejected element only skips to the next element.
                                                            // Any later element of the same category can still
                                                            // add it.
                                                            if (CheckIfElementIsValidForCategory != null)
                                                            {
                                                                if (!CheckIfElementIsValidForCategory.Invoke(element))
                                                                {
                                                                    continue;
                                                                }
                                                            }

                                                            dictOutCategories.Add(element.Category.Name, element.Category);
                                                            elementsByCatsDic.Add(element.Category.Id.IntOrLong(), element);
                                                        }
                                                    }
                                                    // Set for the first model-category element even if
                                                    // it was excluded or already recorded, so one
                                                    // matching element ends the scan of this category.
                                                    isBreakNow = true;
                                                }
                                            }
                                        }
                                        if (isBreakNow)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dictOutCategories;
        }

        /// <summary>
        /// Choose the Revit Categories
        /// </summary>
        /// <param name="uiApp">The link to Revit API.</param>
        /// <returns></returns>
        public static Dictionary<string, Category> ChooseCategory(UIApplication uiApp, ref List<Element> allElements)
        {
            return ChooseCategory(uiApp.ActiveUIDocument.Document, ref allElements);
        }

        /// <summary>
        /// Choose the Revit Categories
        /// </summary>
        /// <param name="document">The link to Revit API.</param>
        /// <param name="allElements">List of reviewed elements which are to be provided as output</param>
        /// <returns></returns>
        public static Dictionary<string, Category> ChooseCategory(Document document, ref List<Element> allElements)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(document);

            Dictionary<string, Category> dictOutCategories = new Dictionary<string, Category>();
            // Filled with the first element found per category id but never returned.
            Dictionary<long, object> elementsByCatsDic = new Dictionary<long, object>();
            foreach (Document doc in docs)
            {
                if (doc != null)
                {
                    Categories cats = doc.Settings.Categories;
                    if (cats != null)
                    {
                        // Every category of every document is probed with its own collector. Cost
                        // grows with categories times documents.
                        foreach (Category cat in cats)
                        {
                            if (cat != null)
                            {
                                var collector = new FilteredElementCollector(doc);
                                var elements = collector.WherePasses(new ElementCategoryFilter(cat.Id)).ToList();

                                if (elements != null)
                                {
                                    //check if the arg sent is null before comparing
                                    //otherwise will always jump out when we don't want that excluded list
                                    foreach (Element element in elements)
                                    {
                                        // Reset for each element, so the loop ends at the first
                                        // element that belongs to a model category.
                                        bool isBreakNow = false;
                                        if (element != null)
                                        {
                                            if (element.Category != null)
                                            {
                                                if (element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                                {
                                                    if (!dictOutCategories.ContainsKey(element.Category.Name))
                                                    {
                                                        dictOutCategories.Add(element.Category.Name, element.Category);
                                                        elementsByCatsDic.Add(element.Category.Id.IntOrLong(), element);
                                                        // allElements must be non-null. It gets one
                                                        // representative element per newly found category
                                                        // name, in discovery order.
                                                        allElements.Add(element);
                                                    }
                                                    isBreakNow = true;
                                                }
                                            }
                                        }
                                        if (isBreakNow)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            return dictOutCategories;
        }

        /// <summary>
        /// Check if the element is of a suitable category based on the set of categories
        /// </summary>
        /// <param name="element">The family element that is to be checked</param>
        /// <param name="categories">The set of categories against which to check</param>
        /// <returns>
        /// Returns true if its the element is of valid category or false if its not of valid 
        /// category
        /// </returns>
        public static bool IsElementOfModelCategory(Element element, Categories categories)
        {
            if (element.Category != null)
            {
                if (element is ElementType)
                {
                    return false;
                }
                // Membership is decided by the id set cached in GetModelCategories, not by the
                // categories passed in here once that cache exists.
                return GetModelCategories(categories).Keys.Contains(element.Category.Id.IntOrLong());
            }
            return false;
        }

        /// <summary>
        /// Category ids counted as model categories even when they fail the bound-parameter and
        /// subcategory test in GetModelCategories. Some of them also appear in
        /// analyticalCategoryIds.
        /// </summary>
        public static readonly long[] additionalCategoryIds = new long[] {
                                                                                        -2003200L,
                                                                                        -2005301L,
                                                                                        -2000340L,
                                                                                        -2001370L,
                                                                                        -2000051L,
                                                                                        -2000560L,
                                                                                        -2000160L,
                                                                                        -2003600L,
                                                                                        -2005204L,
                                                                                        -2005210L,
                                                                                        -2005200L,
                                                                                        -2003100L,
                                                                                        -2000267L,
                                                                                        -2008043L,
                                                                                        -2000220L,
                                                                                    };
        /// <summary>
        /// Cached across all calls and all documents. The first call fills it from whatever
        /// Categories it gets, and later calls return that same dictionary without reading their
        /// argument. Anything that changes the categories after the first call is not seen.
        /// </summary>
        private static Dictionary<long, string> _modelCategoryIds = null;
        public static Dictionary<long, string> GetModelCategories(Categories cats)
        {
            if (_modelCategoryIds == null)
            {
                _modelCategoryIds = new Dictionary<long, string>();

                foreach (Category cat in cats)
                {
                    // && binds tighter than ||, so a category qualifies when it allows bound
                    // parameters and can take subcategories together, or when its id is in
                    // additionalCategoryIds on its own.
                    if (cat.AllowsBoundParameters && cat.CanAddSubcategory || additionalCategoryIds.Contains(cat.Id.IntOrLong()))
                    {
                        _modelCategoryIds.Add(cat.Id.IntOrLong(), cat.Name);
                    }
                }
            }
            return _modelCategoryIds;
        }

        /// <summary>
        /// Ids sent to the analytical group by GetGroupedAvailableCategories before the
        /// bound-parameter split is tried. Contains is a linear scan, and a repeated entry has no
        /// effect on the result.
        /// </summary>
        public static readonly long[] analyticalCategoryIds = new long[] {-2009630L,
                                                                                       -2009632L,
                                                                                       -2009644L,
                                                                                       -2009631L,
                                                                                       -2009633L,
                                                                                       -2009635L,
                                                                                       -2009634L,
                                                                                       -2009636L,
                                                                                       -2009637L,
                                                                                       -2009635L,
                                                                                       -2009639L,
                                                                                       -2009643L,
                                                                                       -2009641L,
                                                                                       -2009642L,
                                                                                       -2009640L,
                                                                                       -2005301L,
                                                                                       -2005204L,
                                                                                       -2005207L,
                                                                                       -2005206L,
                                                                                       -2005205L,
                                                                                       -2005210L,
                                                                                       -2005216L,
                                                                                       -2005211L,
                                                                                       -2005212L,
                                                                                       -2005215L,
                                                                                       -2005218L,
                                                                                       -2005214L,
                                                                                       -2005217L,
                                                                                       -2005213L,
                                                                                       -2005200L,
                                                                                       -2005203L,
                                                                                       -2005202L,
                                                                                       -2005201L,
                                                                                       -2009645L,
                                                                                       -2009648L,

                                                                };

        /// <summary>
        /// This function removes any duplicate or non-revit categories which do not support the property binding
        /// upgrade support for version 2022,2023 added at IC12_0015
        /// </summary>
        /// <param name="categoriesList">list of provided revit categories</param>
        /// <returns>list of revit catgories</returns>
        public static List<Category> FilterOutCategoriesWHichDoNotAllowBounding(List<Category> categoriesList)
        {
            List<Category> verifiedCategories = new List<Category>();
            try
            {
                if (categoriesList != null && categoriesList.Count > 0)
                {
                    // Distinct compares Category references, so two distinct objects for the same
                    // category both stay.
                    verifiedCategories = categoriesList
                                                .Where(c => c.AllowsBoundParameters).Distinct().ToList();
                }
            }
            catch
            { }
            return verifiedCategories;
        }

        /// <summary>
        /// This function returns a provided built-in category's revit name. If an error occurs it returns a default value
        /// </summary>
        /// <param name="doc">a revit document which will be used for seeking the categpry name</param>
        /// <param name="builtInCategory">built-in revit category</param>
        /// <param name="defaultValue">a default value to return in case an error occurs</param>
        /// <returns>revit name of the provided category or a default value</returns>
        public static string GetCategoryName(Document doc, BuiltInCategory builtInCategory, string defaultValue)
        {
            try
            {
                Category cat = GetCategory(doc, builtInCategory);
                // A blank or whitespace name falls back to defaultValue just like a missing
                // category.
                if(!string.IsNullOrWhiteSpace(cat?.Name))
                { return cat.Name; }
            }
            catch
            {
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the available annotation categories.
        /// </summary>
        /// <param name="doc">Document containing Revit specific functions for document access, element creation, etc.</param>
        /// <returns></returns>
        public static List<Category> GetAnnotationCategories(Document doc)
        {
            List<Category> annotationCategories = new List<Category>();
            try
            {
                // A failure partway keeps the annotation categories gathered so far.
                foreach (Category cat in doc.Settings.Categories)
                {
                    if (cat.CategoryType == CategoryType.Annotation)
                    {
                        annotationCategories.Add(cat);
                    }
                }

            }
            catch
            {
            }
            return annotationCategories;
        }

        /// <summary>
        /// This function checks the validity of a provided element whether it is a part of any category or whether it was created during a phase
        /// </summary>
        /// <param name="element">a revit element to use for checking which whether it is a part of any category or whether it was created during a phase</param>
        /// <returns></returns>
        public static bool IsValidElement(Element element)
        {
            try
            {
                if (element != null)
                {
                    // The values are read only to see whether the access throws. An element whose
                    // Category or CreatedPhaseId cannot be read gives false.
                    var elem = element.Category;
                    var elem2 = element.CreatedPhaseId;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// This function returns all built-in categories from a revit document
        /// </summary>
        /// <param name="doc">a revit document</param>
        /// <returns></returns>
        public static IEnumerable<BuiltInCategory> GetAllCategories(Document doc)
        {
            // Lazy: the categories are read only while the caller enumerates, so doc must still be
            // usable then.
            foreach (Category item in doc.Settings.Categories)
            {
                // Only model categories are yielded. A non-built-in id comes through as its raw
                // value, because GetBuiltInCategory does not validate.
                if (item != null && item.IsModelElementCategory())
                    yield return GetBuiltInCategory(item);
            }
        }
    }


}
