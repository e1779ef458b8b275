/*
 * Builds the contents of this control's tree view from ElementsDictionary, which pairs each
 * element with a list of elements linked to it. Two grouping paths produce the same nested shape:
 * space id, then category id, then element, then its list. The direct path keeps each key element
 * with its own list. The clash path inverts the pairs, so each listed element becomes the parent
 * of the keys that listed it, grouped by the key's space. CreateTree turns that shape into root,
 * space, category, element and child nodes, and records in _treeRows the data row behind each
 * element node; a flat variant writes key and child nodes straight into the view. A per-element
 * space id in elementSpaceDictionary can override the detected space before grouping.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Mui;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// BidBrowser control class
    /// </summary>
    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Создание дерева элементов по составленному критерию делентификации элементов
        /// </summary>
        private void CreateTreeByDocumentCategoryClashElementElement()
        {
            #region Составление критерия делентификации элементов: идент. помещения к которому он приндлежит + эземлпяра катеогрии
            
            // Nested result: space id, then category id, then the parent element and the elements
            // grouped under it. It is null when no key element could be placed in a space.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory = 
                FillElementsDictionaryWithSpatialeCategoryClashDependence();

            #endregion 

            // When the result is null or empty, CreateTree is not called, so the view keeps
            // whatever nodes and _treeRows it already had.
            if (ElementsDictionaryCategory != null && ElementsDictionaryCategory.Count>0)
            {
                CreateTree(ElementsDictionaryCategory);
            }
        }


        /// <summary>
        /// Создание критерия делентификации элементов: идент. помещения к которому он приндлежит + эземлпяра катеогрии
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryClashDependence()
        {
            #region Соствление словаря уникальных элементов без группировки - несвязанных по спатиал элементу
            
            // Maps integer id to element for every key and every listed element that takes part in
            // a pair with a non-empty list. FillElementsDictionaryWithSpatialeCategoryDependence
            // later resolves ids back to elements through this map. When an id repeats, the first
            // element seen is kept.
            Dictionary<int, Element> elementsOutGrouping = new Dictionary<int, Element>();

            foreach (KeyValuePair<Element, List<Element>> kvp in ElementsDictionary)
            {
                try
                {
                    // Keys whose list is null or empty are left out entirely. An exception on a
                    // key skips that whole pair through the empty catch.
                    if (kvp.Key.Id != null && (kvp.Value != null && kvp.Value.Count > 0))
                    {
                        if (!elementsOutGrouping.ContainsKey(kvp.Key.Id.IntegerValue))
                        {
                            elementsOutGrouping.Add(kvp.Key.Id.IntegerValue, kvp.Key);
                        }

                        foreach (Element elItem in kvp.Value)
                        {
                            // A failing item is skipped on its own; the rest of the list is still
                            // collected.
                            try
                            {
                                if (!elementsOutGrouping.ContainsKey(elItem.Id.IntegerValue))
                                {
                                    elementsOutGrouping.Add(elItem.Id.IntegerValue, elItem);
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }
            }

            #endregion

            #region Составление словаря Idэлемента - Idкоторые с ним задели

            Dictionary<int, List<int>> elementItemDependenceDictionary = new Dictionary<int, List<int>>();
            foreach (KeyValuePair<Element, List<Element>> kvp in ElementsDictionary)
            {
                try
                {
                    if (kvp.Key.Id != null && (kvp.Value != null && kvp.Value.Count > 0))
                    {
                        foreach (Element elItem in kvp.Value)
                        {
                            try
                            {                              
                                if (!elementItemDependenceDictionary.ContainsKey(elItem.Id.IntegerValue))
                                {
                                    elementItemDependenceDictionary.Add(elItem.Id.IntegerValue, new List<int>() { kvp.Key.Id.IntegerValue });
                                }
                                else
                                {
                                    elementItemDependenceDictionary[elItem.Id.IntegerValue].Add(kvp.Key.Id.IntegerValue);
                                }

                            }
                            catch
                            { }
                        }

                    }
                }
                catch
                { }
            }

            #endregion

            #region Группировка родительских элементов в зависимости от спатиал элемента - ItemId->MatherIdsList, SpaceGroupItem->MatherIdsList

            // Inverted grouping per space: space id, then listed element id, then the ids of the
            // key elements that listed it. Example: key 10 lists [20, 30] and key 11 lists [20],
            // both in space 5; the result is 5 -> {20: [10, 11], 30: [10]}.
            Dictionary<int, Dictionary<int, List<int>>> spaceElementDependenceDictionary = new Dictionary<int, Dictionary<int, List<int>>>();

            foreach (KeyValuePair<Element, List<Element>> kvp in ElementsDictionary)
            {
                try
                {
                    if (kvp.Key.Id != null && (kvp.Value != null && kvp.Value.Count > 0))
                    {
                        // The space comes from ElementInfoCS.GetSpatialElement first. An entry in
                        // elementSpaceDictionary for the key id replaces it, so that dictionary
                        // wins whenever it holds the key.
                        SpatialElement elementSpace = ElementInfoCS.GetSpatialElement(kvp.Key, false);

                        if(elementSpaceDictionary!= null  && elementSpaceDictionary.Count>0 && elementSpaceDictionary.ContainsKey(kvp.Key.Id.IntegerValue))
                        {
                            try
                            {
                                // The override is resolved in the key's own document. If the
                                // stored id does not resolve to a SpatialElement, the as-cast
                                // yields null and the pair is dropped below. If the lookup throws,
                                // the first detected space stays in place.
                                elementSpace = ElementInfoCS.GetElement(kvp.Key.Document, elementSpaceDictionary[kvp.Key.Id.IntegerValue])  as SpatialElement;
                            }
                            catch
                            { }
                        }

                        // Pairs with no space are dropped on this path; there is no fallback to
                        // emptySpatialElementId as in the direct grouping.
                        if (elementSpace != null)
                        {
                            // Each listed element is filed under the key's space, not under a
                            // space of its own.
                            int idSpace = elementSpace.Id.IntegerValue;

                            foreach (Element elItem in kvp.Value)
                            {
                                try
                                {
                                    // The space entry is created lazily on the first listed
                                    // element, so a space never maps to an empty dictionary here.
                                    if (!spaceElementDependenceDictionary.ContainsKey(idSpace))
                                    {
                                        spaceElementDependenceDictionary.Add(idSpace, new Dictionary<int, List<int>>());
                                    }

                                    if (!spaceElementDependenceDictionary[idSpace].ContainsKey(elItem.Id.IntegerValue))
                                    {
                                        spaceElementDependenceDictionary[idSpace].Add(elItem.Id.IntegerValue, new List<int>() { kvp.Key.Id.IntegerValue });
                                    }
                                    else
                                    {
                                        // A listed element named by several keys in the same space
                                        // collects all their ids. A key that lists the same
                                        // element twice adds its id twice.
                                        spaceElementDependenceDictionary[idSpace][elItem.Id.IntegerValue].Add(kvp.Key.Id.IntegerValue);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                catch
                { }
            }

            #endregion
            
            // The dictionary was created above, so this reduces to an emptiness check. An empty
            // grouping returns null rather than an empty dictionary.
            if (spaceElementDependenceDictionary != null && spaceElementDependenceDictionary.Count > 0)
            {
                // Passes the per-space inversion together with the id map from the first pass,
                // which turns the ids back into elements.
                Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory =
                    FillElementsDictionaryWithSpatialeCategoryDependence(spaceElementDependenceDictionary, elementsOutGrouping);

                return ElementsDictionaryCategory;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Заполняет критерий делентификации элементов - помещение - категория элемента - экземпляр элемента
        /// </summary>
        /// <param name="spaceElementElements">MatherIdsDependence</param>
        /// <param name="idElementDict">Collection</param>
        /// <returns>SpaceGroup -> Category -> Element -> DependedElements</returns>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<int, Dictionary<int, List<int>>> spaceElementElements, Dictionary<int, Element> idElementDict)
        {

            #region Инициализация возвращаемого значения

            // Built fresh on each call and returned even when empty, so callers get an empty
            // dictionary, not null, when either input is null or empty.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory =
                new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();

            #endregion

            if (spaceElementElements != null && spaceElementElements.Count > 0 && idElementDict != null && idElementDict.Count > 0)
            {
                foreach (KeyValuePair<int, Dictionary<int, List<int>>> spaceElementElementsItem in spaceElementElements)
                {
                    // Each space is processed under its own try, so a failure inside one space
                    // leaves the other spaces intact.
                    try
                    {
                        if (spaceElementElementsItem.Value != null && spaceElementElementsItem.Value.Count > 0)
                        {
                            #region Инициализация ключа помещения и его значений в возвращаемом словаре

                            int idSpace = spaceElementElementsItem.Key;

                            // The space key is added before any of its entries is checked, so a
                            // space whose entries all fail still appears with an empty category
                            // map. CreateTree does not attach such a space because none of its
                            // entries qualifies.
                            if (!ElementsDictionaryCategory.ContainsKey(idSpace))
                            {
                                ElementsDictionaryCategory.Add(idSpace, new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }

                            #endregion

                            foreach (KeyValuePair<int, List<int>> spaceElementElementsItemList in spaceElementElementsItem.Value)
                            {
                                try
                                {
                                    if (spaceElementElementsItemList.Value != null && spaceElementElementsItemList.Value.Count > 0)
                                    {
                                        #region Инициализация ключа категории и его значений в возвращаемом словаре

                                        // The category comes from the listed (parent) element, not
                                        // from the keys that named it. A missing id in
                                        // idElementDict, or a null Category, throws before
                                        // anything is added for this entry, and the catch skips
                                        // it.
                                        int idCategory = idElementDict[spaceElementElementsItemList.Key].Category.Id.IntegerValue;

                                        if (!ElementsDictionaryCategory[idSpace].ContainsKey(idCategory))
                                        {
                                            ElementsDictionaryCategory[idSpace].Add(idCategory, new Dictionary<Element, List<Element>>());
                                        }

                                        #endregion

                                        #region Получение зависимого списка

                                        // Resolves each key id back to an element through
                                        // idElementDict. Continuing the example, 20 in space 5
                                        // becomes el20 -> [el10, el11] under el20's category.
                                        List<Element> dependedListOfElementsByCategory = new List<Element>();

                                        foreach (int itemListKey in spaceElementElementsItemList.Value)
                                        {
                                            // An id missing from the map throws here, after the
                                            // category slot was created, so that slot can stay
                                            // empty.
                                            dependedListOfElementsByCategory.Add(idElementDict[itemListKey]);
                                        }

                                        #endregion

                                        #region Сохранение значений в возвращаемом значении 

                                        // Within one space each parent id is visited once. The
                                        // else branch joins the lists only when an equal Element
                                        // key is already present under that category.
                                        if (!ElementsDictionaryCategory[idSpace][idCategory].ContainsKey(idElementDict[spaceElementElementsItemList.Key]))
                                        {
                                            ElementsDictionaryCategory[idSpace][idCategory].Add(idElementDict[spaceElementElementsItemList.Key], dependedListOfElementsByCategory);
                                        }
                                        else
                                        {
                                            ElementsDictionaryCategory[idSpace][idCategory][idElementDict[spaceElementElementsItemList.Key]].AddRange(dependedListOfElementsByCategory);
                                        }

                                        #endregion
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                    catch
                    { }
                }
            }

            // The shape matches the direct overload's result, so both paths feed the same
            // CreateTree.
            return ElementsDictionaryCategory;
        }


        /// <summary>
        /// Создание дерева элементов
        /// </summary>
        private void CreateTreeByDocumentCategoryElementDependence()
        {
            #region Составление критерия делентификации элементов: идент. помещения к которому он приндлежит + эземлпяра катеогрии

            // Direct grouping: each key element keeps its own list under its own space and
            // category, with no inversion.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory = 
                FillElementsDictionaryWithSpatialeCategoryDependence(ElementsDictionary);

            #endregion

            // As in the clash path, an empty grouping leaves the current tree untouched.
            if (ElementsDictionaryCategory != null && ElementsDictionaryCategory.Count > 0)
            {
                CreateTree(ElementsDictionaryCategory);
            }
        }


        /// <summary>
        /// Заполняет критерий делентификации элементов - помещение - категория элемента - экземпляр элемента
        /// </summary>
        /// <param name="elementsDictionary">ElementsDictionary<ClashElement, ListOfClasElements></param>
        /// <returns>SpaceGroup -> Category -> Element -> DependedElements </returns>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<Element, List<Element>> elementsDictionary)
        {
            #region Инициализация возвращаемого значения

            // Always returned, possibly empty, never null.
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory = 
                new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();
            #endregion

            if(elementsDictionary!= null && elementsDictionary.Count>0)
            {
                foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
                {
                    try
                    {
                        // The casts to object make the Category check a plain reference
                        // comparison, bypassing any overloaded equality operator. Elements without
                        // a category are skipped, because the category id is the second grouping
                        // level.
                        if(kvp.Key.Id!= null && (object)kvp.Key.Category!= null && kvp.Key.Category.Id!= null)
                        {
                            SpatialElement spatialElementItem = ElementInfoCS.GetSpatialElement(kvp.Key, false);

                            // Elements with no space fall into the emptySpatialElementId bucket
                            // instead of being dropped. CreateTree accepts that id as a space with
                            // no element behind it.
                            int idSpaceElement = emptySpatialElementId;

                            if (spatialElementItem != null)
                            {
                                idSpaceElement = spatialElementItem.Id.IntegerValue;
                            }

                            // A matching entry in elementSpaceDictionary overrides the detected
                            // id, including the empty bucket. The override is taken by id alone;
                            // only CreateTree later checks that it resolves to a SpatialElement.
                            if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(kvp.Key.Id.IntegerValue))
                            {
                                try
                                {
                                    idSpaceElement = elementSpaceDictionary[kvp.Key.Id.IntegerValue];
                                }
                                catch
                                { }
                            }

                            int idCategory = kvp.Key.Category.Id.IntegerValue;

                            if (!ElementsDictionaryCategory.ContainsKey(idSpaceElement))
                            {
                                ElementsDictionaryCategory.Add(idSpaceElement, new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }

                            if (!ElementsDictionaryCategory[idSpaceElement].ContainsKey(idCategory))
                            {
                                ElementsDictionaryCategory[idSpaceElement].Add(idCategory, new Dictionary<Element, List<Element>>());
                            }

                            // A repeated key keeps only its first list; later lists are not
                            // merged, unlike in the clash path. Pairs with empty lists are stored
                            // too, and CreateTree filters them out. The list reference is stored
                            // as is, so the grouping shares lists with ElementsDictionary.
                            if (!ElementsDictionaryCategory[idSpaceElement][idCategory].ContainsKey(kvp.Key))
                            {
                                ElementsDictionaryCategory[idSpaceElement][idCategory].Add(kvp.Key, kvp.Value);
                            }

                        }
                    }
                    catch
                    { }
                }
            }

            return ElementsDictionaryCategory;
        }



        /// <summary>
        /// Создание дерева элементов по составленному критерию делентификации элементов
        /// </summary>
        private void CreateTreeByElementDependence()
        {
            // Flat view: one top-level node per key element and one child per listed element.
            // Nodes are appended to the existing top level; unlike CreateTree, neither treeView
            // nor _treeRows is cleared first.
            foreach (KeyValuePair<Element, List<Element>> kvp in ElementsDictionary)
            {
                if ((object)kvp.Key != null && kvp.Key.Id!= null)
                {
                    // A key without a data row from GetDataRowByElementId gets no node, and its
                    // listed elements are not shown either.
                    DataRow dataRow = GetDataRowByElementId(kvp.Key.Id.IntegerValue);

                    if (dataRow != null)
                    {
                        string familyName = string.Empty;
                        string typeName = string.Empty;
                        string categoryName = string.Empty;
                        Space spaceElement = null;
                        ElementInfoCS.GetFamilyAndTypeInfo(kvp.Key, ref familyName, ref typeName, ref categoryName, ref spaceElement);

                        // The label is the category name followed by ";  ID : " and the integer
                        // id, so an element with id 12345 ends in ";  ID : 12345".
                        TreeNode treeNodeItem = treeView.Nodes.Add(categoryName + ";  ID : " + kvp.Key.Id.IntegerValue.ToString());

                        // A freshly created node is not yet a key in _treeRows, so a new list is
                        // created here and receives this one row.
                        if (!_treeRows.ContainsKey(treeNodeItem))
                        {
                            _treeRows.Add(treeNodeItem, new List<DataRow>());
                        }

                        _treeRows[treeNodeItem].Add(dataRow);

                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            // Red marks a key with at least one listed element, whether or not any
                            // child node ends up being added.
                            treeNodeItem.ForeColor = System.Drawing.Color.Red;

                            foreach (Element elItem in kvp.Value)
                            {
                                // Self-references are skipped, so a key never appears as its own
                                // child. Children without a data row are also left out.
                                if ((object)elItem != null && elItem.Id!= null && elItem.Id.IntegerValue != kvp.Key.Id.IntegerValue)
                                {
                                    DataRow elDataRow = GetDataRowByElementId(elItem.Id.IntegerValue);

                                    if (elDataRow != null)
                                    {
                                        string elFamilyName = string.Empty;
                                        string elTypeName = string.Empty;
                                        string elCategoryName = string.Empty;
                                        Space elSpaceElement = null;
                                        ElementInfoCS.GetFamilyAndTypeInfo(elItem, ref elFamilyName, ref elTypeName, ref elCategoryName, ref elSpaceElement);

                                        TreeNode elTreeNodeItem = new TreeNode(elCategoryName + ";  ID : " + elItem.Id.IntegerValue.ToString());
                                        // Children sit one level below the key node, labelled in
                                        // the same category-and-id format.
                                        treeNodeItem.Nodes.Add(elTreeNodeItem);

                                        if (!_treeRows.ContainsKey(elTreeNodeItem))
                                        {
                                            _treeRows.Add(elTreeNodeItem, new List<DataRow>());
                                        }

                                        _treeRows[elTreeNodeItem].Add(elDataRow);

                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Create Tree
        /// </summary>
        /// <param name="ElementsDictionaryCategory">Dictionary<Space.idElement, Dictionary<Category.idCategory, Dictionary<Element, List<Element>>>></param>
        private void CreateTree(Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory)
        {
            #region Инициализация редактора

            // Both the row map and the view are reset, so the tree reflects only this call's
            // grouping, and treeView.Nodes[0] below is this root.
            _treeRows.Clear();


            treeView.Nodes.Clear();

            TreeNode treeNodeRoot = null;

            // The root shows the project name when it is available and non-empty; otherwise it
            // shows a localized caption.
            if ((object)_uidoc != null && (object)_uidoc.Document != null && (object)_uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
            {
                treeNodeRoot = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                treeNodeRoot = treeView.Nodes.Add(Mui.Localization.GetString("globalCaptionDocument"));
            }

            Categories catetories = _document.Settings.Categories;

            foreach (KeyValuePair<int, Dictionary<int, Dictionary<Element, List<Element>>>> keyValuePair in ElementsDictionaryCategory)
            {
                // Each space id is resolved in _document before deciding whether the space is
                // shown.
                Element element = ElementInfoCS.GetElement(_document, keyValuePair.Key);

                // && binds tighter than ||, so this reads as (a resolved SpatialElement) or (no
                // element and the empty-space id). Any other space id is dropped with all its
                // content.
                if ((object)element != null && ((object)element) is SpatialElement ||
                    ((object)element == null && keyValuePair.Key == emptySpatialElementId))
                {
                    // Set once any element entry under this space qualifies; it decides whether
                    // the space node is attached to the root.
                    bool containsValues = false;

                    TreeNode treeNodeSpaceElement = null;

                    if ((object)element != null)
                    {
                        // Fallback caption, used when the space has no non-empty ROOM_NAME value.
                        string nameSpace = Tallenex.Revit.LE.Extentions.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");
                        Parameter parameterItem = element.get_Parameter(BuiltInParameter.ROOM_NAME);

                        if ((object)parameterItem != null && parameterItem.HasValue)
                        {
                            string parameterItemString = parameterItem.AsString();

                            if (!string.IsNullOrEmpty(parameterItemString))
                            {
                                nameSpace = parameterItemString;
                            }
                        }

                        // The label joins the space's category name, the ROOM_NAME parameter's
                        // definition name and the room name, as "Category Definition : Name".
                        treeNodeSpaceElement = new TreeNode(element.Category.Name + " " + parameterItem.Definition.Name + " : " + nameSpace);
                    }
                    else
                    {
                        // The empty-space bucket gets the fallback caption alone.
                        treeNodeSpaceElement = new TreeNode(Tallenex.Revit.LE.Extentions.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                    }

                    TreeNode treeNodeCategoryItem = null;

                    foreach (KeyValuePair<int, Dictionary<Element, List<Element>>> catKeyValuePair in keyValuePair.Value)
                    {
                        // Per-category flag; the category node is attached to the space only if
                        // this turns true.
                        bool categoryContainsValues = false;

                        // The integer category id is cast to BuiltInCategory to index the
                        // document's category settings.
                        Category cat = catetories[(BuiltInCategory)catKeyValuePair.Key];

                        // When the settings give no category, its elements are skipped, and with
                        // categoryContainsValues still false nothing is attached.
                        if ((object)cat != null)
                        {
                            string nameCat = Tallenex.Revit.LE.Extentions.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");

                            if (!string.IsNullOrEmpty(cat.Name))
                            {
                                nameCat = cat.Name;
                            }

                            // A new node for each category; it is attached only after all its
                            // elements have been processed.
                            treeNodeCategoryItem = new TreeNode(nameCat);

                            foreach (KeyValuePair<Element, List<Element>> elementKeyValuePair in catKeyValuePair.Value)
                            {
                                // Entries with an invalid id or an empty list do not count. The
                                // flags are set before the row lookup, so a category node can be
                                // attached with no children when none of its elements has a data
                                // row.
                                if ((object)elementKeyValuePair.Key != null && elementKeyValuePair.Key.Id != ElementId.InvalidElementId
                                    && elementKeyValuePair.Value != null && elementKeyValuePair.Value.Count > 0)
                                {
                                    containsValues = true;
                                    categoryContainsValues = true;

                                    DataRow dataRow = GetDataRowByElementId(elementKeyValuePair.Key.Id.IntegerValue);

                                    if (dataRow != null)
                                    {
                                        string familyName = string.Empty;
                                        string typeName = string.Empty;
                                        string categoryName = string.Empty;
                                        Space spaceElement = null;
                                        ElementInfoCS.GetFamilyAndTypeInfo(elementKeyValuePair.Key, ref familyName, ref typeName, ref categoryName, ref spaceElement);

                                        TreeNode treeNodeItem = new TreeNode(categoryName + ";  ID : " + elementKeyValuePair.Key.Id.IntegerValue.ToString());
                                        treeNodeCategoryItem.Nodes.Add(treeNodeItem);

                                        if (!_treeRows.ContainsKey(treeNodeItem))
                                        {
                                            _treeRows.Add(treeNodeItem, new List<DataRow>());
                                        }

                                        _treeRows[treeNodeItem].Add(dataRow);

                                        if (keyValuePair.Value != null && keyValuePair.Value.Count > 0)
                                        {
                                            // Entries that reach this point have a non-empty list,
                                            // so their nodes are shown red.
                                            treeNodeItem.ForeColor = System.Drawing.Color.Red;

                                            foreach (Element elItem in elementKeyValuePair.Value)
                                            {
                                                // Children exclude the element itself and invalid
                                                // ids; dataRow is reused to hold each child's row.
                                                if ((object)elItem != null && elItem.Id != ElementId.InvalidElementId
                                                    && elItem.Id.IntegerValue != elementKeyValuePair.Key.Id.IntegerValue)
                                                {
                                                    dataRow = GetDataRowByElementId(elItem.Id.IntegerValue);

                                                    if (dataRow != null)
                                                    {
                                                        string elFamilyName = string.Empty;
                                                        string elTypeName = string.Empty;
                                                        string elCategoryName = string.Empty;
                                                        Space elSpaceElement = null;
                                                        ElementInfoCS.GetFamilyAndTypeInfo(elItem, ref elFamilyName, ref elTypeName, ref elCategoryName, ref elSpaceElement);

                                                        // Children use the same label format as their
                                                        // parent: category name, ";  ID : " and the id.
                                                        TreeNode elTreeNodeItem = new TreeNode(elCategoryName + ";  ID : " + elItem.Id.IntegerValue.ToString());
                                                        treeNodeItem.Nodes.Add(elTreeNodeItem);

                                                        if (!_treeRows.ContainsKey(elTreeNodeItem))
                                                        {
                                                            _treeRows.Add(elTreeNodeItem, new List<DataRow>());
                                                        }

                                                        _treeRows[elTreeNodeItem].Add(dataRow);

                                                    }
                                                }
                                            }
                                        }
                                    }



                                }
                            }
                        }

                        // categoryContainsValues belongs to this category, so only a category node
                        // with a qualifying entry is attached. containsValues belongs to the space,
                        // and the space node below is attached only if some entry qualified.
                        if (categoryContainsValues)
                        {
                            treeNodeSpaceElement.Nodes.Add(treeNodeCategoryItem);
                        }
                    }

                    if (containsValues)
                    {
                        treeNodeRoot.Nodes.Add(treeNodeSpaceElement);
                    }
                }
            }
            #endregion

            #region Дерево раскрывается на автомате

            // Expands the root, every space node and every category node, so element nodes are
            // visible while their own children stay collapsed. The root is then selected.
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                treeView.Nodes[0].Expand();

                if (treeView.Nodes[0].Nodes != null && treeView.Nodes[0].Nodes.Count > 0)
                {
                    foreach (TreeNode treeNodeIte1m in treeView.Nodes[0].Nodes)
                    {
                        treeNodeIte1m.Expand();

                        if (treeNodeIte1m.Nodes != null && treeNodeIte1m.Nodes.Count > 0)
                        {
                            foreach (TreeNode treeNodeItem in treeNodeIte1m.Nodes)
                            {
                                treeNodeItem.Expand();
                            }
                        }
                    }
                }

                treeView.SelectedNode = treeView.Nodes[0];
            }

            #endregion

        }

        #region Windows.Forms Containers Tallenex.Mui.Localization

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="disposing">True if this object is being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // The container of components is released only when disposing is true; base.Dispose
            // runs in both cases.
            if (disposing && (components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

    }

}
