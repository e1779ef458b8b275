/*
 * Prepares the bid browser control for two modes. In the openings mode the visible column list
 * gains the opening helper columns, the tree view controller is pointed back at this control, and
 * the tree is rebuilt. In the cut-opening mode the list gains the cut-out helper columns and no
 * rebuild happens. A second table, ElementRelations, holds pairs of unique ids linking an element
 * to the element it joins to. Lookup helpers scan the main table, ElementRelations and
 * AdditionalInfo row by row and return the first match. FindCreteChangeRow finds or creates the
 * tree node that groups a row by its change type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ServiceModel;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Enums;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LorroZo.Common.EventHandlers;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;

using System.Data;

using Tallenex.GetParameter;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Controllers;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        #region Public Methods

        /// <summary>
        /// Holds the literal "UNIQUE_ID", the same column name that ADDITIONAL_INFO_Add writes. It
        /// is a public static field that is not readonly, so any code can reassign it.
        /// </summary>
        public static string UNIQUEIDSatic = "UNIQUE_ID";

        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);
        /// <summary>
        /// A generic predicate that takes one value of type T and returns a bool.
        /// </summary>
        public delegate bool ShowRow<T>(T x);
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);

        /// <summary>
        /// Each helper column is added only when missing, so calling this again does not create
        /// duplicates. A non-null caller list is changed in place and then kept as _visibleColumns.
        /// _document comes from the active UI document, while currentDocument is used only for the
        /// openings persistence. The other fields must be set before UpdateTree runs at the end.
        /// </summary>
        public void InitOpenings(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Autodesk.Revit.DB.Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;
            // A null list is replaced, so the openings mode accepts no column list at all.
            if (visibleColumns == null)
                visibleColumns = new List<string>();
            if (!visibleColumns.Contains(UNIQUEID))
                visibleColumns.Add(UNIQUEID);
            if (!visibleColumns.Contains("OpeningInfo"))
                visibleColumns.Add("OpeningInfo");
            if (!visibleColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
            {
                visibleColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            }
            if (!visibleColumns.Contains("PelreLiaHasWHParam"))
            {
                visibleColumns.Add("PelreLiaHasWHParam");
            }
            if (!visibleColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                visibleColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }
            if (!visibleColumns.Contains(Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                visibleColumns.Add(Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            _visibleColumns = visibleColumns;
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            // The active document is read from commandData, so commandData, its Application and
            // its ActiveUIDocument must be non-null here.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new Autodesk.Revit.UI.UIDocument(_document);
            // GetFilter must fill _filter before DeserializeSelected is called on the next line,
            // so these two lines must stay in this order.
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;

            // The persistence is loaded from the currentDocument argument, which may differ from
            // _document above.
            _openingsPersistance = Openings.OpeningsProjectInfoPersistence.Init(currentDocument, true);

            // The first call creates an OpeningsTreeView controller. Later calls keep an existing
            // OpeningsTreeView or OpeningsTreeViewReverse and only re-point its bidBrowser at this
            // control. A controller of any other type is left untouched.
            if (treeViewController == null)
            {
                var controller = new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.OpeningsTreeView();

                controller.bidBrowser = this;
                treeViewController = controller;
            }
            else if (treeViewController is Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.OpeningsTreeView)
            {
                var controller = treeViewController as Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.OpeningsTreeView;

                controller.bidBrowser = this;
                treeViewController = controller;
            }
            else if (treeViewController is Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.OpeningsTreeViewReverse)
            {
                var controller = treeViewController as Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.OpeningsTreeViewReverse;

                controller.bidBrowser = this;
                treeViewController = controller;
            }

            // A new display controller is created on every call, and it is set to show host rows.
            _displayDTController = new Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ShowDataTableOpenings() { showHostRows = true };

            // The tree is rebuilt only after the columns, table, filter and controllers above are
            // in place.
            UpdateTree();
        }

        /// <summary>
        /// Works like InitOpenings but adds the cut-out helper columns instead. visibleColumns must
        /// not be null, because Contains is called on it directly. This method does not set up a
        /// tree view controller or a display controller and does not call UpdateTree.
        /// </summary>
        public void InitCutOpening(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Autodesk.Revit.DB.Document currentDocument)
        {
            _visibleColumns = visibleColumns;

            if (!_visibleColumns.Contains(VIRTUAL_ROW))
            {
                _visibleColumns.Add(VIRTUAL_ROW);
            }
            if (!_visibleColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            }
            if (!_visibleColumns.Contains(UNIQUEID))
            {
                _visibleColumns.Add(UNIQUEID);
            }
            if (!_visibleColumns.Contains("COPseudoUID"))
            {
                _visibleColumns.Add("COPseudoUID");
            }
            if (!_visibleColumns.Contains("PelreLiaElementPair"))
            {
                _visibleColumns.Add("PelreLiaElementPair");
            }
            if (!_visibleColumns.Contains("PelreLiaCutOut"))
            {
                _visibleColumns.Add("PelreLiaCutOut");
            }
            if (!_visibleColumns.Contains(GlobalConstantsBid.AGAElementHIDParameters_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.AGAElementHIDParameters_ParameterName);
            }
            if (!_visibleColumns.Contains(GlobalConstantsBid.AGAElementHid_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.AGAElementHid_ParameterName);
            }
            if (!_visibleColumns.Contains(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName);
            }

            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new Autodesk.Revit.UI.UIDocument(_document);
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Rebuilds ElementRelations from scratch, so relations from an earlier call are discarded.
        /// Each tuple adds one row pairing the element's UniqueId with the row's "OpeningCutsUID"
        /// value.
        /// </summary>
        public void InitJoinTable(List<Tuple<ElementInfoCS, DataRow>> dTuples)
        {
            ElementRelations = new DataTable();
            ElementRelations.Columns.Add("ElementID");
            ElementRelations.Columns.Add("JoinsToElementID");
            
            foreach (var t in dTuples)
            {
                try
                {
                    // Any exception here is swallowed. A tuple with a null element or a missing
                    // "OpeningCutsUID" column is skipped, and the remaining tuples are still
                    // added.
                    ElementRelations.Rows.Add(t.Item1.Element.UniqueId, t.Item2["OpeningCutsUID"]);
                    ElementRelations.AcceptChanges();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Follows a relation forward. Only the first relation whose ElementID equals UniqueId is
        /// used, and the method returns every row of dt whose UNIQUEID equals that relation's
        /// JoinsToElementID. It returns an empty list when no relation matches.
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, DataTable dt)
        {
            List<DataRow> result = new List<DataRow>();

            foreach (DataRow drRel in ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {
                    EnumerableRowCollection<DataRow> queriedC =
                        from myRow in dt.AsEnumerable()
                        where myRow.Field<string>(UNIQUEID) == drRel["JoinsToElementID"].ToString()
                        select myRow;
                    // The break stops after the first matching relation, so later relations for
                    // the same element are ignored.
                    result = queriedC.ToList();
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same forward lookup as GetRelatedRows. It reads the relation's UNIQUEID and
        /// JOINS_TO_ELEMENT columns instead of the literal "ElementID" and "JoinsToElementID"
        /// names.
        /// </summary>
        public List<DataRow> GetRelatedRowsREFACTORED(string UniqueId, DataTable dt)
        {
            List<DataRow> result = new List<DataRow>();

            foreach (DataRow drRel in ElementRelations.Rows)
            {
                if (UniqueId == drRel[UNIQUEID].ToString())
                {
                    EnumerableRowCollection<DataRow> queriedC =
                        from myRow in dt.AsEnumerable()
                        where myRow.Field<string>(UNIQUEID) == drRel[JOINS_TO_ELEMENT].ToString()
                        select myRow;
                    result = queriedC.ToList();
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Follows relations backward. Every relation whose JOINS_TO_ELEMENT equals UniqueId
        /// contributes the dt rows whose UNIQUEID matches that relation's UNIQUEID. If two
        /// relations name the same element, its row appears twice in the result.
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo(string UniqueId, DataTable dt)
        {
            var relatedRows = ElementRelations.AsEnumerable()
                                        .Where(r => r[JOINS_TO_ELEMENT].ToString() == UniqueId);

            List<DataRow> result = new List<DataRow>();

            foreach (DataRow drRel in relatedRows)
            {
                EnumerableRowCollection<DataRow> queriedC =
                    from myRow in dt.AsEnumerable()
                    where myRow.Field<string>(UNIQUEID) == drRel[UNIQUEID].ToString()
                    select myRow;
                result.AddRange(queriedC.ToList());
            }
            return result;
        }

        /// <summary>
        /// Get DataRow by UNIQUEID
        /// </summary>
        /// <param name="dt">DataTable in where row is searched</param>
        /// <param name="UniqueId"></param>
        /// <returns>Returns row from DataTable or null</returns>
        public DataRow GetDataRowUniqueID(DataTable dt, string UniqueId)
        {
            // A linear scan that returns the first match. An exception on a row, such as a missing
            // UNIQUEID column, is swallowed, so that row is treated as a non-match instead of
            // failing the search.
            foreach (DataRow r in dt.Rows)
            {
                try
                {
                    if (r[UNIQUEID].ToString() == UniqueId)
                    {
                        return r;
                    }
                }
                catch
                {
                }
            }
            return null;
        }


        /// <summary>
        /// Get DataRow by ElementID
        /// </summary>
        /// <param name="dt">DataTable in where row is searched</param>
        /// <param name="UniqueId"></param>
        /// <returns>Returns row from DataTable or null</returns>
        public DataRow GetAditionalInfoDataRowUniqueID(DataTable dt, string UniqueId)
        {
            foreach (DataRow r in dt.Rows)
            {
                try
                {
                    if (r["ElementID"].ToString() == UniqueId)
                    {
                        return r;
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetAditionalInfoDataRowUniqueID, but it compares against the UNIQUEID
        /// column instead of "ElementID".
        /// </summary>
        public DataRow GetAditionalInfoDataRowUniqueIDREFACTORED(DataTable dt, string UniqueId)
        {
            foreach (DataRow r in dt.Rows)
            {
                try
                {
                    if (r[UNIQUEID].ToString() == UniqueId)
                    {
                        return r;
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Searches by the openingID stored inside each row's OpeningInfo object rather than by a
        /// column value. An openingID of -1 never matches, so passing -1 as elId always returns
        /// null. Rows whose cell is not an OpeningInfo are skipped.
        /// </summary>
        public DataRow GetAditionalInfoDataRowOpInfoID(DataTable dt, int elId)
        {
            foreach (DataRow r in dt.Rows)
            {
                try
                {
                    var opinfo = r["OpeningInfo"] as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;
                    if (opinfo != null)
                    {
                        if (opinfo.openingID != -1 && opinfo.openingID == elId)
                        {
                            return r;
                        }
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        #endregion
        #region Row Manipulation Methods

        /// <summary>
        /// Removes only the first row with this unique id. Rows.Remove takes the row out of the
        /// table at once, rather than marking it as deleted.
        /// </summary>
        internal void MAIN_DATATABLE_DeleteByID(string uid)
        {
            DataRow dr = GetDataRowUniqueID(_dataTable, uid);
            if (dr != null)
            {
                _dataTable.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// Removes only the first relation whose ElementID equals uid. Relations that name uid on
        /// the JoinsToElementID side are kept.
        /// </summary>
        internal void RELATED_ELEMENT_DeleteByID(string uid)
        {
            DataRow dr = GetAditionalInfoDataRowUniqueID(ElementRelations, uid);
            if (dr != null)
            {
                ElementRelations.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// AdditionalInfo must be set before this is called. The match is on "ElementID", which
        /// ADDITIONAL_INFO_Add fills with the same uid.
        /// </summary>
        public void ADDITIONAL_INFO_DeleteByID(string uid)
        {
            DataRow dr = GetAditionalInfoDataRowUniqueID(AdditionalInfo, uid);
            if (dr != null)
            {
                AdditionalInfo.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same pair twice creates two relation rows.
        /// AcceptChanges commits the new row right away.
        /// </summary>
        internal void RELATED_ELEMENT_Add(string uid1, string uid2)
        {
            DataRow dr = ElementRelations.NewRow();
            dr["ElementID"] = uid1;
            dr["JoinsToElementID"] = uid2;
            ElementRelations.Rows.Add(dr);
            ElementRelations.AcceptChanges();
        }

        /// <summary>
        /// AdditionalInfo must already have the UNIQUE_ID, OpeningInfo, ElementID, change-type and
        /// IS_VIRTUAL_ROW columns, or the assignments throw. The uid is written to both UNIQUE_ID
        /// and ElementID so that either lookup finds the row. A new entry starts with change type
        /// None and is not virtual.
        /// </summary>
        internal void ADDITIONAL_INFO_Add(string uid, Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo)
        {
            DataRow dr = AdditionalInfo.NewRow();
            dr["UNIQUE_ID"] = uid;
            dr["OpeningInfo"] = openingInfo;
            dr["ElementID"] = uid;
            dr[Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName] = Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType.None;
            dr["IS_VIRTUAL_ROW"] = false;
            AdditionalInfo.Rows.Add(dr);
            AdditionalInfo.AcceptChanges();
        }

        #endregion

        #region Tree View Methods

        /// <summary>
        /// Returns the child of parent that groups dr by its change-type value, creating that child
        /// when none exists. The caller can then use the returned node as the parent for the next
        /// grouping level. When dr is null, parent is returned unchanged.
        /// </summary>
        public TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr, List<string> InvisibleGroupingFields)
        {
            if(dr != null)
            {
                string GroupingField = Tallenex.Revit.LorroZo.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName;

                object value = dr[GroupingField];

                TreeNode tnNew = null;

                // An existing child is reused when its tag's FieldValue equals the row's value.
                // Its caption is refreshed only when the value is an ElementChangeType, so renamed
                // change types show their current name.
                foreach (TreeNode t in parent.Nodes)
                {
                    Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag tag = t.Tag as Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag;

                    if (tag != null)
                    {
                        if (value.Equals(tag.FieldValue))
                        {
                            string caption = "";
                            if (dr[GroupingField] is Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType)
                            {
                                caption = Tallenex.Revit.LorroZo.Common.Openings.ElementChangeTypeUtils.GetName((Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType)dr[GroupingField]);

                                tag.Caption = caption;
                                t.Tag = tag;
                            }

                            tnNew = t;
                            break;
                        }
                    }
                }

                if (tnNew == null)
                {
                    Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag tvtag = null;

                    string tn = "";
                    Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewNodeStyle tree_view_node_style = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewNodeStyle();

                    // When the value is not an ElementChangeType the cast throws and is swallowed.
                    // tn then stays empty and the default node style is kept, which sends control
                    // to the fallback branches below.
                    try
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType tmpechangetype = (Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType)dr[GroupingField];
                        tn = Tallenex.Revit.LorroZo.Common.Openings.ElementChangeTypeUtils.GetName(tmpechangetype);
                        tree_view_node_style = Tallenex.Revit.LorroZo.Common.Openings.ElementChangeTypeUtils.GetTreeViewNodeStyle(tmpechangetype);
                    }
                    catch
                    {
                    }

                    // A null or empty value gets the shared "empty" caption from the message
                    // texts. The tag still stores the original value, so later rows with the same
                    // empty value find this node.
                    if (value == null || string.IsNullOrEmpty(value.ToString()))
                    {
                        tnNew = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                        tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, value, tn, tree_view_node_style);
                    }
                    else
                    {
                        if(tn != "")
                        {
                            tnNew = parent.Nodes.Add(tn);
                            tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, value, tn, tree_view_node_style);
                        }
                        else
                        {
                            // Without a change-type name, a field that is not hidden is labeled
                            // with the raw value text. InvisibleGroupingFields must be non-null to
                            // reach this check.
                            if (!InvisibleGroupingFields.Contains(GroupingField))
                            {
                                tnNew = parent.Nodes.Add(value.ToString());
                                tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, value, tn, tree_view_node_style);
                            }
                            else
                            {
                                string OpeningFamilyName = string.Empty;
                                string tmpstr = string.Empty;
                                string displayString = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space space = null;

                                Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType tmpechangetype = Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType.None;
                                bool isChangeTypeok = false;
                                // The cast is tried again here. It succeeds only when the value is
                                // an ElementChangeType whose GetName returned an empty string.
                                try
                                {
                                    tmpechangetype = (Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType)dr[GroupingField];
                                    isChangeTypeok = true;
                                }
                                catch
                                {
                                }
                                if (isChangeTypeok)
                                {
                                    switch (tmpechangetype)
                                    {
                                        case Tallenex.Revit.LorroZo.Common.Openings.ElementChangeType.New:
                                            tnNew = parent.Nodes.Add("New Opening");
                                            // A fresh Guid is stored as the tag's FieldValue, so
                                            // no later row ever equals it. Each New row therefore
                                            // gets its own "New Opening" node instead of sharing
                                            // one.
                                            tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, System.Guid.NewGuid().ToString(), "New Opening", tree_view_node_style);
                                            break;
                                        default:                                            
                                            break;
                                    }
                                }
                                else
                                {
                                    // For a value that is not a change type, the node is labeled
                                    // from the element in the "AGAElementHid" column. For example,
                                    // an element with display string "Door" and id 1234 is shown
                                    // as "Door;  ID : 1234". Rows without an ElementInfoCS get the
                                    // "New Window Opening" label.
                                    ElementInfoCS r = dr["AGAElementHid"] as ElementInfoCS;

                                    if (r != null)
                                    {
                                        ElementInfoCS.GetFamilyAndTypeInfo(r.Element, out OpeningFamilyName, out tmpstr, out displayString, out space);
                                        tnNew = parent.Nodes.Add(displayString + ";  ID : " + r.Element.Id.IntegerValue.ToString());
                                        tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, value, tn, tree_view_node_style);
                                    }
                                    else
                                    {
                                        tnNew = parent.Nodes.Add("New Window Opening");
                                        tvtag = new Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes.TreeViewTag(GroupingField, value, tn, tree_view_node_style);
                                    }
                                }
                            }
                        }                        
                    }

                    // The tag is attached before the style is applied. The style is applied only
                    // when a tag was built.
                    tnNew.Tag = tvtag;

                    if (tvtag != null)
                        tvtag.ApplyStyleToNode(tnNew);
                }
                // The found or created node becomes the return value, so a caller can nest the
                // next grouping level under it.
                parent = tnNew;
            }
            return parent;
        }

        #endregion
    }
}
