/*
 * Adds context-menu enablement rules and click handlers that act on the element browser's current
 * selection. The commands cover inserting family instances at points from
 * MyGeometry.GetLocationPointForGravityCenter, showing room data, calculating areas, sorting
 * marks, and checks for type changes, wall-join ends, zones and curtain walls. Each visibility
 * helper looks at the selected elements or the browser grid's selected cells and returns a bool or
 * sets a menu item's Visible. Several of them reject any element whose document is not the active
 * UI document. Click handlers pass their real work to TaskExecutor.ExecuteTaskModalOrModless. The
 * area and sort tasks also run between StartTransactionForModeless and CommitModelessTransaction,
 * then refresh the browser with the parameter they wrote. All of them share the _commandData,
 * _document and _elementBrowser fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Tallenex;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, Tallenex.Revit.LE.Extentions.Common.Interfaces.IModifyElementsController2
    {
        /// <summary>
        /// Shows the gravity-point item only when the selection is non-empty and every element has
        /// a category whose integer id is in the fixed list built below. For example, if one
        /// element's category id is outside the list, the item is hidden and the loop stops at that
        /// element. Nothing happens when the menu item itself is null.
        /// </summary>
        private void SetInsertGravityPointMenuItemVisibility(List<Element> selectedElements)
        {
            if (menuItemInsertGravityPoint != null)
            {
                // Starts out visible so that the loop only has to hide it. Reaching the end of the
                // loop without a break leaves it shown.
                menuItemInsertGravityPoint.Visible = true;
                List<int> validCategoriesForGravityPoint = new List<int>();
                validCategoriesForGravityPoint.Add(-2000011);
                validCategoriesForGravityPoint.Add(-2000035);
                validCategoriesForGravityPoint.Add(-2000032);
                validCategoriesForGravityPoint.Add(-2000100);
                validCategoriesForGravityPoint.Add(-2001300);
                validCategoriesForGravityPoint.Add(-2001330);
                validCategoriesForGravityPoint.Add(-2001320);

                if (selectedElements != null && selectedElements.Count > 0)
                {
                    foreach (Element element in selectedElements)
                    {
                        // An element that is null or has no category hides the item, the same as a
                        // category that is not in the list.
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            if (validCategoriesForGravityPoint.Contains(element.Category.Id.IntegerValue))
                            {
                                continue;
                            }
                            else
                            {
                                menuItemInsertGravityPoint.Visible = false;
                                break;
                            }
                        }
                        else
                        {
                            menuItemInsertGravityPoint.Visible = false;
                            break;
                        }
                    }
                }
                else
                {
                    // An empty or null selection also hides the item.
                    menuItemInsertGravityPoint.Visible = false;
                }
            }
        }



        private void menuItemInsertGravityPoint_Click(object sender, EventArgs e)
        {
            // The lambda captures sender and e so that the task method gets the same arguments,
            // whichever way the executor runs it.
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemInsertGravityPoint_ClickTask(sender, e));
        }


        /// <summary>
        /// Collects usable family types, computes one point per selected element, asks the user for
        /// a type, and places one instance of it per element. If an element comes from a link, its
        /// point is mapped through the link's transform first. Problems for each element are
        /// collected in messageList and shown together at the end. Any exception that escapes is
        /// shown with the component name.
        /// </summary>
        private void menuItemInsertGravityPoint_ClickTask(object sender, EventArgs e)
        {
            try
            {
                // Only element types of the generic model category are considered.
                ElementId categoryId = new ElementId((int)BuiltInCategory.OST_GenericModel);

                HashSet<ElementId> addFamilyElementIDs = new HashSet<ElementId>();

                FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elements = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                foreach (Element element in elements)
                {
                    if (element is FamilySymbol)
                    {
                        FamilySymbol targetedFamilySymbol = (FamilySymbol)element;
                        // Only family symbols whose hosting behavior is None go into the set, and
                        // the browser dialog later offers only these.
                        if (ElementInfoCS.GetFamilyHostingBehavior(targetedFamilySymbol) == FamilyHostingBehavior.None)
                        {
                            addFamilyElementIDs.Add(targetedFamilySymbol.Id);
                        }
                    }
                }

                // When no such symbol exists, the user gets a message and the method stops before
                // it reads the selection.
                if (addFamilyElementIDs == null || addFamilyElementIDs != null && addFamilyElementIDs.Count == 0)
                {
                    MessageBox.Show(Localization.GetString("messageNoPointBasedGenericSymbols"), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                List<Element> selElements = _elementBrowser.GetSelectedElements();
                // The selection count is kept for the final "inserted X of Y" message, so Y counts
                // every selected element, including ones that got no point.
                int selElementsCount = selElements.Count;
                int countAddedFamilyInstances = 0;

                string messageList = string.Empty;
                // Maps each element to its computed point. Any notes from the computation are
                // appended to messageList through the ref parameter. An empty or null result skips
                // the dialog and goes straight to regeneration and the message display.
                Dictionary<Element, XYZ> dictCenterPoint = MyGeometry.GetLocationPointForGravityCenter(selElements, ref messageList);
                if (dictCenterPoint != null && dictCenterPoint.Count > 0)
                {
                    FamilySymbol familySymbol = null;
                    // The category browser is configured as a plain pick-and-OK dialog restricted
                    // to the collected symbol ids.
                    CategoryBrowserForm formCategoryBrowser = new CategoryBrowserForm(null);
                    formCategoryBrowser.ShowKeepOldDimensionsCheckBox(false);
                    formCategoryBrowser.buttonEditFamilySetVisible(false);
                    formCategoryBrowser.buttonCloseVisible(true);
                    formCategoryBrowser.buttonOkVisible(true);
                    formCategoryBrowser.InitializeForSpecifiedFamilies(_commandData, addFamilyElementIDs, null);
                    formCategoryBrowser.Text = Localization.GetString("menuItemInsertGravityPoint");
                    // The loop repeats only when the picked element is not a FamilySymbol and the
                    // user confirms with OK. Cancelling the dialog, a null selection, a pick that
                    // cannot be resolved, or a completed insertion all leave the loop.
                    while (true)
                    {
                        if (formCategoryBrowser.ShowDialog() != DialogResult.OK || formCategoryBrowser.SelectedElementId == null)
                        {
                            break;
                        }

                        // The link list is rebuilt each time the loop runs. Any failure while
                        // reading links is swallowed, and the list falls back to empty.
                        List<LinkedDocumentInformation> linkedDocumentEPRs = new List<LinkedDocumentInformation>();
                        try
                        {
                            List<Element> revitLinksInstances = DocumentManager.GetLinkedDocumentsInstances(_document);
                            linkedDocumentEPRs = DocumentManager.GetLinkedDocumentsInformation(_document, DocumentManager.GetLinkedDocumentsFromLinkElements(revitLinksInstances, _document));

                        }
                        catch { }
                        if (linkedDocumentEPRs == null)
                        {
                            linkedDocumentEPRs = new List<LinkedDocumentInformation>();
                        }
                        // The host document is always appended with a null instance, so it stays
                        // in the list even when reading the links failed.
                        linkedDocumentEPRs.Add(new LinkedDocumentInformation(_document, null));

                        Element familyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, formCategoryBrowser.SelectedElementId);
                        if (familyElement == null)
                        {
                            break;
                        }

                        familySymbol = familyElement as FamilySymbol;
                        if (familySymbol != null)
                        {

                            // Each element gets its own try, so one failed insertion is recorded
                            // in messageList and the remaining elements are still processed.
                            foreach (KeyValuePair<Element, XYZ> kvp in dictCenterPoint)
                            {
                                if (kvp.Key != null && kvp.Value != null)
                                {
                                    try
                                    {
                                        XYZ originalCenterPoint = kvp.Value;
                                        // Returns the entries from the link list that
                                        // GetLinkedDocumentEPP pairs with this element. An empty
                                        // or null result sends the element to the plain insertion
                                        // in the else branch.
                                        List<LinkedDocumentInformation> linkedDocumentInformationEPRs = DocumentManager.GetLinkedDocumentEPP(linkedDocumentEPRs, kvp.Key);
                                        FamilyInstance fi = null;
                                        if (linkedDocumentInformationEPRs != null && linkedDocumentInformationEPRs.Count > 0)
                                        {
                                            foreach (LinkedDocumentInformation linkedDocumentInformationEPR in linkedDocumentInformationEPRs)
                                            {
                                                // Entries with no link instance, such as the host
                                                // entry added above, get no transform and are
                                                // inserted at the untransformed point.
                                                if (linkedDocumentInformationEPR != null && linkedDocumentInformationEPR.instance == null)
                                                {
                                                    // Each insertion passes the selected element as the
                                                    // host argument of NewFamilyInstance. An exception
                                                    // here is not caught by the inner try, so it skips
                                                    // the count and ends up in messageList.
                                                    fi = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(kvp.Value, familySymbol, kvp.Key, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                                }
                                                else if (linkedDocumentInformationEPR != null && linkedDocumentInformationEPR.instance != null)
                                                {
                                                    try
                                                    {
                                                        //get transform of linked revitdocument
                                                        originalCenterPoint = linkedDocumentInformationEPR.instance.GetTransform().OfPoint(kvp.Value);
                                                        fi = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(originalCenterPoint, familySymbol, kvp.Key, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        else//element has no link, thus it corresponds to current revit document
                                        {
                                            fi = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(originalCenterPoint, familySymbol, kvp.Key, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                        }

                                        // fi keeps the last instance that was created successfully
                                        // for this element. As a result, the count rises by at
                                        // most one per element, even when several link entries
                                        // each produced an instance.
                                        if (fi != null)
                                        {
                                            countAddedFamilyInstances++;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The message records the element's integer id, its name
                                        // and the exception text, and each entry ends with a
                                        // semicolon and a newline.
                                        messageList = messageList + " - " + string.Format(Localization.GetString("messageErrorWhileInsertingGravityCenter"), kvp.Key.Id.IntegerValue.ToString(), kvp.Key.Name, ex.Message) + ";\n";
                                    }
                                }
                            }
                            MessageBox.Show(string.Format(Localization.GetString("messageInsertedGravityPoints"), countAddedFamilyInstances, selElementsCount), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            // After one successful pick and the insertion pass, the dialog loop
                            // ends.
                            break;
                        }

                        // This is reached when the picked element is not a FamilySymbol. OK shows
                        // the browser again. Cancel returns at once, which skips regeneration and
                        // the accumulated messages.
                        if (MessageBox.Show(Localization.GetString("messageFamilySymbolWasNotRetrieved"), Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                }
                try
                {
                    // Regeneration and the view refresh are best effort, and any failure is
                    // ignored.
                    _commandData.Application.ActiveUIDocument.Document.Regenerate();
                    _commandData.Application.ActiveUIDocument.RefreshActiveView();
                }
                catch { }

                // This shows notes from the point computation and insertion errors together, after
                // the summary message.
                if (!string.IsNullOrEmpty(messageList))
                {
                    MessageBox.Show(messageList, Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Returns true only if every element is in the active UI document and has a category id
        /// other than the fixed grid-check value. An empty list gives true. Any exception, such as
        /// one from an element without a category, is logged and gives false.
        /// </summary>
        private static bool SetSortMarkMenuVisible(List<Element> elements, ExternalCommandData commandData)
        {
            ElementId categoryIdGrid = new ElementId(-2000220);
            foreach (Element element in elements)
            {
                try
                {
                    if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    {
                        return false;
                    }

                    if (element.Category.Id.IntegerValue == categoryIdGrid.IntegerValue)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" aaaa  ", ex);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Requires all selected grid cells to be in one column. The check then fails for any cell
        /// where the column name is in the row's hidden HashSet of parameter names and the element
        /// is not read-only. It also fails when the column is writable but the element's type lacks
        /// that parameter, or has it read-only. Elements with no type element are skipped. Every
        /// other case passes. A selection that spans columns returns false.
        /// </summary>
        private bool CheckForTypeParameters(ExternalCommandData commandData)
        {
            if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
            {
                foreach (DataGridViewCell dataGridViewCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                {
                    // Each row carries two hidden cells. "AGAElementHIDParameters" holds a HashSet
                    // of parameter names, and "AGAElementHid" holds the ElementInfoCS that wraps
                    // the element.
                    HashSet<string> typeParameters = (HashSet<string>)_elementBrowser.bidBrowser.dataGridView.Rows[dataGridViewCell.RowIndex].Cells["AGAElementHIDParameters"].Value;
                    ElementInfoCS ecs = (ElementInfoCS)_elementBrowser.bidBrowser.dataGridView.Rows[dataGridViewCell.RowIndex].Cells["AGAElementHid"].Value;
                    if (!DocumentManager.IsActiveUIDocument(commandData.Application, ecs.Element.Document))
                    {
                        return false;
                    }

                    // Both branches here lead to false for one combination only: the column name
                    // is in the set and ecs.ReadOnly is false.
                    if (!(typeParameters.Contains(_elementBrowser.bidBrowser.dataGridView.Columns[dataGridViewCell.ColumnIndex].Name)) || ecs.ReadOnly)
                    {
                        if (!(_elementBrowser.bidBrowser.dataGridView.Columns[dataGridViewCell.ColumnIndex].ReadOnly))
                        {
                            Element elementType = ElementInfoCS.GetObjectTypeAsElement(ecs.Element, null);
                            if (elementType == null)
                            {
                                continue;
                            }

                            // The type parameter is looked up by the column name, so the column's
                            // Name must match the parameter name for the check to find it.
                            Parameter parameterType = elementType.get_Parameter(dataGridViewCell.OwningColumn.Name);
                            if (!(parameterType != null && !parameterType.IsReadOnly))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Elements with a null category are skipped. The first non-null category sets
        /// singleCategoryId, and any later category with a different integer value returns false.
        /// For example, categories A, null, A give true with A as the id. An empty or category-less
        /// list gives true with singleCategoryId still null.
        /// </summary>
        public bool IsElementsOfSingleCategory(List<Autodesk.Revit.DB.Element> elements, out ElementId singleCategoryId)
        {
            singleCategoryId = null;
            foreach (Autodesk.Revit.DB.Element element in elements)
            {

                if (element.Category != null)
                {
                    if (singleCategoryId == null)
                    {
                        singleCategoryId = element.Category.Id;
                    }
                    else if (singleCategoryId.IntegerValue != element.Category.Id.IntegerValue)
                    {
                        return false;
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Returns true only when every selected element is a FamilyInstance in the active UI
        /// document that reports CanHaveTypeAssigned. An empty list gives true.
        /// </summary>
        private bool SetReplaceTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {

            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                if (element is FamilyInstance)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (!(familyInstance.CanHaveTypeAssigned()))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;

                }

            }


            return true;
        }

        /// <summary>
        /// Applies the same checks as SetReplaceTypeVisible and also requires that all instances
        /// share one family. familyId uses -1 as the "not yet set" marker. For example, family ids
        /// 500, 500 give true, while 500, 600 return false at the second instance.
        /// </summary>
        private bool SetChangeTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int familyId = -1;
            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                if (element is FamilyInstance)
                {
                    FamilyInstance fi = element as FamilyInstance;

                    if (!(fi.CanHaveTypeAssigned()))
                    {
                        return false;
                    }
                    else
                    {
                        if (familyId == -1)
                        {
                            familyId = fi.Symbol.Family.Id.IntegerValue;
                        }
                        else
                        {
                            if (familyId == fi.Symbol.Family.Id.IntegerValue)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;

                }

            }


            return true;
        }

        /// <summary>
        /// Only the first element decides the result. A non-Wall returns false. When both ends
        /// already allow joins, it returns false, and otherwise it returns true. An empty list
        /// gives false.
        /// </summary>
        private bool SetAllowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall wall = null;
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    wall = element as Wall;
                    if (wall == null)
                    {
                        continue;
                    }
                    // Indices 0 and 1 are the two ends of the wall.
                    bool flag = WallUtils.IsWallJoinAllowedAtEnd(wall, 0);
                    bool flag2 = WallUtils.IsWallJoinAllowedAtEnd(wall, 1);
                    if (flag && flag2)
                    {
                        return false;
                    }
                    if (!flag && !flag2)
                    {
                        return true;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// This mirrors SetAllowWallJoinsEndEnabled for the opposite command and is also decided by
        /// the first element only. It returns true when at least one end allows joins and false
        /// when neither end does, or when the first element is not a Wall. An empty list gives
        /// false.
        /// </summary>
        private bool SetDisallowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall wall = null;
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    wall = element as Wall;
                    if (wall == null)
                    {
                        continue;
                    }
                    bool flag = WallUtils.IsWallJoinAllowedAtEnd(wall, 0);
                    bool flag2 = WallUtils.IsWallJoinAllowedAtEnd(wall, 1);
                    if (flag && flag2)
                    {
                        return true;
                    }
                    if (!flag && !flag2)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Every element must be in the active UI document and have a category. Elements are
        /// counted when their category's integer id equals the fixed value. The result is true only
        /// when all elements were counted and there was at least one. For example, 3 of 3 gives
        /// true, while 2 of 3 or 0 of 0 gives false.
        /// </summary>
        private bool SetAllowDisallowWallJoinsEndMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int countAllCategoryWallsElements = 0;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                if (element.Category == null)
                {
                    return false;
                }

                if (element.Category.Id.IntegerValue == -2000011)
                {
                    countAllCategoryWallsElements++;
                }

            }

            if (countAllCategoryWallsElements == elements.Count && countAllCategoryWallsElements != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }






        /// <summary>
        /// Returns true only when every element is a Wall in the active UI document whose
        /// WallType.Kind is Curtain. An empty list gives true.
        /// </summary>
        private bool SetReplaceCurtainWallWithWindow(List<Element> selectedElements, ExternalCommandData commandData)
        {
            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                Wall wallElement = element as Wall;
                if (wallElement != null)
                {
                    if (wallElement.WallType.Kind == WallKind.Curtain)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }



        #region menu command implementation

        public void menuItemShowRoomDataLessWall_Click(object sender, EventArgs e)
        {
            ShowRoomsData(Common.Controls.RoomData.HellperClasses.WallCalculationMetod.LessWall);
        }

        public void menuItemShowRoomsDataByCeilingHeight_Click(object sender, EventArgs e)
        {
            ShowRoomsData(Common.Controls.RoomData.HellperClasses.WallCalculationMetod.CeilingHeight);
        }

        /// <summary>
        /// Builds a selection table, lets RoomWalls.GetRoomsWalls fill ds using the chosen wall
        /// calculation method, and shows the result in a dialog. No dialog appears when the
        /// selection is empty or GetRoomsWalls returns false.
        /// </summary>
        private void ShowRoomsData(Common.Controls.RoomData.HellperClasses.WallCalculationMetod oWallCalculationMetod)
        {
            DataTable dataTableRoomIDs = GetSelectionIds();

            DataSet ds = new DataSet();

            if (dataTableRoomIDs != null)
            {
                bool b = false;
                b = Common.Controls.RoomData.HellperClasses.RoomWalls.GetRoomsWalls(_commandData, ref ds, ref dataTableRoomIDs, oWallCalculationMetod, false, true, null, true);
                if (!b)
                {
                    return;
                }

                Common.Controls.RoomData.Forms.FormShowRoomsData frm = new Common.Controls.RoomData.Forms.FormShowRoomsData(ds.Tables["RoomCurves"], dataTableRoomIDs, _commandData, "MultipleSegmentDataCompact");
                // The form is told to start its own transaction when the browser's hosting form is
                // not modal.
                frm.initTransaction4Modless = !_elementBrowser.FindForm().Modal;
                frm.ShowDialog();
            }
            // ShowDialog blocks until the form closes, so "RoomCurves" is detached from ds only
            // after the form is done with it.
            if (ds.Tables.Contains("RoomCurves"))
            {
                ds.Tables.Remove("RoomCurves");
            }
        }

        /// <summary>
        /// Returns null for an empty or null selection. Otherwise it returns a table named
        /// "Selection" with one row per element, holding its integer id and the Element object.
        /// </summary>
        internal DataTable GetSelectionIds()
        {
            List<Element> elements = _elementBrowser.GetSelectedElements();
            if (elements == null)
            {
                return null;
            }
            if (elements.Count <= 0)
            {
                return null;
            }

            DataTable dataTableRoomIDs = new DataTable("Selection");
            // Columns.Add without a type creates a string column, so the integer id is stored as
            // text.
            dataTableRoomIDs.Columns.Add("Id");
            dataTableRoomIDs.Columns.Add("ElementObject", typeof(Element));

            foreach (Element element in elements)
            {
                dataTableRoomIDs.Rows.Add(element.Id.IntegerValue, element);
            }

            return dataTableRoomIDs;
        }

        /// <summary>
        /// If the first condition fails, IsSelectedCellsOnSameRow must be false, so the else branch
        /// always runs in that case. An element outside the active UI document returns false at
        /// once. A category id other than the fixed value only clears result, and the loops go on.
        /// Any exception, such as a cell without an ElementInfoCS, gives false.
        /// </summary>
        private bool SetMenuItemSetZone(ExternalCommandData commandData)
        {
            bool result = true;
            try
            {
                if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 || _elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    foreach (DataGridViewCell selectedCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    {
                        DataGridViewRow dataGridViewRow = selectedCell.OwningRow;
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)dataGridViewRow.Cells["AGAElementHid"].Value).Element.Document))
                        {
                            return false;
                        }
                        if (((ElementInfoCS)dataGridViewRow.Cells["AGAElementHid"].Value).Element.Category.Id.IntegerValue != -2003600)
                        {
                            result = false;
                        }


                    }
                }
                else if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // With several rows, both the selected rows and the selected cells are
                    // checked, so cell selections that span rows are covered too.
                    foreach (DataGridViewRow dataGridViewRow in _elementBrowser.bidBrowser.dataGridView.SelectedRows)
                    {
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)dataGridViewRow.Cells["AGAElementHid"].Value).Element.Document))
                        {
                            return false;
                        }
                        if (((ElementInfoCS)dataGridViewRow.Cells["AGAElementHid"].Value).Element.Category.Id.IntegerValue != -2003600)
                        {
                            result = false;
                        }

                    }

                    foreach (DataGridViewCell dataGridViewCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    {
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)dataGridViewCell.OwningRow.Cells["AGAElementHid"].Value).Element.Document))
                        {
                            return false;
                        }
                        if (((ElementInfoCS)dataGridViewCell.OwningRow.Cells["AGAElementHid"].Value).Element.Category.Id.IntegerValue != -2003600)
                        {
                            result = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        #region CalculateAreas
        private void menuItemCalculateAreas_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateAreas_ClickTask(sender, e));
        }

        /// <summary>
        /// The transaction is started before any data is read and is committed in finally, whether
        /// the calculation succeeded, did nothing, or threw.
        /// </summary>
        private void menuItemCalculateAreas_ClickTask(object sender, EventArgs e)
        {
            Category c = null;
            string parameterName = string.Empty;
            List<Element> aelementArea = new List<Element>();
            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            try
            {
                StartTransactionForModeless(Localization.GetString("menuItemCalculateAreas"));
                // This fills c and parameterName from the grid. Only a non-blank parameter name
                // leads to any calculation.
                if (Modify2MenuCommands.CalculateAreas.CalculateAreasGetDataFromDataGrid(ref c, ref parameterName, ref aelementArea, ref dataGridView, _commandData.Application.ActiveUIDocument.Document))
                {
                    if (!string.IsNullOrWhiteSpace(parameterName))
                    {
                        aelementArea = _elementBrowser.GetSelectedElements();
                        // A selection of exactly one element widens the target to every browser
                        // element of its category. For example, selecting one element of a
                        // category with 40 rows calculates all 40.
                        if (aelementArea.Count == 1 && c != null)
                        {
                            aelementArea = _elementBrowser.GetAllElementsAsElementsForCategory(c.Id.IntegerValue);
                        }

                        BID.ModifyElementsMenuItems.CalculateAreas calculateAreas = new BID.ModifyElementsMenuItems.CalculateAreas(_commandData);
                        calculateAreas.Calculate(aelementArea, parameterName);

                        // The parameter is then added to the browser's column lists and refreshed,
                        // so the new values appear without a full reload.
                        _elementBrowser.AddToAllParametersIfNeeded(parameterName, aelementArea);
                        _elementBrowser.AddToSelectedParameters(parameterName);
                        _elementBrowser.RefreshDataLIGHT(parameterName,null, true, true);
                    }

                }
            }
            catch
            {
                // do nothing - errors happen if the user deletes the a right away
            }
            finally
            {
                CommitModelessTransaction();
            }
        }
        #endregion

        #region ToolStripMenuItemSortMark

        private void menuItemSortMark_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSortMark_ClickTask(sender, e));
        }

        /// <summary>
        /// A selection whose first element has the fixed category id is passed to
        /// menuItemSortGrids_Click. Otherwise SortMark.Sort runs on the parameter and elements
        /// gathered from the grid. Both paths share one modeless transaction, which is committed in
        /// finally.
        /// </summary>
        private void menuItemSortMark_ClickTask(object sender, EventArgs e)
        {
            try
            {
                
                StartTransactionForModeless(Localization.GetString("FormSortMark_TabPageSortMark"));
                Category c = null;
                string parameterMark = null;
                List<Element> elementsSortMark = null;
                List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                // Only the first selected element's category is checked, and a selection with any
                // count is redirected when that element matches.
                if (selectedElements.Count > 0 && selectedElements[0].Category.Id.IntegerValue == -2000220)
                {
                    menuItemSortGrids_Click(null, null);
                }
                else
                {
                    if (ToolStripMenuItemSortMarkGetData(ref c, ref parameterMark, ref elementsSortMark))
                    {
                        // With zero or one gathered element, null is passed to Sort instead of the
                        // list.
                        if (elementsSortMark.Count == 1 || elementsSortMark.Count == 0)
                        {
                            elementsSortMark = null;
                        }
                        if (string.IsNullOrWhiteSpace(parameterMark))
                        {
                            // Returning here still runs the finally block and commits the
                            // transaction.
                            return;
                        }
                        else
                        {
                            string libloc = this.LibraryLocation;
                            if (SortMark.SortMark.Sort(_commandData, c, parameterMark, ref elementsSortMark, libloc, false, true))
                            {
                                // The browser's parameter lists are updated only when Sort reports
                                // success. The elementsSortMark list passed by ref is the one Sort
                                // left behind.
                                _elementBrowser.AddToAllParametersIfNeeded(parameterMark, elementsSortMark);
                                _elementBrowser.AddToSelectedParameters(parameterMark);
                                _elementBrowser.RefreshDataLIGHT(parameterMark ,null, true, true);
                            }
                        }
                    }
                }
            }
            catch
            {
                // do nothing - errors happen if the user deletes the a right away
            }
            finally
            {
                CommitModelessTransaction();
            }
            // This runs after the try/finally completes normally. The blank-parameter return above
            // leaves the method before this point.
            Tallenex.Gui.Forms.Progress.Hide();
        }
        #endregion

        #endregion
    }
}
