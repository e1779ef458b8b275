/*
 * Declares the control's public events and properties, and builds its tree view from element
 * dependence data. Element-to-related-elements dictionaries are regrouped by spatial element id
 * and category id into a three-level dictionary. CreateTree turns that into root, space, category,
 * element and related-element nodes, while CreateTreeByElementDependence instead adds a flat
 * element and related-element tree. Every element node is recorded in _treeRows against the
 * DataRow that GetDataRowByElementId finds for it, so elements without a row get no node.
 * CreateTree clears _treeRows and the tree before building; the flat builder appends to whatever
 * is already there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;

using Tallenex.Revit.LorroZo.Common.Data.Filters;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Handler shape for SetRowFilterEvent: subscribers receive a list of arbitrary objects.
        /// </summary>
        public delegate void ListOfObjectsEventHandler(List<object> listOfObjects);
        /// <summary>
        /// The sort string is passed by ref so handlers can replace it; with several subscribers,
        /// each one sees the value left by the previous one.
        /// </summary>
        public delegate void SortDataEventHandler(ref string sort);

        #region Events

        /// <summary>
        /// Each event uses explicit accessors that combine or remove the handler on a private
        /// delegate field, so subscribers are kept in that field; removing a handler that was never
        /// added leaves the field unchanged.
        /// </summary>
        public event EventHandler DataSourceChanged
        {
            add { bgo += value; }
            remove { bgo -= value; }
        }
        public event EventHandler TreeAfterSelect
        {
            add { bgp += value; }
            remove { bgp -= value; }
        }
        public event EventHandler DataUpdate
        {
            add { bgq += value; }
            remove { bgq -= value; }
        }
        /// <summary>
        /// Unlike the other events, this one uses the ADO.NET row-change signature, so handlers get
        /// the affected DataRow and its action.
        /// </summary>
        public event DataRowChangeEventHandler RowDeleted
        {
            add { bgr += value; }
            remove { bgr -= value; }
        }
        public event EventHandler BeforeSelectColumns
        {
            add { bgs += value; }
            remove { bgs -= value; }
        }
        public event EventHandler AfterSelectColumns
        {
            add { bgt += value; }
            remove { bgt -= value; }
        }
        public event EventHandler RowCountChanged
        {
            add { bgu += value; }
            remove { bgu -= value; }
        }
        public event EventHandler AfterDeletedAllOfSelected
        {
            add { bgv += value; }
            remove { bgv -= value; }
        }
        public event EventHandler BeforeDelete
        {
            add { bgw += value; }
            remove { bgw -= value; }
        }
        public event EventHandler AfterDelete
        {
            add { bgx += value; }
            remove { bgx -= value; }
        }

        #endregion Events

        #region Delegates
        /// <summary>
        /// Custom-signature events are kept in their own region, with the same accessor pattern as
        /// the standard events above.
        /// </summary>
        public event ListOfObjectsEventHandler SetRowFilterEvent
        {
            add { bgy += value; }
            remove { bgy -= value; }
        }
        public event SortDataEventHandler SortDataEvent
        {
            add { bgz += value; }
            remove { bgz -= value; }
        }
        #endregion Delegates

        #region Public Properties

        /// <summary>
        /// Plain pass-through to _commandData; nothing else is updated when it is set.
        /// </summary>
        public Autodesk.Revit.UI.ExternalCommandData CommandData
        {
            get { return this._commandData; }
            set { this._commandData = value; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds space id → category id → element → related elements from id-only data, resolving
        /// every id through idElementDict. Returns an empty dictionary when either input is null or
        /// empty. A space entry is created as soon as its inner dictionary is non-empty, even if
        /// all of its inner pairs later fail.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<int, Dictionary<int, List<int>>> spaceElementElements, Dictionary<int, Autodesk.Revit.DB.Element> idElementDict)
        {
            Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> elementsDictionary =
                        new Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>>();

            if (spaceElementElements != null && spaceElementElements.Count > 0 && idElementDict != null && idElementDict.Count > 0)
            {
                foreach (KeyValuePair<int, Dictionary<int, List<int>>> keyValuePair in spaceElementElements)
                {
                    //This key is Spatial Element Id (System.Int32)
                    //This value Dictionary<int, List<int>>
                    //    This key is Category Id, without Linked element ( System.Int32).This value List<int> each "id" is Linked element Id. Or if there are no Linked element, then One element
                    try
                    {
                        if (keyValuePair.Value != null)
                        {
                            if (keyValuePair.Value.Count > 0)
                            {
                                // Outer keys pass through unchanged as the first-level key of the
                                // result.
                                int spaceElementId = keyValuePair.Key;

                                if (!elementsDictionary.ContainsKey(spaceElementId))
                                {
                                    elementsDictionary.Add(spaceElementId, new Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>());
                                }

                                foreach (var valuePair in keyValuePair.Value)
                                {
                                    // Any failure here, such as an id missing from idElementDict
                                    // or a null Category, skips only this inner pair. A category
                                    // entry already created for it stays behind, possibly empty.
                                    try
                                    {
                                        if (valuePair.Value != null)
                                        {
                                            if (valuePair.Value.Count > 0)
                                            {
                                                // The inner key is resolved as an element id in
                                                // idElementDict, and that element's category id
                                                // becomes the second-level key.
                                                int category_Id = idElementDict[valuePair.Key].Category.Id.IntegerValue;

                                                if (!elementsDictionary[spaceElementId].ContainsKey(category_Id))
                                                {
                                                    elementsDictionary[spaceElementId].Add(category_Id, new Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>());
                                                }

                                                List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();

                                                // Each listed id must be present in idElementDict;
                                                // one missing id abandons the whole list for this
                                                // pair.
                                                foreach (int id in valuePair.Value)
                                                {
                                                    elements.Add(idElementDict[id]);
                                                }

                                                // The element resolved from the inner key becomes
                                                // the third-level key; if it already appears under
                                                // this space and category, the new list is appended
                                                // rather than replacing the old one.
                                                if (!elementsDictionary[spaceElementId][category_Id].ContainsKey(idElementDict[valuePair.Key]))
                                                {
                                                    elementsDictionary[spaceElementId][category_Id].Add(idElementDict[valuePair.Key], elements);
                                                }
                                                else
                                                {
                                                    elementsDictionary[spaceElementId][category_Id][idElementDict[valuePair.Key]].AddRange(elements);
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }

            return elementsDictionary;
        }

        /// <summary>
        /// Regroups ElementsDictionary by space and category, then rebuilds the tree. If the
        /// regrouping yields nothing, CreateTree is not called, so the existing nodes and _treeRows
        /// stay as they were.
        /// </summary>
        private void CreateTreeByDocumentCategoryElementDependence()
        {
            Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> elementsDictionaryCategory = FillElementsDictionaryWithSpatialeCategoryDependence(ElementsDictionary);

            if (elementsDictionaryCategory != null && elementsDictionaryCategory.Count > 0)
            {
                CreateTree(elementsDictionaryCategory);
            }
        }

        /// <summary>
        /// Groups each element of the input by spatial element id and category id, keeping its
        /// related-element list. Returns an empty dictionary for null or empty input. The stored
        /// list is the same List instance as in the input, so later changes to one show in the
        /// other.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementsDictionary)
        {
            Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> elementsDictionaryCategory =
                new Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>>();

            if (elementsDictionary != null && elementsDictionary.Count > 0)
            {
                foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> keyValuePair in elementsDictionary)
                {
                    try
                    {
                        // Elements lacking an Id, Category or Category.Id are left out; any
                        // exception inside also drops just this element.
                        if (keyValuePair.Key.Id != null && keyValuePair.Key.Category != null && keyValuePair.Key.Category.Id != null)
                        {
                            // Spatial 
                            Autodesk.Revit.DB.SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(keyValuePair.Key, false);

                            //id of TreeView node...
                            int space_Id = emptySpatialElementId;
                            // Elements with no spatial element stay under emptySpatialElementId,
                            // which CreateTree later shows as the placeholder space node.
                            if (spatialElement is Autodesk.Revit.DB.SpatialElement)
                            {
                                space_Id = spatialElement.Id.IntegerValue;
                            }
                            // An entry in elementSpaceDictionary overrides the spatial element
                            // found above. For example, element 501 found in space 300 but mapped
                            // to 320 ends up under key 320.
                            if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(keyValuePair.Key.Id.IntegerValue))
                            {
                                try
                                {
                                    space_Id = elementSpaceDictionary[keyValuePair.Key.Id.IntegerValue];
                                }
                                catch { }
                            }

                            int category_Id = keyValuePair.Key.Category.Id.IntegerValue;

                            if (!elementsDictionaryCategory.ContainsKey(space_Id))
                            {
                                elementsDictionaryCategory.Add(space_Id, new Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>());
                            }
                            if (!elementsDictionaryCategory[space_Id].ContainsKey(category_Id))
                            {
                                elementsDictionaryCategory[space_Id].Add(category_Id, new Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>());
                            }

                            // Keys of the source dictionary are already unique, so this check only
                            // guards against adding the same element twice.
                            if (!elementsDictionaryCategory[space_Id][category_Id].ContainsKey(keyValuePair.Key))
                            {
                                elementsDictionaryCategory[space_Id][category_Id].Add(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                    }
                    catch { }
                }
            }
            return elementsDictionaryCategory;
        }

        /// <summary>
        /// Adds one top-level node per element in ElementsDictionary, with child nodes for its
        /// related elements. It neither clears treeView nor _treeRows, so calling it twice
        /// duplicates nodes.
        /// </summary>
        private void CreateTreeByElementDependence()
        {
            foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> keyValuePair in ElementsDictionary)
            {
                if ((object)keyValuePair.Key != null && keyValuePair.Key.Id != null)
                {
                    // Elements without a matching row get no node, and neither do their related
                    // elements.
                    DataRow row = GetDataRowByElementId(keyValuePair.Key.Id.IntegerValue);
                    if (row != null)
                    {
                        string viewTypeName = string.Empty;
                        string viewFamilyTypeName = string.Empty;
                        string fullTypeName = string.Empty;
                        Autodesk.Revit.DB.Mechanical.Space space = null;

                        //get info
                        ElementInfoCS.GetFamilyAndTypeInfo(keyValuePair.Key, ref viewTypeName, ref viewFamilyTypeName, ref fullTypeName, ref space);

                        // Node text is the full type name followed by ";  ID : " and the element
                        // id, e.g. "Wall: Basic;  ID : 501".
                        TreeNode node = treeView.Nodes.Add(fullTypeName + ";  ID : " + keyValuePair.Key.Id.IntegerValue.ToString());
                        {
                            if (!this._treeRows.ContainsKey(node))
                            {
                                this._treeRows.Add(node, new List<DataRow>());
                            }
                            this._treeRows[node].Add(row);
                        }


                        // Red marks any element whose related list is non-empty, even if every
                        // entry is skipped below, e.g. a list holding only the element itself.
                        if (keyValuePair.Value != null && keyValuePair.Value.Count > 0)
                        {
                            node.ForeColor = System.Drawing.Color.Red;

                            foreach (Autodesk.Revit.DB.Element addRow in keyValuePair.Value)
                            {
                                // The element itself is skipped when it appears in its own related
                                // list, as is any related element without a row.
                                if ((object)addRow != null && addRow.Id != null && addRow.Id.IntegerValue != keyValuePair.Key.Id.IntegerValue)
                                {
                                    row = GetDataRowByElementId(addRow.Id.IntegerValue);
                                    if (row != null)
                                    {
                                        string typeName = string.Empty;
                                        string familyName = string.Empty;
                                        string fullInternalTypeName = string.Empty;
                                        Autodesk.Revit.DB.Mechanical.Space internalSpace = null;

                                        //get info
                                        ElementInfoCS.GetFamilyAndTypeInfo(addRow, ref typeName, ref familyName, ref fullInternalTypeName, ref internalSpace);

                                        TreeNode addNode = new TreeNode(fullInternalTypeName + ";  ID : " + addRow.Id.IntegerValue.ToString());
                                        node.Nodes.Add(addNode);
                                        {
                                            if (!this._treeRows.ContainsKey(addNode))
                                            {
                                                this._treeRows.Add(addNode, new List<DataRow>());
                                            }
                                            this._treeRows[addNode].Add(row);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the space → category → element dictionary: a root node,
        /// then one node per space, category, element and related element. Nodes are attached only
        /// when they carry content. Every element node is mapped to its DataRow in _treeRows.
        /// </summary>
        private void CreateTree(Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> ElementsDictionaryCategory)
        {
            // Both collections are cleared together because _treeRows is keyed by TreeNode; stale
            // nodes would keep rows selectable after the tree changes.
            _treeRows.Clear();
            treeView.Nodes.Clear();

            TreeNode rootNode = null;

            // The project name labels the root when the document and its project information are
            // available and the name is non-empty; otherwise the localized generic document
            // caption is used.
            if ((object)this._uidoc != null && (object)this._uidoc.Document != null && (object)this._uidoc.Document.ProjectInformation != null && !String.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = treeView.Nodes.Add(Mui.Localization.GetString("globalCaptionDocument"));
            }

            // Category keys are looked up here by casting them to BuiltInCategory, so only ids
            // matching built-in categories resolve.
            Autodesk.Revit.DB.Categories categories = _document.Settings.Categories;

            foreach (KeyValuePair<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> keyValuePair in ElementsDictionaryCategory)
            {
                // The space id is resolved against the current document to label the space node.
                Autodesk.Revit.DB.Element spatialElement = ElementInfoCS.GetElement(_document, keyValuePair.Key);

                // && binds tighter than ||, so a key passes either when it resolves to a
                // SpatialElement, or when nothing resolves and it is the placeholder id. Any other
                // element, or an unknown id other than the placeholder, is ignored.
                if (spatialElement != null && spatialElement is Autodesk.Revit.DB.SpatialElement || spatialElement == null && keyValuePair.Key == emptySpatialElementId)
                {
                    // spaceExists is per space, not per category: once one element qualifies, it
                    // stays true for this space's later categories.
                    bool spaceExists = false;

                    TreeNode spaceTreeNode = null;

                    if (spatialElement != null)
                    {
                        // The room name falls back to the empty placeholder caption when the
                        // ROOM_NAME parameter has no value or an empty string.
                        string spaceElementName = Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");
                        Autodesk.Revit.DB.Parameter parameter = spatialElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_NAME);

                        if (parameter != null && parameter.HasValue)
                        {
                            string value = parameter.AsString();
                            if (!String.IsNullOrEmpty(value)) { spaceElementName = value; }
                        }

                        // The label combines category name, parameter name and room name, e.g.
                        // "Rooms Name : Kitchen".
                        spaceTreeNode = new TreeNode(spatialElement.Category.Name + " " + parameter.Definition.Name + " : " + spaceElementName);
                    }
                    else
                    {
                        spaceTreeNode = new TreeNode(Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                    }

                    TreeNode categoryTreeNode = null;

                    foreach (KeyValuePair<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>> categoryPair in keyValuePair.Value)
                    {
                        // A category that does not resolve is skipped along with all of its
                        // elements.
                        Autodesk.Revit.DB.Category category = categories[(Autodesk.Revit.DB.BuiltInCategory)(categoryPair.Key)];

                        if (category != null)
                        {
                            string categoryElementText = Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus");
                            if (!String.IsNullOrEmpty(category.Name)) { categoryElementText = category.Name; }
                            categoryTreeNode = new TreeNode(categoryElementText);

                            foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> keyValuePair2 in categoryPair.Value)
                            {
                                // Only elements with a non-empty related list are shown; elements
                                // whose list is empty get no node under this builder.
                                if ((object)keyValuePair2.Key != null && keyValuePair2.Key.Id != null && keyValuePair2.Value != null && keyValuePair2.Value.Count > 0)
                                {
                                    // Set before the row lookup, so a space can count as existing
                                    // even when none of its elements has a DataRow.
                                    spaceExists = true;

                                    DataRow row = GetDataRowByElementId(keyValuePair2.Key.Id.IntegerValue);
                                    {
                                        if (row != null)
                                        {
                                            string typeName = string.Empty;
                                            string familyName = string.Empty;
                                            string fullTypeName = string.Empty;
                                            Autodesk.Revit.DB.Mechanical.Space space = null;

                                            //get info
                                            ElementInfoCS.GetFamilyAndTypeInfo(keyValuePair2.Key, ref typeName, ref familyName, ref fullTypeName, ref space);

                                            TreeNode node = new TreeNode(fullTypeName + ";  ID : " + keyValuePair2.Key.Id.IntegerValue.ToString());
                                            categoryTreeNode.Nodes.Add(node);
                                            if (!this._treeRows.ContainsKey(node))
                                            {
                                                this._treeRows.Add(node, new List<DataRow>());
                                            }
                                            this._treeRows[node].Add(row);

                                            if (keyValuePair.Value != null && keyValuePair.Value.Count > 0)
                                            {
                                                node.ForeColor = System.Drawing.Color.Red;

                                                foreach (Autodesk.Revit.DB.Element keyValuePair3 in keyValuePair2.Value)
                                                {
                                                    // Related elements equal to the parent element, or
                                                    // without a DataRow, are not added as children.
                                                    if ((object)keyValuePair3 != null && keyValuePair3.Id != null && keyValuePair3.Id.IntegerValue != keyValuePair2.Key.Id.IntegerValue)
                                                    {
                                                        row = GetDataRowByElementId(keyValuePair3.Id.IntegerValue);
                                                        if (row != null)
                                                        {
                                                            string typeName1 = string.Empty;
                                                            string familyName1 = string.Empty;
                                                            string fullTypeName1 = string.Empty;
                                                            Autodesk.Revit.DB.Mechanical.Space space1 = null;

                                                            //get info
                                                            ElementInfoCS.GetFamilyAndTypeInfo(keyValuePair3, ref typeName1, ref familyName1, ref fullTypeName1, ref space1);

                                                            TreeNode subNode = new TreeNode(fullTypeName1 + ";  ID : " + keyValuePair3.Id.IntegerValue.ToString());
                                                            node.Nodes.Add(subNode);
                                                            if (!this._treeRows.ContainsKey(subNode))
                                                            {
                                                                this._treeRows.Add(subNode, new List<DataRow>());
                                                            }
                                                            this._treeRows[subNode].Add(row);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The Nodes.Count check is what keeps empty category nodes out, since
                        // spaceExists may already be true from an earlier category.
                        if (spaceExists && category != null && categoryTreeNode.Nodes.Count > 0)
                        {
                            spaceTreeNode.Nodes.Add(categoryTreeNode);
                        }
                    }

                    // A space with spaceExists true but no category children is still added, as an
                    // empty node.
                    if (spaceExists)
                    {
                        rootNode.Nodes.Add(spaceTreeNode);
                    }
                }
            }

            // Expands the root, each space node and each category node, leaving element nodes
            // collapsed.
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                treeView.Nodes[0].Expand();

                if (treeView.Nodes[0].Nodes != null && treeView.Nodes[0].Nodes.Count > 0)
                {
                    foreach (TreeNode node in treeView.Nodes[0].Nodes)
                    {
                        node.Expand();
                        if (node.Nodes != null && node.Nodes.Count > 0)
                        {
                            foreach (TreeNode treeNode in node.Nodes)
                            {
                                treeNode.Expand();
                            }
                        }
                    }
                }

                // Selecting the root raises the TreeView's select events, so selection handlers
                // run at the end of every rebuild.
                treeView.SelectedNode = treeView.Nodes[0];
            }
        }
        #endregion Private Methods

        #region Public Properties
        /// <summary>
        /// Returns the live dictionary; callers can change its contents directly.
        /// </summary>
        public Dictionary<DataRow, DataRow> NewOldRows
        {
            get
            {
                return _newOldRows;
            }
        }
        public System.Windows.Forms.ContextMenuStrip GridContextMenu
        {
            get
            {
                return cmGrid;
            }
        }
        /// <summary>
        /// Exposes the inner grid, so callers can change its columns and binding directly.
        /// </summary>
        public System.Windows.Forms.DataGridView DataGridView
        {
            get
            {
                return dataGridView;
            }
        }
        /// <summary>
        /// The setter only replaces the field; nothing in this property rebinds the grid or
        /// rebuilds the tree.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
            }
        }
        /// <summary>
        /// Returns the live list, so callers can change the grouping fields in place.
        /// </summary>
        public List<string> GroupFields
        {
            get
            {
                return _groupFields;
            }
        }
        public ElementFilterSelected FilterSelected
        {
            get
            {
                return _filterSelected;
            }
        }
        /// <summary>
        /// Exposes the generic button so a host can set its text and click handling.
        /// </summary>
        public System.Windows.Forms.Button GenericButton
        {
            get
            {
                return btGeneric;
            }
        }

        public System.Windows.Forms.Button GenericButton1
        {
            get
            {
                return btGeneric1;
            }
        }
        public System.Windows.Forms.Button ConfigureGroupingButton
        {
            get
            {
                return buttonConfigureGrouping;
            }
        }
        /// <summary>
        /// Exposes the inner tree view; nodes added from outside are not recorded in _treeRows.
        /// </summary>
        public System.Windows.Forms.TreeView TreeView
        {
            get
            {
                return treeView;
            }
        }
        /// <summary>
        /// Plain auto-property; CreateTree labels its root from project information instead.
        /// </summary>
        public string TreeViewRootName { get; set; }

        #endregion
    }
}
