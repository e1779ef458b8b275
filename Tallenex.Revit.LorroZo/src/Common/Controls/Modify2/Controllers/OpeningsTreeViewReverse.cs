/*
 * Builds the bid browser's TreeView from relation rows, grouping related rows under the element
 * each relation points to (its JoinsToElementID), and reads element rows from
 * bidBrowser._dataTable. UpdateTree clears the tree and the node-to-rows map bidBrowser._treeRows,
 * then visits each distinct joined-to element. For each one it asks the browser for change-type
 * nodes under a document root, builds a route of grouping nodes from the joined-to element's own
 * row beneath each, and hangs one subtree per related row under that route. The lookup helpers
 * supply the rows, NewMethod and CreateOpeningNode create nodes and record in _treeRows which
 * DataRows each node stands for, and SetImages runs last to mark grouping nodes. bidBrowser must
 * be assigned before any method here runs, since each one reads its tables or tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;



using Autodesk.Revit.DB;
using System.Data;

using System.Xml;
using System.Xml.Serialization;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;


namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// InvisibleGroupingFields comes from the base class. Its names are appended to and then
    /// stripped from grouping routes, passed to SetImages, and decide whether a value node is
    /// captioned by its value or by an element-based caption.
    /// </summary>
    public class OpeningsTreeViewReverse : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {

        /// <summary>
        /// Owning browser whose treeView, _dataTable, ElementRelations, AdditionalInfo and
        /// _treeRows are read or mutated throughout; no method checks it for null.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        

        public void InitOpenings(Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {

        }


        /// <summary>
        /// Rebuilds the whole tree on every call rather than patching it. groupFields may be null,
        /// and the caller's list is left untouched because it is copied first. After the tree is
        /// built, control continues into the browser: sort reset, refresh and selection of the
        /// first grid cell.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            var newGroupFilds = new List<string>();
            // column crated to display change type and there is no need to put in on grop route;
            if (groupFields != null)
            {
                newGroupFilds.AddRange(groupFields);
            }
            // Change type and OpeningUID are kept out of the grouping route because change type
            // gets its own nodes. List.Remove drops only the first occurrence, so a name passed
            // twice would leave one copy in the route.
            newGroupFilds.Remove(Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            newGroupFilds.Remove("OpeningUID");
            // putting the hidden field in the grouping to create route.


            newGroupFilds.AddRange(InvisibleGroupingFields);

            // BeginUpdate suspends repainting until the EndUpdate near the end. _treeRows is
            // cleared together with the nodes because its keys are the TreeNode objects about to
            // be discarded.
            bidBrowser.treeView.BeginUpdate();
            bidBrowser._treeRows.Clear();

            //  we go back to the beggining and rebuild the tree;
            bidBrowser.treeView.Nodes.Clear();



            TreeNode rootNode = null;

            // The root is captioned with the project name only when the UI document, its Document
            // and ProjectInformation all exist and the name is non-empty; otherwise the localized
            // document caption is used.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = bidBrowser.treeView.Nodes.Add(Tallenex.Mui.Localization.GetString("globalCaptionDocument"));
            }

            TreeNode parent = rootNode;


            // The loop below makes one pass per distinct JoinsToElementID, in first-seen order. If
            // reading the relations throws, the list is empty and the tree keeps only the root
            // node.
            var UniqueJoinToValues = GetUniqueReletedToValues();

            // prepare Y child - Openings ;
            foreach (var oneRelatedUID in UniqueJoinToValues)  // to UID field;
            {
                var JoinToUID = oneRelatedUID;
                // dr is the joined-to element's own row, or null when no row has that UNIQUE_ID.
                // With a null dr, NewMethod returns its parent unchanged, and the element-based
                // nodes below hit a caught exception, so they are not added.
                var dr = GetDataRowUniqueID(ref bidBrowser._dataTable, JoinToUID);


                // parent is reset to the root for each joined-to element, because the previous
                // pass left it pointing at a deep node.
                parent = rootNode;


                var NewGroupField = new List<string>();
                NewGroupField.AddRange(newGroupFilds);
                // This removes the invisible fields appended above, so the route built from dr
                // uses visible group fields only. For example, groupFields [Level, OpeningUID]
                // with invisible fields [X] ends up as [Level] here.
                NewGroupField.RemoveAll(x => InvisibleGroupingFields.Contains(x));
              
                // dl1 holds the _dataTable rows of every element whose relation points at this
                // joined-to element. A row appears once per relation that names it.
                var dl1 = GetRelatedRowsFormJoinsTo(JoinToUID, ref bidBrowser._dataTable);

                List<TreeNode> changedNodes = new List<TreeNode>();

                if (dl1 != null && dl1.Count > 0)
                {

                    foreach (var dl1Row1 in dl1)
                    {


                        // Each related row's AdditionalInfo row goes to the browser's
                        // three-argument FindCreteChangeRow, not to the private two-argument
                        // method in this class. Returned nodes are kept once per caption text, so
                        // two different node objects with equal Text count as one.
                        var chengedNode = bidBrowser.FindCreteChangeRow(parent, bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(bidBrowser.AdditionalInfo, dl1Row1[bidBrowser.UNIQUEID].ToString()), InvisibleGroupingFields);
                        if (!changedNodes.Any(x => x.Text == chengedNode.Text))
                        {
                            changedNodes.Add(chengedNode);
                        }
                    }

                }   
              
                
                
                // Each kept change node gets its own copy of the grouping route. Only the related
                // rows whose change type equals that node's tag value are placed beneath it.
                foreach (TreeNode chengedNode in changedNodes)
                {
                    parent = chengedNode;

                    // IsVirtualRow is passed as true so dr itself is not added to the route's leaf
                    // in _treeRows; the leaf still becomes a key with an empty list. If dr is
                    // null, the change node itself is returned.
                    parent = NewMethod(NewGroupField, parent, JoinToUID, dr, true);
                    if (dl1 != null && dl1.Count > 0)
                    {
                        foreach (var dl1Row in dl1)
                        {
                            bool isVirtual = false;
                            try
                            {
                                // A missing column, a DBNull cell or a non-bool value throws here.
                                // The exception is swallowed and isVirtual stays false, so such a
                                // row is treated as a real one.
                                isVirtual = (bool)dl1Row["IS_VIRTUAL_ROW"];
                            }
                            catch (Exception exception)
                            {

                            }
                            // check if this Change Row is in the Chage State in whitch we need.

                            var row222 = bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(bidBrowser.AdditionalInfo, dl1Row[bidBrowser.UNIQUEID].ToString());

                            var ChangeType22 = Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName;

                            // The change type is read from the AdditionalInfo row, the same source
                            // used to choose the change nodes above. It is compared by
                            // object.Equals, so a boxed ElementChangeType matches only the same
                            // enum value, not its name as a string.
                            var strValue2 = row222[ChangeType22];
                            TreeNode foundedParent2 = null;


                            // Rows whose change type differs from the current change node are
                            // skipped, so each related row is placed only under change nodes whose
                            // tag value equals its own.
                            if ((chengedNode.Tag is TreeViewTag Ts2) && strValue2.Equals(Ts2.FieldValue))
                            {
                                foundedParent2 = chengedNode;
                            }


                            if (foundedParent2 == null)
                            {
                                continue;
                            }
                            
                            // Real rows go through CreateOpeningNode, which adds a new Opening
                            // subtree per row. Virtual rows instead get a New Opening node whose
                            // tag value is a fresh Guid, so no later lookup by value will find and
                            // reuse it.
                            if (!isVirtual)
                            {
                                CreateOpeningNode(parent, dl1Row, dr);
                            }
                            else
                            {

                                var TypeParent = parent.Nodes.Add("New Opening");
                                var Tag = new TreeViewTag("new", Guid.NewGuid().ToString(), "New Opening");
                                TypeParent.Tag = Tag;


                                try
                                {
                                    // The first child of New Opening is captioned with la from
                                    // GetFamilyAndTypeInfo for the joined-to element, and it maps
                                    // dr, not the virtual row. It is skipped when dr or its
                                    // element is missing.
                                    var el = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;

                                    if (el != null && el.Element != null)
                                    {
                                        string FamilyName = "";
                                        string CategoryName = "";
                                        string la = "";
                                        Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;

                                        ElementInfoCS.GetFamilyAndTypeInfo(el.Element, ref FamilyName, ref CategoryName, ref la, ref RelatedSpace);

                                        var TypeNode = TypeParent.Nodes.Add(la);
                                        TypeNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                                        // The guard keeps an existing list if the node is already
                                        // a key. Rows are appended, never replaced.
                                        if (!bidBrowser._treeRows.ContainsKey(TypeNode))
                                        {
                                            bidBrowser._treeRows.Add(TypeNode, new List<DataRow>());
                                        }

                                        bidBrowser._treeRows[TypeNode].Add(dr);



                                    }
                                }
                                catch (Exception exception)
                                {

                                }


                                try
                                {
                                    string FamilyName = "";
                                    string CategoryName = "";

                                    try
                                    {

                                        var el = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                                        if (el != null && el.Element != null)
                                        {
                                            string PresentName = "";
                                            Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                                            ElementInfoCS.GetFamilyAndTypeInfo(el.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);

                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                    }




                                    // The virtual row itself is mapped to a fixed-caption child of
                                    // New Opening. That node has no tag, so SetImages and the
                                    // value lookups skip it.
                                    var InstanceNode = TypeParent.Nodes.Add("Opening form Xml");
                                    if (!bidBrowser._treeRows.ContainsKey(InstanceNode))
                                    {
                                        bidBrowser._treeRows.Add(InstanceNode, new List<DataRow>());
                                    }
                                    bidBrowser._treeRows[InstanceNode].Add(dl1Row);



                                }
                                catch (Exception exception)
                                {

                                }
                            }


                        }

                    }
                }





            }



            // Only the root is expanded; every deeper node stays collapsed.
            rootNode.Expand();


            // Images are set while painting is still suspended. Passing InvisibleGroupingFields
            // means only nodes whose tag field name is one of those fields get image 1.
            SetImages(rootNode, InvisibleGroupingFields);

            bidBrowser.treeView.SelectedNode = rootNode;
            bidBrowser.treeView.EndUpdate();

            // When SortTreeView is set, the sort expression on _dataTable's default view is
            // cleared, so the view lists rows in table order.
            if(bidBrowser.SortTreeView)
            { bidBrowser._dataTable.DefaultView.Sort = ""; }
            bidBrowser.Refresh();

            // Refresh do not refreshi tree.
            bidBrowser.treeView.Refresh();

            bidBrowser.SelectFirstCellOfGrid();

             
        }


        /// <summary>
        /// Column name used for every row identifier lookup and node tag in this class. It is
        /// static and not readonly, so assigning it anywhere changes all of them at once.
        /// </summary>
        public static string UNIQUEID = "UNIQUE_ID";



        /// <summary>
        /// Adds an Opening node under parent for one real related row, then two children: one named
        /// from the joined-to element (mapped to dr) and one named from the related element (mapped
        /// to relatedRow). Nothing is added when dr has no element. parent is reassigned only
        /// locally, so the caller's node is unchanged. All three tags carry dr's UNIQUE_ID, so the
        /// related row's node is tagged with the joined-to element's id rather than its own.
        /// </summary>
        private void CreateOpeningNode(TreeNode parent, DataRow relatedRow, DataRow dr)
        {
            try
            {
                var el = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;

                if (el != null && el.Element != null)
                {

                    {
                        {
                            // A new Opening node is created on every call instead of being looked
                            // up, so two related rows on the same route give two sibling Opening
                            // nodes.
                            parent = parent.Nodes.Add("Opening");
                            parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                        }

                        try
                        {
                            // Each child has its own try block, so a failure while naming this
                            // child does not stop the related-row child below.
                            var el2 = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if (el2 != null && el2.Element != null)
                            {
                                string FamilyName = "";
                                string CategoryName = "";
                                string PresentName = "";
                                Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(el2.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);
                                TreeNode TypeNode = parent.Nodes.Add(PresentName);
                                TypeNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID],null);
                                if (!bidBrowser._treeRows.ContainsKey(TypeNode))
                                {
                                    bidBrowser._treeRows.Add(TypeNode, new List<DataRow>());
                                }

                                bidBrowser._treeRows[TypeNode].Add(dr);
                            }
                        }
                        catch (Exception exception)
                        {
                        }




                        try
                        {
                            // The related-row child is named from relatedRow's own element. It is
                            // skipped on its own when that element is missing, leaving the Opening
                            // node with just the first child.
                            var el2 = relatedRow[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if (el2 != null && el2.Element != null)
                            {
                                string FamilyName = "";
                                string CategoryName = "";
                                string PresentName = "";
                                Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(el2.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);
                                TreeNode InstanceNode = parent.Nodes.Add(PresentName);
                                

                                InstanceNode.Tag = new TreeViewTag("ahaaa",dr[UNIQUEID], null);
                                if (!bidBrowser._treeRows.ContainsKey(InstanceNode))
                                {
                                    bidBrowser._treeRows.Add(InstanceNode, new List<DataRow>());
                                }
                                bidBrowser._treeRows[InstanceNode].Add(relatedRow);


                            }
                        }
                        catch (Exception exception)
                        {
                        }

                    }
                }
            }
            catch (Exception exception)
            {

            }
        }




        /// <summary>
        /// Finds or creates the child of parent that stands for dr's change-type value, and returns
        /// it. When dr is null or _dataTable has no change-type column, parent itself is returned
        /// and nothing is created.
        /// </summary>
        private TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr)
        {
            if (dr == null)
                return parent;
                      

            string fieldname = Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName;

            if (!bidBrowser._dataTable.Columns.Contains(   fieldname     ))
            {
                return parent;
            }

            var strValue = dr[fieldname];

            

            TreeNode foundedParent = null;

            // Children are matched by tag value only, and untagged children are ignored. On a
            // match, the caption stored in the tag is refreshed from the enum name, but the node's
            // visible Text stays as it was.
            foreach (TreeNode subnode in parent.Nodes)
            {
                var ts = subnode.Tag as TreeViewTag;
                if (ts == null)
                {
                    continue;
                }

                if (strValue.Equals(ts.FieldValue))
                {

                    string ChangeTypeStr = "";

                    if (dr[fieldname] is Openings.ElementChangeType)
                    {
                        ChangeTypeStr =
                            Openings.ElementChangeTypeUtils.GetName((Openings.ElementChangeType) dr[fieldname]);

                        ts.Caption = ChangeTypeStr;
                        subnode.Tag = ts;
                    }

                    foundedParent = subnode;
                    break;
                }
            }
            if (foundedParent == null)
            {
                TreeViewTag ts = null;
                string ChangeTypeStr = "";
                Color clr = Color.Black;
                // The cast throws for DBNull or a non-enum value. That exception is swallowed,
                // leaving an empty caption and black text, which sends the value to the later
                // branches.
                try
                {
                    var ChangeType = (Openings.ElementChangeType)dr[fieldname];
                    ChangeTypeStr = Openings.ElementChangeTypeUtils.GetName(ChangeType);
                    clr = Openings.ElementChangeTypeUtils.GetColor(ChangeType);
                }
                catch (Exception exception)
                {
                }
                // The caption is chosen in this order: an empty value gets the localized empty
                // caption; a non-empty change-type name is used as is; a field outside
                // InvisibleGroupingFields shows the value's text; anything else gets an
                // element-based caption. For example, an enum value whose GetName result is
                // non-empty becomes a node with that name, coloured by GetColor.
                if (strValue == null || string.IsNullOrEmpty(strValue.ToString()))
                {
                    foundedParent = parent.Nodes.Add(Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                    ts = new TreeViewTag(fieldname, strValue, ChangeTypeStr, clr);
                }
                else
                {
                    if (ChangeTypeStr != "")
                    {
                        foundedParent = parent.Nodes.Add(ChangeTypeStr);
                        ts = new TreeViewTag(fieldname, strValue, ChangeTypeStr, clr);
                    }
                    else
                    {

                        if (!InvisibleGroupingFields.Contains(fieldname))
                        {
                            foundedParent = parent.Nodes.Add(strValue.ToString());
                            ts = new TreeViewTag(fieldname, strValue, ChangeTypeStr, clr);
                        }
                        else
                        {

                            string FamilyName = string.Empty;
                            string CategoryName = string.Empty;
                            string PresentName = string.Empty;
                            Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                            
                            Openings.ElementChangeType  ChangeType = Openings.ElementChangeType.None;
                            bool su = false;
                            // su records whether the value casts to ElementChangeType. Among the
                            // enum cases, only New adds a node here, captioned New Opening with a
                            // fresh Guid as its tag value.
                            try
                            {
                                ChangeType = (Openings.ElementChangeType) dr[fieldname];
                                su = true;
                            }
                            catch (Exception exception)
                            {
                                
                            }

                            if (su)
                            {
                                switch (ChangeType)
                                {
                                    case Openings.ElementChangeType.None:
                                        break;
                                    case Openings.ElementChangeType.Added:
                                        break;
                                    case Openings.ElementChangeType.New:
                                   
                                        foundedParent = parent.Nodes.Add("New Opening");
                                        ts = new TreeViewTag(fieldname, Guid.NewGuid().ToString(), "New Opening", clr);
                                        break;
                                    case Openings.ElementChangeType.Updated:
                                        break;
                                    case Openings.ElementChangeType.Removed:
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // When the value is not an ElementChangeType, the caption is the
                                // name of the element in the AGAElementHid cell. If that cell
                                // holds no ElementInfoCS, the fixed caption New Window Opening is
                                // used instead.
                                var el = dr["AGAElementHid"] as ElementInfoCS;

                                if (el != null)
                                {
                                    ElementInfoCS.GetFamilyAndTypeInfo(el.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);
                                    foundedParent = parent.Nodes.Add(PresentName);
                                    ts = new TreeViewTag(fieldname, strValue, ChangeTypeStr, clr);
                                }
                                else
                                {
                                    foundedParent = parent.Nodes.Add("New Window Opening");
                                    ts = new TreeViewTag(fieldname, strValue, ChangeTypeStr, clr);
                                }
                            }

                        }

                    }
                }
                // The colour from GetColor applies only when the enum cast above succeeded;
                // otherwise the node stays black.
                foundedParent.Tag = ts;
                foundedParent.ForeColor = clr;
            }

            {
                parent = foundedParent;
            }


            return parent;
        }


        /// <summary>
        /// Adds one child named from dr's element, tags it with dr's UNIQUE_ID, maps dr to it in
        /// _treeRows, and returns it. When dr has no element, parent is returned unchanged.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                var el = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;

                if (el != null && el.Element != null)
                {
                    string FamilyName = "";
                    string CategoryName = "";
                    string PresentName = "";
                    Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(el.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);
                    parent = parent.Nodes.Add(PresentName);
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch (Exception exception)
            {

            }

            return parent;
        }





        /// <summary>
        /// Walks groupingFields in order and goes one level deeper per field. At each level it
        /// reuses the child whose tag value equals dr's value for that field, or creates one, then
        /// returns the deepest node reached. For example, fields [Level, Category] with values L1
        /// and Doors give parent, L1, Doors; a later row with L1 and Windows reuses L1 and adds
        /// Windows beside Doors. Fields missing from _dataTable are skipped, and a null dr returns
        /// parent untouched.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, string uid, DataRow dr, bool IsVirtualRow = false)
        {
            if (dr != null)
            {
                foreach (string groupField in groupingFields)
                {
                    if (!bidBrowser._dataTable.Columns.Contains(groupField))
                    {
                        continue;
                    }
                    var strValue = dr[groupField];
                    TreeNode foundedChild = null;


                    foreach (TreeNode subnode in parent.Nodes)
                    {
                        var ts = subnode.Tag as TreeViewTag;
                        if (ts == null)
                        {
                            continue;
                        }

                        // strValue is the boxed cell value, so DBNull matches a tag holding
                        // DBNull, and an enum matches only the same enum value.
                        if (strValue.Equals(ts.FieldValue))
                        {
                            string strChangeTypeName = "";
                           
                            if (dr[groupField] is Openings.ElementChangeType)
                                {
                                strChangeTypeName =
                                        Openings.ElementChangeTypeUtils.GetName((Openings.ElementChangeType) dr[groupField]);
                                    ts.Caption = strChangeTypeName;
                                subnode.Tag = ts;
                                }
                            foundedChild = subnode;
                            break;
                        }
                    }

                    if (foundedChild == null)
                    {

                        TreeViewTag ts = null;

                        string ChangeTypeStr = "";
                        System.Drawing.Color clr = Color.Black;

                        try
                        {
                            var ChangeType = (Openings.ElementChangeType) dr[groupField];
                            ChangeTypeStr = Openings.ElementChangeTypeUtils.GetName(ChangeType);                          
                            clr = Openings.ElementChangeTypeUtils.GetColor(ChangeType);
                        }
                        catch (Exception exception)
                        {
                        }


                        // The caption is chosen in the same order as in FindCreteChangeRow, but is
                        // applied to every grouping field rather than to change type alone.
                        if (strValue == null || string.IsNullOrEmpty(strValue.ToString()))
                        {
                            foundedChild = parent.Nodes.Add(Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            ts = new TreeViewTag(groupField, strValue, ChangeTypeStr, clr);
                        }
                        else
                        {
                            if (ChangeTypeStr != "")
                            {
                                foundedChild = parent.Nodes.Add(ChangeTypeStr);
                                ts = new TreeViewTag(groupField, strValue, ChangeTypeStr, clr);
                            }
                            else
                            {

                                if (!InvisibleGroupingFields.Contains(groupField))
                                {
                                    foundedChild = parent.Nodes.Add(strValue.ToString());
                                    ts = new TreeViewTag(groupField, strValue, ChangeTypeStr, clr);
                                }
                                else
                                {

                                    string FamilyName = string.Empty;
                                    string CategoryName = string.Empty;
                                    string PresentName = string.Empty;
                                    Autodesk.Revit.DB.Mechanical.Space RelatedSpace = null;
                                    
                                    Openings.ElementChangeType ChangeType = Openings.ElementChangeType.None;
                                    bool su = false;
                                    try
                                    {
                                        ChangeType = (Openings.ElementChangeType) dr[groupField];
                                        su = true;
                                    }
                                    catch (Exception exception)
                                    {
                                   
                                    }

                                    if (su)
                                    {
                                        switch (ChangeType)
                                        {
                                            case Openings.ElementChangeType.None:
                                                break;
                                            case Openings.ElementChangeType.Added:
                                                break;
                                            case Openings.ElementChangeType.New:
                                              
                                                foundedChild = parent.Nodes.Add("New Opening");
                                                ts = new TreeViewTag(groupField, Guid.NewGuid().ToString(), "New Opening", clr);
                                                break;
                                            case Openings.ElementChangeType.Updated:
                                                break;
                                            case Openings.ElementChangeType.Removed:
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        var el = dr["AGAElementHid"] as ElementInfoCS;

                                        if (el != null)
                                        {
                                            ElementInfoCS.GetFamilyAndTypeInfo(el.Element, ref FamilyName, ref CategoryName, ref PresentName, ref RelatedSpace);
                                            foundedChild = parent.Nodes.Add(PresentName);
                                            ts = new TreeViewTag(groupField, strValue, ChangeTypeStr, clr);
                                        }
                                        else
                                        {
                                            foundedChild = parent.Nodes.Add("New Window Opening");
                                            ts = new TreeViewTag(groupField, strValue, ChangeTypeStr, clr);
                                        }
                                    }

                                }

                            }
                        }



                        foundedChild.Tag = ts;
                        foundedChild.ForeColor = clr;

                    }


                    parent = foundedChild;
                }
                // The deepest node always becomes a _treeRows key. Real rows are appended to its
                // list, so rows with identical group values share one leaf and its list.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }

                if (!IsVirtualRow)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }
        
        
        
        
        /// <summary>
        /// Returns the JoinsToElementID strings of all relations, without duplicates, in first-seen
        /// order. If anything throws, the empty list is returned, because values is replaced only
        /// after ToList completes.
        /// </summary>
        public List<string> GetUniqueReletedToValues()
        {
            List<string> values = new List<string>();
            try
            {
                values = bidBrowser.ElementRelations.AsEnumerable().Select(r => r["JoinsToElementID"].ToString()).Distinct().ToList();
            }
            catch (Exception e)
            {

            }
            return values;
        }


        /// <summary>
        /// Joins in two steps: first the relations whose JoinsToElementID equals UniqueId, then,
        /// for each of them, the dt rows whose UNIQUE_ID equals that relation's ElementID. Results
        /// are concatenated in relation order. Field&lt;string&gt; throws if the UNIQUE_ID column
        /// is not string-typed, and that exception is not caught here. dt is passed by ref but
        /// never reassigned.
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo(string UniqueId, ref DataTable dt)
        {
            var drRels = bidBrowser.ElementRelations.AsEnumerable().Where(r => r["JoinsToElementID"].ToString() == UniqueId);

            List<DataRow> result = new List<DataRow>();
            foreach (var drRel in drRels)
            {

                var dls = dt.AsEnumerable().Where(myRow =>
                    myRow.Field<string>(UNIQUEID.ToString()) == drRel["ElementID"].ToString());
                result.AddRange(dls.ToList());
            }

            return result;
        }


        /// <summary>
        /// Follows the opposite direction to GetRelatedRowsFormJoinsTo. It uses only the first
        /// relation whose ElementID equals UniqueId and returns the dt rows whose UNIQUE_ID equals
        /// that relation's JoinsToElementID. Later matching relations are ignored, and no match
        /// gives an empty list.
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, ref DataTable dt)
        {
            foreach (DataRow drRel in bidBrowser.ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {
                    var dls = dt.AsEnumerable().Where(myRow =>
                        myRow.Field<string>(UNIQUEID.ToString()) == drRel["JoinsToElementID"].ToString());

                    return dls.ToList();
                }
            }

            return new List<DataRow>();

        }

        /// <summary>
        /// Scans the table row by row and returns the first row whose UNIQUE_ID text equals
        /// UniqueId, or null if none does. Rows that throw when read are skipped. UpdateTree calls
        /// this once per joined-to element, so cost grows with table size times element count.
        /// </summary>
        public DataRow GetDataRowUniqueID(ref DataTable dt, string UniqueId)
        {
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    if (dr[UNIQUEID].ToString() == UniqueId)
                        return dr;
                }
                catch (Exception exception)
                {

                }

            }
            return null;
        }

       

        /// <summary>
        /// Recurses over the whole subtree, children before their parent, including rootNode
        /// itself. A node gets image index 1 for both its normal and selected states only when its
        /// tag is a TreeViewTag whose FieldName is in groupFields; every other node keeps its
        /// current index.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {
            foreach (TreeNode subnode in rootNode.Nodes)
            {
                SetImages(subnode, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                var mytag = rootNode.Tag as TreeViewTag;
                if (groupFields.Contains(mytag.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;
                }
            }

        }

    }
}
