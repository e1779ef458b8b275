/*
 * Handles the grid's context-menu actions that delete family types and rename types, families and
 * parameters. Each handler reads the selected rows or cells and looks up the matching oFamily
 * records in UserFamilies by the row's full-path cell. It marks those records with an ActionStatus
 * and changes names in place, then calls DataManager.UpdateDataTableEntries to refresh the grid's
 * data table. A handler that makes a change copies the current XMLInformation, appends a
 * timestamped localized summary to its ModificationDescription (cleared first when steps is 0),
 * and passes the copy to ReininBrowserData. Exceptions are caught and ignored, except in the
 * parameter rename, which shows their message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Tallenex.Mui;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// functions added at BidBrowser
    /// </summary>
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        #region Menu Items

        /// <summary>
        /// Marks the types in the selected rows for deletion. It groups the rows by family path and
        /// asks about families whose every type is selected. For the other families it sets each
        /// chosen type's TypeStatus action to DeleteType, then refreshes the grid and the browser
        /// data.
        /// </summary>
        private void menuItemDeleteType_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Nothing happens when GetSelectedRows returns null or an empty list.
                List<DataGridViewRow> rows = GetSelectedRows();

                if (rows != null && rows.Count > 0)
                {
                    // Both dictionaries are keyed by the family's oPath. deleteTypes collects the
                    // selected type names per family, and deleteFamilies keeps that family's
                    // record, so the two always share the same keys.
                    Dictionary<string, List<string>> deleteTypes = new Dictionary<string, List<string>>();
                    Dictionary<string, LoadFamily.XMLDataClases.oFamily> deleteFamilies = new Dictionary<string, LoadFamily.XMLDataClases.oFamily>();

                    foreach (DataGridViewRow row in rows)
                    {
                        // A row whose cells are missing or hold unexpected values throws inside
                        // this try and is skipped, and the remaining rows are still processed.
                        try
                        {
                            // Families are matched on the full-path cell; if several records share
                            // that path, only the first one is used.
                            IEnumerable<LoadFamily.XMLDataClases.oFamily> selectedFamily = UserFamilies.OFamily.Where(
                                        f => f.oPath.Equals(row.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString()));
                            if (selectedFamily != null && selectedFamily.Count() > 0)
                            {
                                LoadFamily.XMLDataClases.oFamily familyForDelete = selectedFamily.First();
                                // The first row of a family creates both dictionary entries, and
                                // later rows of the same family only add their type name. For
                                // example, two selected rows of family A give deleteTypes[A] a
                                // list of two names.
                                if (!deleteFamilies.ContainsKey(familyForDelete.oPath))
                                {
                                    deleteFamilies.Add(familyForDelete.oPath, familyForDelete);
                                    deleteTypes.Add(familyForDelete.oPath, new List<string>());//first delete type
                                }
                                // The type name is read from the FamilyTypeInfo object stored in
                                // this cell, not from the type-name column. Selecting the same
                                // type in two rows adds its name twice.
                                deleteTypes[familyForDelete.oPath].Add(((FamilyTypeInfo)row.Cells[ModifyGlobalConstants.column_ZALTEZACurrentFamilyTypeInfo].Value).typeName);
                            }
                        }
                        catch { }
                    }

                    // containsAllTypes becomes true once the user confirms deleting every type of
                    // one family, and after that the question is not asked again. hasDeletedTypes
                    // and deletedTypes record whether a partial deletion was found and hold its
                    // summary lines.
                    bool containsAllTypes = false;
                    bool hasDeletedTypes = false;
                    List<string> deletedTypes = new List<string>();
                    foreach (KeyValuePair<string, List<string>> typesForDelete in deleteTypes)
                    {
                        // Comparing the number of selected names with the family's type count
                        // detects that all types were chosen. For example, 3 selected of 3 types
                        // raises the question, while 2 of 3 goes to the partial branch below.
                        if (typesForDelete.Value.Count == deleteFamilies[typesForDelete.Key].Types.Count && !containsAllTypes)
                        {
                            //if user want to delete all types its question if really want that
                            if (MessageBox.Show(string.Format(Localization.GetString("messageCanNotDeleteAllTypes"),
                                deleteFamilies[typesForDelete.Key].oFamilyName
                                ), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                //for delete family
                                containsAllTypes = true;
                            }
                            else
                            {
                                //if continue for current family cancel
                                continue;
                            }
                        }
                        else if (typesForDelete.Value.Count != deleteFamilies[typesForDelete.Key].Types.Count)
                        {
                            //for delete just types
                            var selectedFamily = UserFamilies.OFamily.Where(
                                   f => f.oPath.Equals(typesForDelete.Key));
                            // This first pass only collects the "family -> type" summary lines.
                            // Type statuses are set in the second loop, once it is known that at
                            // least one type will be deleted.
                            if (selectedFamily != null && selectedFamily.Count() > 0)
                            {
                                LoadFamily.XMLDataClases.oFamily familyForDelete = selectedFamily.First();

                                foreach (string type in typesForDelete.Value)
                                {
                                    foreach (LoadFamily.XMLDataClases.oType t in familyForDelete.Types)
                                    {
                                        if (t.TypeName.Equals(type))
                                        {
                                            string info = familyForDelete.oFamilyName + " -> " + t.TypeName;
                                            // The Contains check keeps a type selected twice from
                                            // appearing twice in the summary.
                                            if (!deletedTypes.Contains(info))
                                            {
                                                deletedTypes.Add(info);
                                            }
                                            if (!hasDeletedTypes)
                                            {
                                                hasDeletedTypes = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only partial deletions set hasDeletedTypes, so a selection made up only of
                    // whole families ends with the "no type was set as deleted" message.
                    if (hasDeletedTypes)
                    {
                        // The handler works on a copy of the controller's XMLInformation, and it
                        // is this copy, with the new description, that ReininBrowserData receives.
                        XMLInformation info = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                        string delTypes = string.Empty;
                        // Joins the summary lines with newlines and adds none after the last one.
                        // For example, ["A -> T1", "A -> T2"] becomes "A -> T1\nA -> T2".
                        for (int i = 0; i < deletedTypes.Count; i++)
                        {
                            if (i != deletedTypes.Count - 1)
                            {
                                delTypes += deletedTypes[i] + "\n";
                            }
                            else
                            {
                                delTypes += deletedTypes[i];
                            }
                        }


                        var description = string.Format(Localization.GetString("messageDeletedTypes"), CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), delTypes);
                        // When steps is 0 the copied description is cleared first, so the result
                        // holds only two newlines followed by this entry. Otherwise the entry is
                        // appended to the existing text after a blank line.
                        if (steps == 0)
                        {
                            info.ModificationDescription = string.Empty;
                        }
                        info.ModificationDescription = (info.ModificationDescription + "\n\n" + description);

                        // The second pass repeats the partial-family test, so families whose types
                        // were all selected are left unmarked here as well.
                        foreach (KeyValuePair<string, List<string>> typesForDelete in deleteTypes)
                        {
                            if (typesForDelete.Value.Count != deleteFamilies[typesForDelete.Key].Types.Count)
                            {
                                //for delete just types
                                var selectedFamily = UserFamilies.OFamily.Where(
                                       f => f.oPath.Equals(typesForDelete.Key));
                                if (selectedFamily != null && selectedFamily.Count() > 0)
                                {
                                    LoadFamily.XMLDataClases.oFamily familyForDelete = selectedFamily.First();

                                    foreach (string type in typesForDelete.Value)
                                    {
                                        foreach (LoadFamily.XMLDataClases.oType t in familyForDelete.Types)
                                        {
                                            if (t.TypeName.Equals(type))
                                            {
                                                // TypeStatus is created only when missing. An
                                                // existing status keeps its other fields, and only
                                                // its action is overwritten with DeleteType.
                                                if (t.TypeStatus == null)
                                                {
                                                    t.TypeStatus = new FamilyAndTypeInfo();
                                                }

                                                t.TypeStatus.action = ActionStatus.DeleteType;
                                            }
                                        }
                                    }

                                    // Refreshes this family's rows in the grid's data table once,
                                    // after all of its selected types are marked. _dataTable and
                                    // _currentDataGridRows are passed by ref, so the call may
                                    // replace them.
                                    DataManager.UpdateDataTableEntries(ref _dataTable, familyForDelete, _document, UserFamilies, ref _currentDataGridRows);
                                }
                            }
                        }
                        //setting type and families as deleted
                        ReininBrowserData(null, info, false, true);
                    }
                    else
                    {
                        // Shown when no partial deletion was found, including when the user
                        // declined every whole-family question.
                        MessageBox.Show(
                                Localization.GetString("messageNoTypeWasSetAsDeleted"),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }


                }
            }
            catch { }
        }

        /// <summary>
        /// Asks for a new type name, prefilled from the row of the first selected cell, and renames
        /// the matching type in each selected row's family. Each old name is recorded in
        /// TypeStatus.OldTypeName.
        /// </summary>
        private void menuItemRenameTypeName_Click(object sender, EventArgs e)
        {
            try
            {
                FormGetValue gettingNameForm = new FormGetValue(Localization.GetString("menuItemRenameTypeName"), typeof(string));
                // The prefill uses the row of the first selected cell, which need not be the first
                // row returned by GetSelectedRows.
                gettingNameForm.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_TypeName].Value.ToString();

                // The loop shows the dialog again only when the entered name fails validation. Any
                // other outcome, including Cancel, reaches the break below and ends the handler.
                while (true)
                {
                    gettingNameForm.ShowDialog();
                    if (gettingNameForm.DialogResult == DialogResult.OK)
                    {
                        // CheckForValidName receives the trimmed text and the two localized
                        // messages. A false result continues the loop, so the same form is shown
                        // again.
                        if (!FamilySymbolUtilities.CheckForValidName(
                               gettingNameForm.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"),
                                        Localization.GetString("messageValidSymbols")))
                        {
                            continue;
                        }

                        List<DataGridViewRow> rows = GetSelectedRows();
                        bool hasChanged = false;
                        XMLInformation info = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                        string renamedTypes = string.Empty;
                        // isFirst becomes true once the first row contributes to the summary, so
                        // every later row's family name gets a leading newline that separates it
                        // from the previous row's lines.
                        bool isFirst = false;

                        foreach (DataGridViewRow row in rows)
                        {
                            // Per-row flag that stays true only while the row can be renamed. It
                            // turns false when the family's single type is named like the family
                            // itself, or when the new name already exists among the family's
                            // types.
                            bool oneTypePerFamily = true;
                            IEnumerable<LoadFamily.XMLDataClases.oFamily> familyFiles = UserFamilies.OFamily.Where(
                            f => f.oPath.Equals(row.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString()));
                            string familyFile = string.Empty;
                            if (familyFiles != null && familyFiles.Count() > 0)
                            {
                                List<oType> typesForRename = new List<oType>();
                                foreach (LoadFamily.XMLDataClases.oFamily familyFile1 in familyFiles)
                                {
                                    // A family whose only type carries the family's own name is
                                    // skipped for this row, and nothing is collected from it.
                                    if (familyFile1.Types.Count == 1 && familyFile1.Types[0].TypeName.Equals(familyFile1.oFamilyName))
                                    {
                                        oneTypePerFamily = false;
                                        break;
                                    }
                                    foreach (LoadFamily.XMLDataClases.oType type in familyFile1.Types)
                                    {
                                        if (type.TypeName.Equals(row.Cells[ModifyGlobalConstants.column_TypeName].Value.ToString()))
                                        {
                                            // Checks the new name against every type of the same
                                            // family. A clash shows a message naming the family
                                            // and the existing type and blocks this row, while the
                                            // other rows continue.
                                            foreach (LoadFamily.XMLDataClases.oType t in familyFile1.Types)
                                            {
                                                if (t.TypeName.Equals(gettingNameForm.TexBoxValue.Text.Trim()))
                                                {
                                                    MessageBox.Show(
                                                        string.Format(Localization.GetString("messageTypeNameExists"), familyFile1.oFamilyName, t.TypeName),
                                                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                    oneTypePerFamily = false;
                                                }
                                            }

                                            if (oneTypePerFamily)
                                            {
                                                // familyFile is filled only once per row, from the
                                                // first type that matches.
                                                if (string.IsNullOrWhiteSpace(familyFile))
                                                {
                                                    familyFile = familyFile1.oFamilyName;
                                                    if (isFirst)
                                                    {
                                                        familyFile = "\n" + familyFile1.oFamilyName;
                                                    }
                                                    isFirst = true;
                                                }
                                                typesForRename.Add(type);
                                            }
                                        }
                                    }

                                    // Only the first family record that matches the path is
                                    // examined.
                                    break;        
                                }
                                if (oneTypePerFamily)
                                {
                                    // Each collected type adds "family : old->new", and every line
                                    // but the row's last ends with a newline. For example, rows in
                                    // families A and B renaming T1 and T2 to N give "A : T1->N\nB
                                    // : T2->N".
                                    for (int i = 0; i < typesForRename.Count; i++)
                                    {
                                        if (i != typesForRename.Count - 1)
                                        {
                                            renamedTypes += familyFile + " : " + typesForRename[i].TypeName + "->" + gettingNameForm.TexBoxValue.Text.Trim() + "\n";
                                        }
                                        else
                                        {
                                            renamedTypes += familyFile + " : " + typesForRename[i].TypeName + "->" + gettingNameForm.TexBoxValue.Text.Trim();
                                        }
                                    }

                                    // Applies the rename to the first matching family. Every type
                                    // named like the row's type-name cell gets the RenameType
                                    // action, has its current name appended to OldTypeName, and
                                    // takes the new trimmed name.
                                    foreach (LoadFamily.XMLDataClases.oFamily familyFile1 in familyFiles)
                                    {
                                        foreach (LoadFamily.XMLDataClases.oType type in familyFile1.Types)
                                        {
                                            if (type.TypeName.Equals(row.Cells[ModifyGlobalConstants.column_TypeName].Value.ToString()))
                                            {
                                                if (type.TypeStatus == null)
                                                {
                                                    type.TypeStatus = new FamilyAndTypeInfo();
                                                }

                                                type.TypeStatus.action = ActionStatus.RenameType;
                                                // OldTypeName grows with each rename, so renaming T1
                                                // to T2 and then T2 to T3 leaves the list [T1, T2].
                                                if (type.TypeStatus.OldTypeName == null)
                                                {
                                                    type.TypeStatus.OldTypeName = new List<string>();
                                                }
                                                type.TypeStatus.OldTypeName.Add(type.TypeName);
                                                type.TypeName = gettingNameForm.TexBoxValue.Text.Trim();
                                                typesForRename.Add(type);
                                            }
                                        }

                                        // The grid rows for this family are refreshed right away,
                                        // and hasChanged lets the summary and ReininBrowserData
                                        // run after all rows are done.
                                        DataManager.UpdateDataTableEntries(ref _dataTable, familyFile1, _document, UserFamilies, ref _currentDataGridRows);                                       
                                        hasChanged = true;
                                        break;
                                    }
                                }
                            }                            
                        }

                        // If no row was renamed, no description is written and ReininBrowserData
                        // is not called, and no message is shown.
                        if (hasChanged)
                        {
                            if (steps == 0)
                            {
                                info.ModificationDescription = string.Empty;
                            }

                            var description = string.Format(Localization.GetString("messageRenamedTypes"), CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), renamedTypes);
                            info.ModificationDescription = (info.ModificationDescription + "\n\n" + description);

                            //setting type as renamed
                            ReininBrowserData(null, info, false, true);
                        }

                          gettingNameForm.Dispose();
                        }
                    
                    // Reached after a valid OK or any other dialog result, so the dialog loop runs
                    // to completion only once.
                    break;
                }

            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Asks for a new family name, prefilled from the row of the first selected cell, and
        /// renames every family record whose path equals that row's full path. The previous name is
        /// stored in FamilyStatus.OldFamilyName.
        /// </summary>
        private void menuItemRenameFamilyName_Click(object sender, EventArgs e)
        {
            try
            {
                FormGetValue gettingNameForm = new FormGetValue(Localization.GetString("menuItemRenameFamilyName"), typeof(string));
                gettingNameForm.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FamilyName].Value.ToString();

                while (true)
                {
                    gettingNameForm.ShowDialog();
                    // Cancel, an empty or whitespace-only entry, or an unchanged name all fall
                    // through to the break and leave the data untouched.
                    if (gettingNameForm.DialogResult == DialogResult.OK && !string.IsNullOrEmpty(gettingNameForm.TexBoxValue.Text.Trim()))
                    {
                        // The comparison uses the trimmed entry, so " Wall " typed for a family
                        // named "Wall" counts as unchanged.
                        if (!dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FamilyName].Value.ToString().Equals(
                            gettingNameForm.TexBoxValue.Text.Trim()))
                        {
                            if (!FamilySymbolUtilities.CheckForValidName(
                                   gettingNameForm.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"),
                                            Localization.GetString("messageValidSymbols")))
                            {
                                continue;
                            }
                            // Only the first selected cell's row decides the family, even when
                            // several rows are selected.
                            IEnumerable<LoadFamily.XMLDataClases.oFamily> selectedFamily = UserFamilies.OFamily.Where(
                                         f => f.oPath.Equals(dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString()));


                            if (selectedFamily != null && selectedFamily.Count() > 0)
                            {
                                XMLInformation info = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                // The summary reads "old->new", for example "Wall->Wall Basic".
                                string renamedFamiliy = dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FamilyName].Value.ToString() + "->" + gettingNameForm.TexBoxValue.Text.Trim();
                                var description = string.Format(Localization.GetString("messageFamilyRenamed"), CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), renamedFamiliy);
                                if (steps == 0)
                                {
                                    info.ModificationDescription = string.Empty;
                                }
                                info.ModificationDescription = (info.ModificationDescription + "\n\n" + description);

                                foreach (LoadFamily.XMLDataClases.oFamily selected in selectedFamily)
                                {
                                    if (selected.FamilyStatus == null)
                                    {
                                        selected.FamilyStatus = new FamilyAndTypeInfo();
                                    }

                                    // The action becomes RenameFamily whatever earlier action the
                                    // family had. Each rename appends the name it replaces to
                                    // OldFamilyName.
                                    selected.FamilyStatus.action = ActionStatus.RenameFamily;
                                    if (selected.FamilyStatus.OldFamilyName == null)
                                    {
                                        selected.FamilyStatus.OldFamilyName = new List<string>();
                                    }
                                    selected.FamilyStatus.OldFamilyName.Add(selected.oFamilyName);
                                    selected.oFamilyName = gettingNameForm.TexBoxValue.Text.Trim();

                                    // Each renamed record's grid rows are refreshed before
                                    // ReininBrowserData receives the updated description.
                                    DataManager.UpdateDataTableEntries(ref _dataTable, selected, _document, UserFamilies, ref _currentDataGridRows);
                                }

                                //setting family as renamed
                                ReininBrowserData(null, info, false, true);
                            }
                            gettingNameForm.Dispose();
                        }
                    }
                    break;
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Renames the parameter shown in the first selected cell's column across every family of
        /// the selected cells. The column name is taken as the parameter's current name.
        /// </summary>
        private void menuItemRenameParameters_Click(object sender, EventArgs e)
        {
            // Without a selected cell the handler does nothing.
            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                try
                {
                    FormGetValue gettingNameForm = new FormGetValue(Localization.GetString("menuItemRenameParameters"), typeof(string));
                    // The column name is the prefill and is also the name used to find the
                    // parameter in each type.
                    gettingNameForm.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningColumn.Name;

                    while (true)
                    {
                        gettingNameForm.ShowDialog();

                        // Only OK with a different name goes on. OK with the same name, or any
                        // other result, reaches one of the two breaks and ends the handler.
                        if (gettingNameForm.DialogResult == DialogResult.OK)
                        {
                            // This comparison uses the untrimmed text, while the validation below
                            // checks the trimmed text.
                            if (!dataGridView.SelectedCells[0].OwningColumn.Name.Equals(gettingNameForm.TexBoxValue.Text))
                            {
                                if (!FamilySymbolUtilities.CheckForValidName(
                                   gettingNameForm.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"),
                                            Localization.GetString("messageValidSymbols")))
                                {
                                    continue;
                                }

                                // The paths from GetFamilyPathsFromSelectedCells are walked twice,
                                // first to check that the parameter exists and then to rename it.
                                List<string> FamilyPaths = GetFamilyPathsFromSelectedCells();

                                // The first scan stops at the first type, in any family, that has
                                // a parameter with the column's name. It only decides whether
                                // anything can be renamed, and it captures that one parameter.
                                bool hasChanged = false;
                                List<ParameterData> fakeParameterList = new List<ParameterData>();
                                List<string> renamedParameters = new List<string>();

                                foreach (string familyPath in FamilyPaths)
                                {

                                    IEnumerable<LoadFamily.XMLDataClases.oFamily> families = UserFamilies.OFamily.Where(
                                            f => f.oPath.Equals(familyPath)
                                                );
                                    if (families != null && families.Count() > 0)
                                    {
                                        foreach (LoadFamily.XMLDataClases.oFamily family in families)
                                        {
                                            if (family.Types != null)
                                            {
                                                foreach (LoadFamily.XMLDataClases.oType type in family.Types)
                                                {
                                                    if (type.Parameters != null)
                                                    {
                                                        IEnumerable<ParameterData> parameters = type.Parameters.Where(
                                                                p => p.ParameterName.Equals(dataGridView.SelectedCells[0].OwningColumn.Name)
                                                            );

                                                        if (parameters != null && parameters.Count() > 0)
                                                        {
                                                            ParameterData renamingParameter = parameters.First();


                                                            if (fakeParameterList.Count == 0)
                                                            {
                                                                // fakeParameterList holds at most one parameter,
                                                                // which is later passed to ReininBrowserData.
                                                                fakeParameterList.Add(renamingParameter);
                                                            }
                                                            hasChanged = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (hasChanged)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (hasChanged)
                                    {
                                        break;
                                    }
                                }

                                // In the second pass every type of every matching family is
                                // visited, and the first parameter in each type with the column's
                                // name is renamed.
                                if (hasChanged)
                                {
                                    //list file with changes
                                    foreach (string familyPath in FamilyPaths)
                                    {
                                        IEnumerable<LoadFamily.XMLDataClases.oFamily> families = UserFamilies.OFamily.Where(
                                             f => f.oPath.Equals(familyPath)
                                                 );
                                        if (families != null && families.Count() > 0)
                                        {
                                            foreach (LoadFamily.XMLDataClases.oFamily family in families)
                                            {
                                                // actuallyName keeps the old name of the last
                                                // parameter renamed in this family for the summary,
                                                // and it stays empty when no type of the family has
                                                // the parameter.
                                                string actuallyName = string.Empty;
                                                if (family.Types != null)
                                                {
                                                    foreach (LoadFamily.XMLDataClases.oType type in family.Types)
                                                    {
                                                        if (type.Parameters != null)
                                                        {
                                                            IEnumerable<ParameterData> parameters = type.Parameters.Where(
                                                                    p => p.ParameterName.Equals(dataGridView.SelectedCells[0].OwningColumn.Name)
                                                                );

                                                            if (parameters != null && parameters.Count() > 0)
                                                            {
                                                                ParameterData renamingParameter = parameters.First();

                                                                // A parameter without state gets one marked
                                                                // RenameParameter. An existing state keeps its
                                                                // status unless it is DeleteParameter, which turns
                                                                // back into RenameParameter with missingParam
                                                                // cleared.
                                                                if (renamingParameter.parameterState == null)
                                                                {
                                                                    renamingParameter.parameterState = new ParamInfoForModifyState();
                                                                    renamingParameter.parameterState.parameterStatus = ActionStatus.RenameParameter;
                                                                }

                                                                if (renamingParameter.parameterState.parameterStatus == ActionStatus.DeleteParameter)
                                                                {
                                                                    renamingParameter.parameterState.missingParam = false;
                                                                    renamingParameter.parameterState.parameterStatus = ActionStatus.RenameParameter;
                                                                }
                                                                // oldParameterName keeps every previous name in
                                                                // order, so two renames of the same parameter leave
                                                                // two entries.
                                                                if (renamingParameter.parameterState.oldParameterName == null)
                                                                {
                                                                    renamingParameter.parameterState.oldParameterName = new List<string>();
                                                                }
                                                                renamingParameter.parameterState.oldParameterName.Add(renamingParameter.ParameterName);
                                                                renamingParameter.parameterState.renamedParameter = true;
                                                                // Parameters still pending creation as
                                                                // CreateFamilyParameter or CreateShared keep that
                                                                // status and have renamedParameter reset to false.
                                                                if (renamingParameter.parameterState.parameterStatus == ActionStatus.CreateFamilyParameter ||
                                                                    renamingParameter.parameterState.parameterStatus == ActionStatus.CreateShared)
                                                                {
                                                                    renamingParameter.parameterState.renamedParameter = false;
                                                                }

                                                                actuallyName = renamingParameter.ParameterName;
                                                                // The new name comes from the form's ReturnValue,
                                                                // not from the trimmed text box value that was
                                                                // validated.
                                                                renamingParameter.ParameterName = gettingNameForm.ReturnValue;
                                                            }
                                                        }


                                                    }
                                                }
                                                // The refresh runs for each matching family, whether
                                                // or not one of its types had the parameter.
                                                DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                                               
                                                var currentName = family.oFamilyName + " -> " + actuallyName;

                                                // Families that share a name and old parameter
                                                // produce one summary line, not several.
                                                if (!renamedParameters.Contains(currentName))
                                                {
                                                    renamedParameters.Add(currentName);
                                                }
                                            }

                                        }
                                    }



                                    // Each summary line reads "family -> old->new" and lines are
                                    // joined by newlines. For example, Door with Width renamed to
                                    // Width2 gives "Door -> Width->Width2".
                                    XMLInformation info = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                                    string renamedPar = string.Empty;
                                    for (int i = 0; i < renamedParameters.Count; i++)
                                    {
                                        if (i != renamedParameters.Count - 1)
                                        {
                                            renamedPar += renamedParameters[i] + "->" + gettingNameForm.ReturnValue + "\n";
                                        }
                                        else
                                        {
                                            renamedPar += renamedParameters[i] + "->" + gettingNameForm.ReturnValue;
                                        }
                                    }


                                    var description = string.Format(Localization.GetString("messageRenamedParameters"), CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), renamedPar);
                                    // As in the other handlers, steps being 0 clears the copied
                                    // description before the entry is appended after a blank line.
                                    if (steps == 0)
                                    {
                                        info.ModificationDescription = string.Empty;
                                    }
                                    info.ModificationDescription = (info.ModificationDescription + "\n\n" + description);

                                    // Unlike the type and family handlers, this call passes the
                                    // captured parameter list instead of null.
                                    ReininBrowserData(fakeParameterList, info, false, true);
                                }
                                else
                                {
                                    // Shown when none of the selected families has a parameter
                                    // with the column's name.
                                    MessageBox.Show(
                                           Localization.GetString("messageParametersWhereNotRenamed"),
                                           CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }

                                // The dialog is disposed after the rename path, and the breaks
                                // that follow then end the handler.
                                gettingNameForm.Dispose();
                            }
                            break;
                        }
                        break;
                    }
                }
                catch (Exception exc)
                {
                    // Unlike the other handlers, an error here is shown to the user with its
                    // message instead of being ignored.
                    MessageBox.Show(exc.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion
    }
}
