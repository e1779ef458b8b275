/*
 * Adds shared parameters to the families selected in the browser grid, or marks parameters in them
 * as deleted, and then refreshes the browser. Both menu handlers take family paths from the
 * selected grid rows, find the matching families in UserFamilies, and work in two passes. The
 * first pass only reads: it decides whether anything would change and builds a log line per family
 * and parameter. The second pass changes each matching type's parameter list and rebuilds that
 * family's table entries. Each handler appends its log to a copy of the XML information and passes
 * the copy to ReininBrowserData. ReininBrowserData installs the copy, counts the change in steps,
 * offers a save-as on every fifth count, and rebuilds the tree and grid while keeping sort,
 * position, selection and tree expansion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.SharedParameterCreationManager;
using Autodesk.Revit.DB.ExtensibleStorage;
using Serializer = Tallenex.Revit.LE.Extentions.Utilities.Serializer;
using System.Collections.Concurrent;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        //=========================================================================================================
        #region menuItemCreateSharedParameters_Click
        //=========================================================================================================

        private void menuItemCreateSharedParameters_Click(Object sender, EventArgs e)
        {

            // The creation dialog is built from the command data and shown modally. Nothing below
            // runs until it closes.
            SharedParameterCreationManagerForm oTempForm =
                new SharedParameterCreationManagerForm(_commandData);

            oTempForm.Text = Localization.GetString("menuItemCreateSharedParameters");
            oTempForm.ReturnOnlySelectedRows = true;

            // Any result other than OK, such as Cancel or closing the window, leaves every family
            // untouched and shows no message.
            DialogResult result = oTempForm.ShowDialog();

            if (result == DialogResult.OK)
            {
                // Each DataRow describes one shared parameter to create: file path,
                // ExternalDefinition, instance flag, group name, name, storage type, units and an
                // optional value.
                List<DataRow> resultRows = oTempForm.GetSelectedRowsForCreation;

                // Filled by the first pass with one ParameterData per selected family and dialog
                // row. It is later cut down to one entry per parameter name before being handed to
                // ReininBrowserData.
                List<ParameterData> oAddedParameters = new List<ParameterData>();

                // Family paths already handled by the second pass, so a family that appears in
                // several selected grid rows is written once.
                List<string> addedFamilyParameters = new List<string>();

                // Becomes true in the first pass when at least one type of a matched family lacks
                // a chosen parameter name. It decides between applying the change and showing the
                // not-added message.
                bool any = false;

                // Unique log lines of the form family name -> parameter name. They become the text
                // added to the modification description.
                List<string> forExtentionMessage = new List<string>();

                #region Select Rows for Parameters

                // The full path cells of these grid rows name the families that receive the new
                // parameters.
                List<DataGridViewRow> rows = GetSelectedRows();

                // Family paths already visited by the first pass. Without it, a family listed
                // twice would get duplicate ParameterData entries and log checks.
                List<string> paramCollectedFamilies = new List<string>();

                // When the dialog returns null rows, the whole handler ends silently, including
                // the not-added message in the else branch below.
                if (resultRows != null)
                {
                    foreach (DataGridViewRow row in rows)
                    {
                        {
                            // A path that matches no entry in UserFamilies still adds
                            // ParameterData objects to oAddedParameters, but produces no log line
                            // and no change.
                            string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;

                            if (!paramCollectedFamilies.Contains(familyPath))
                            {
                                #region Select Param Data

                                paramCollectedFamilies.Add(familyPath);

                                foreach (DataRow rowS in resultRows)
                                {
                                    // These direct casts require the dialog to have filled the
                                    // columns. A DBNull or wrongly typed cell throws and ends the
                                    // handler before anything is written.
                                    string paramFilePath =
                                        (string)rowS[SharedCreationManagerConstants.column_FilePath];

                                    ExternalDefinition paramDefinition =
                                        (ExternalDefinition)rowS[SharedCreationManagerConstants.column_ParameterDefinition];

                                    bool instance = (bool)rowS[SharedCreationManagerConstants.column_IsInstance];


                                    // The group column holds text. When GetParameterGroup returns
                                    // null, the group stays BuiltInParameterGroup.INVALID instead
                                    // of failing the cast.
                                    object group = UnitTypeEnumerator.GetParameterGroup
                                        (rowS[SharedCreationManagerConstants.column_ParameterGroup].ToString());


                                    BuiltInParameterGroup paramGroup = BuiltInParameterGroup.INVALID;

                                    if (group != null)
                                    {
                                        paramGroup = (BuiltInParameterGroup)group;
                                    }

                                    string paramName =
                                        (string)rowS[SharedCreationManagerConstants.column_ParameterName];

                                    // Describes the parameter to be created. Its state flags it as
                                    // new, names the shared parameter file it comes from and sets
                                    // the CreateShared status, which is what later processing of
                                    // the family data receives.
                                    ParameterData pData = new ParameterData();




                                    pData.parameterState = new ParamInfoForModifyState();
                                    pData.parameterState.newParameter = true;
                                    pData.parameterState.sharedParameterFile = paramFilePath;
                                    pData.parameterState.parameterStatus = ActionStatus.CreateShared;

                                    pData.isShared = true;

                                    #region fill BuiltIn differences

                                    // The BuiltIn fields keep the enum values, while
                                    // ParameterGroup and ParameterType below hold the display
                                    // labels that LabelUtils gives for those same values.
                                    pData.BuiltInParameterType = paramDefinition.ParameterType;
                                    pData.BuiltInParamGroup = paramGroup;

                                    #endregion

                                    #region fill data into ParameterData reserve

                                    pData.ParameterGroup = LabelUtils.GetLabelFor(paramGroup);

                                    pData.ParameterIsInstance = instance;

                                    pData.ParameterName = paramName;
                                    pData.ParameterType = LabelUtils.GetLabelFor(paramDefinition.ParameterType);

                                    // Storage type is read as an enum straight from the row. Only
                                    // the second pass uses it to set ParameterIsDouble.
                                    pData.BuiltInStorageType =
                                        (StorageType)rowS[SharedCreationManagerConstants.column_BuiltInStorageType];

                                    // BuiltInParam is set to INVALID. The delete handler only
                                    // marks parameters whose BuiltInParam is INVALID, so
                                    // parameters added here can be deleted later.
                                    pData.BuiltInParam = BuiltInParameter.INVALID;
                                    try
                                    {
                                        // Unboxing to DisplayUnitType throws when the cell holds
                                        // DBNull or another type. The catch turns that into
                                        // DUT_UNDEFINED, which also turns off the numeric
                                        // conversion below.
                                        pData.DisplayUnitTypeParameter =
                                            (DisplayUnitType)rowS[
                                                SharedCreationManagerConstants.column_BuiltInUnits];
                                    }
                                    catch
                                    {
                                        pData.DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;

                                    }


                                    // The value is optional. On DBNull, ParameterValue and
                                    // ParameterApiValue keep their defaults; otherwise the cell
                                    // text is stored as the value.
                                    if (!(rowS[SharedCreationManagerConstants.column_ParameterValue] is DBNull))
                                    {
                                        pData.ParameterValue =
                                            rowS[SharedCreationManagerConstants.column_ParameterValue].ToString();

                                        // Conversion happens only when units are known and the
                                        // text parses as a double in the current culture. Text
                                        // that does not parse, or has no units, keeps only its
                                        // string form.
                                        if (pData.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED)
                                        {

                                            double pApiValue = 0;

                                            if (double.TryParse(pData.ParameterValue, out pApiValue))
                                            {
                                                pData.ParameterApiValue =
                                                    MyUnit.CovertToAPI(pApiValue, pData.DisplayUnitTypeParameter);
                                            }
                                        }
                                    }
                                    #endregion


                                    // Added once per family and dialog row. Two selected families
                                    // and three dialog rows give six entries here before the later
                                    // grouping by name.
                                    oAddedParameters.Add(pData);


                                    #region Update -> Families.XML


                                    // This lookup only inspects UserFamilies. The first pass
                                    // changes nothing and only finds whether any type still lacks
                                    // this parameter name.
                                    List<oFamily> fmList = this.UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath)).ToList();

                                    if (fmList != null && fmList.Count() > 0)
                                    {
                                        foreach (var fm in fmList)
                                        {
                                            if (fm.Types != null)
                                            {
                                                foreach (oType type in fm.Types)
                                                {
                                                    bool addparameter = true;
                                                    if (type.Parameters != null)
                                                    {
                                                        // Names are compared with case-sensitive string
                                                        // Equals. A type that already has the name is
                                                        // skipped, so running again with the same choice
                                                        // adds nothing and ends in the not-added message.
                                                        var cpList = type.Parameters.Where(p => p.ParameterName.Equals(pData.ParameterName)).ToList();

                                                        if (cpList != null && cpList.Count() > 0)
                                                        {

                                                            addparameter = false;
                                                        }
                                                    }

                                                    if (addparameter)
                                                    {
                                                        // One type missing the name is enough to go ahead,
                                                        // even if all the other types already have it.
                                                        any = true;
                                                        //---------------------------------------------------------------------
                                                        string fmName = fm.oFamilyName;

                                                        // Example: family Door with parameter Width gives
                                                        // Door -> Width. Other types of the same family
                                                        // produce the same line, which the Contains check
                                                        // drops.
                                                        string mes = fmName + " -> " + pData.ParameterName;

                                                        if (!forExtentionMessage.Contains(mes))
                                                        {
                                                            forExtentionMessage.Add(mes);
                                                        }

                                                        //---------------------------------------------------------------------
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion

                    #region Reinit BrowserData

                    // The write pass runs only when the first pass found at least one type to
                    // extend. Otherwise the user is told that no parameters were added.
                    if (any)
                    {
                        if (resultRows != null)
                        {
                            if (resultRows.Count > 0)
                            {
                                if (oAddedParameters != null)
                                {
                                    if (oAddedParameters.Count > 0)
                                    {
                                        //--------------------------------------------------------------------------
                                        XMLDataClases.XMLInformation xmlInfoCopy =
                                                                    XMLDataClases.XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                        // The log is written into a duplicate of the current XML
                                        // information. The controller only receives it inside
                                        // ReininBrowserData.
                                        string Param_new_list = string.Empty;

                                        // Keeps the first ParameterData for each name. Six entries
                                        // for three names over two families shrink to three, so
                                        // each new parameter is handed on once.
                                        if (oAddedParameters != null && oAddedParameters.Count > 0)
                                        {
                                            //----------------------------------------------------------------------------------------
                                            oAddedParameters = oAddedParameters.
                                               GroupBy(p => p.ParameterName).
                                               Select(g => g.First()).ToList();
                                            //----------------------------------------------------------------------------------------
                                        }

                                        // Joins the log lines with newlines and no trailing
                                        // newline. For example, two lines give A -> P, a newline,
                                        // then B -> P.
                                        for (int i = 0; i < forExtentionMessage.Count; i++)
                                        {
                                            if (i != forExtentionMessage.Count - 1)
                                            {
                                                Param_new_list += forExtentionMessage[i] + "\n";
                                            }
                                            else
                                            {
                                                Param_new_list += forExtentionMessage[i];
                                            }
                                        }

                                        // The localized template receives the timestamp as
                                        // argument 0 and the joined log lines as argument 1.
                                        string messageMod = string.Format(Localization.GetString("messageAddedSharedParameters"),
                                        Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), Param_new_list);


                                        // steps counts changes since the last save-as. At zero the
                                        // description is cleared first, so a freshly saved file
                                        // starts a new log; otherwise the new block is appended
                                        // after a blank line.
                                        if (steps == 0)
                                        {
                                            xmlInfoCopy.ModificationDescription = String.Empty;
                                        }

                                        xmlInfoCopy.ModificationDescription +=
                                        "\n\n"
                                        + messageMod;
                                        //--------------------------------------------------------------------------


                                        addedFamilyParameters = new List<string>();

                                        // Second pass. It walks the same families and builds the
                                        // same ParameterData from each dialog row, but this time
                                        // it writes the parameters into the types.
                                        foreach (DataGridViewRow row in rows)
                                        {
                                            {
                                                string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;

                                                if (!addedFamilyParameters.Contains(familyPath))
                                                {
                                                    addedFamilyParameters.Add(familyPath);

                                                    foreach (DataRow rowS in resultRows)
                                                    {
                                                        string paramFilePath =
                                                            (string)rowS[SharedCreationManagerConstants.column_FilePath];

                                                        ExternalDefinition paramDefinition =
                                                            (ExternalDefinition)rowS[SharedCreationManagerConstants.column_ParameterDefinition];

                                                        bool instance = (bool)rowS[SharedCreationManagerConstants.column_IsInstance];


                                                        object group = UnitTypeEnumerator.GetParameterGroup
                                                            (rowS[SharedCreationManagerConstants.column_ParameterGroup].ToString());


                                                        BuiltInParameterGroup
                                                            paramGroup = BuiltInParameterGroup.INVALID;

                                                        if (group != null)
                                                        {
                                                            paramGroup = (BuiltInParameterGroup)group;
                                                        }


                                                        string paramName =
                                                            (string)rowS[SharedCreationManagerConstants.column_ParameterName];


                                                        ParameterData pData = new ParameterData();



                                                        pData.parameterState = new ParamInfoForModifyState();
                                                        pData.parameterState.newParameter = true;
                                                        pData.parameterState.sharedParameterFile = paramFilePath;
                                                        pData.parameterState.parameterStatus = ActionStatus.CreateShared;

                                                        pData.isShared = true;

                                                        #region fill BuiltIn differences

                                                        pData.BuiltInParameterType = paramDefinition.ParameterType;
                                                        pData.BuiltInParamGroup = paramGroup;

                                                        #endregion

                                                        #region fill data into ParameterData reserve

                                                        pData.ParameterGroup = LabelUtils.GetLabelFor(paramGroup);
                                                        pData.ParameterIsInstance = instance;

                                                        pData.ParameterName = paramName;
                                                        pData.ParameterType = LabelUtils.GetLabelFor(paramDefinition.ParameterType);

                                                        pData.BuiltInStorageType =
                                                            (StorageType)rowS[SharedCreationManagerConstants.column_BuiltInStorageType];


                                                        // Only this pass sets ParameterIsDouble, and only
                                                        // for Double storage. The copies added to the types
                                                        // carry the flag; None and other storage types leave
                                                        // it at its default.
                                                        if (pData.BuiltInStorageType == StorageType.None)
                                                        {
                                                        }
                                                        else if (pData.BuiltInStorageType == StorageType.Double)
                                                        {
                                                            pData.ParameterIsDouble = true; // parametexd is double
                                                        }
                                                        // As in the first pass, BuiltInParam INVALID marks
                                                        // the entry as a parameter the delete handler may
                                                        // mark later.
                                                        pData.BuiltInParam = BuiltInParameter.INVALID;

                                                        try
                                                        {
                                                            // Same fallback as above: an unreadable units cell
                                                            // gives DUT_UNDEFINED and skips the numeric
                                                            // conversion.
                                                            pData.DisplayUnitTypeParameter =
                                                                (DisplayUnitType)rowS[
                                                                    SharedCreationManagerConstants.column_BuiltInUnits];
                                                        }
                                                        catch
                                                        {
                                                            pData.DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;

                                                        }

                                                        // The value is stored as text, with an API value
                                                        // only when units are known and the text parses as a
                                                        // double.
                                                        if (!(rowS[SharedCreationManagerConstants.column_ParameterValue] is DBNull))
                                                        {
                                                            pData.ParameterValue =
                                                                rowS[SharedCreationManagerConstants.column_ParameterValue].ToString();


                                                            if (pData.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED)
                                                            {

                                                                double pApiValue = 0;

                                                                if (double.TryParse(pData.ParameterValue, out pApiValue))
                                                                {

                                                                    pData.ParameterApiValue =
                                                                        MyUnit.CovertToAPI(pApiValue, pData.DisplayUnitTypeParameter);
                                                                    //------------------------------------------------------------------------------
                                                                }
                                                            }
                                                        }
                                                        #endregion

                                                        // Serialized once per dialog row and deserialized
                                                        // for each receiving type. Every type gets its own
                                                        // object, so a later delete mark on one type's entry
                                                        // does not touch another type.
                                                        string serialized_pData =
                                                            Serializer.SerializeXml(pData);

                                                        #region Update -> XML
                                                        //-----------------------------------------------------------------------
                                                        List<oFamily> fmList = this.UserFamilies.OFamily.
                                                                Where(f => f.oPath.Equals(familyPath)).ToList();

                                                        // Every family entry with this path is updated, so
                                                        // duplicates in UserFamilies each receive the
                                                        // parameter.
                                                        if (fmList != null && fmList.Count() > 0)
                                                        {
                                                            foreach (oFamily fm in fmList)
                                                            {
                                                                if (fm.Types != null)
                                                                {

                                                                    foreach (oType type in fm.Types)
                                                                    {

                                                                        bool addparameter = true;

                                                                        // A type without a parameter list gets an empty one
                                                                        // so the parameter can be added. A type that already
                                                                        // holds the name keeps its existing entry unchanged.
                                                                        if (type.Parameters == null)
                                                                        {
                                                                            type.Parameters = new List<ParameterData>();
                                                                        }
                                                                        else if (type.Parameters != null)
                                                                        {
                                                                            List<ParameterData> ParData_List = type.Parameters.Where(p => p.ParameterName.Equals(pData.ParameterName)).ToList();

                                                                            if (ParData_List != null && ParData_List.Count() > 0)
                                                                            {
                                                                                addparameter = false;
                                                                            }
                                                                        }

                                                                        if (addparameter)
                                                                        {
                                                                            //-------------------------------------------------------------------

                                                                            ParameterData typedObject_ParD =
                                                                                (ParameterData)Serializer.DeserializeXml(serialized_pData, typeof(ParameterData));

                                                                            // A null result from DeserializeXml adds nothing to
                                                                            // this type, and the loop goes on.
                                                                            if (typedObject_ParD != null)
                                                                            {
                                                                                type.Parameters.Add(typedObject_ParD);
                                                                            }
                                                                            //------------------------------------------------------------------                                            
                                                                            any = true;

                                                                        }

                                                                    }
                                                                }

                                                                // any is already true from the first pass, so the
                                                                // table entries of every family found by path are
                                                                // rebuilt from its updated types, once per dialog
                                                                // row.
                                                                if (any)
                                                                {
                                                                    DataManager.UpdateDataTableEntries(ref _dataTable, fm, _document, UserFamilies, ref _currentDataGridRows);
                                                                }

                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                }
                                            }
                                        }

                                        // Passes the deduplicated first-pass list, which
                                        // ReininBrowserData hands to ResaveSelectedParameters,
                                        // together with the annotated XML copy.
                                        ReininBrowserData(oAddedParameters, xmlInfoCopy);

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!any)
                        {
                            // Reached only when the dialog returned rows but every matched type
                            // already had every chosen name, or no selected path matched a family.
                            System.Windows.Forms.MessageBox.Show(Localization.GetString("messageParametersWhereNotAdded"),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                    #endregion


                }

            }
        }

        /// <summary>
        /// Marks the parameters under the selected cells as deleted in the types of the selected
        /// cells' families; they stay in the type lists. The column name of each selected cell is
        /// taken as the parameter name, and the cell's row gives the family path.
        /// </summary>
        public void menuItemDeleteParameter_Click(Object sender, EventArgs e)
        {
            // With no selected cells the handler does nothing and shows no message.
            if (dataGridView.SelectedCells != null)
            {
                if (dataGridView.SelectedCells.Count > 0)
                {
                    List<string> paramCollectedFamilies = new List<string>();
                    List<string> paramParametersNames = new List<string>();


                    // Names and paths are collected separately, so every chosen name applies to
                    // every chosen family. Selecting Width in family A and Height in family B
                    // marks both names in both families wherever they exist.
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        // An exception while reading a cell, such as a missing full path column,
                        // skips the rest of that cell only. Its column name has already been
                        // recorded by then.
                        try
                        {
                            // Every column name counts, including non-parameter columns such as
                            // the full path column. Such names only have an effect if a type has a
                            // parameter of that name.
                            if (!paramParametersNames.Contains(cell.OwningColumn.Name))
                            {
                                paramParametersNames.Add(cell.OwningColumn.Name);
                            }
                            //--------------------------------------
                            DataGridViewRow row = cell.OwningRow;
                            if (row != null)
                            {
                                string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;

                                if (!paramCollectedFamilies.Contains(familyPath))
                                {
                                    paramCollectedFamilies.Add(familyPath);
                                }
                            }



                        }
                        catch
                        {
                        }
                    }
                    // Set in the first pass when at least one matching, non-built-in parameter is
                    // found. It decides between marking and showing the not-deleted message.
                    bool any = false;

                    // Receives the matched parameters in both passes.
                    List<ParameterData> deletedParameters = new List<ParameterData>();

                    // Unique family name -> parameter name lines for the modification description.
                    List<string> forExtentionMessage = new List<string>();

                    // First pass, read-only: finds out whether any type of the chosen families
                    // holds a markable parameter with a chosen name, and builds the log.
                    foreach (string path in paramCollectedFamilies)
                    {
                        List<oFamily> fmList = this.UserFamilies.OFamily.Where(f => f.oPath.Equals(path)).ToList();

                        if (fmList != null && fmList.Count() > 0)
                        {
                            foreach (oFamily fm in fmList)
                            {
                                if (fm.Types != null)
                                {
                                    foreach (oType type in fm.Types)
                                    {
                                        //------------------------------------

                                        if (type.Parameters != null)
                                        {
                                            //------------------------------------------
                                            foreach (string param in paramParametersNames)
                                            {
                                                // An exception for one name, such as a stored
                                                // parameter whose name is null, is ignored and the
                                                // loop goes on with the next name.
                                                try
                                                {
                                                    // Only the first parameter with this name in each
                                                    // type is considered.
                                                    List<ParameterData> ParData_List = type.Parameters.Where(p => p.ParameterName.Equals(param)).ToList();

                                                    if (ParData_List != null && ParData_List.Count() > 0)
                                                    {
                                                        //-----------------------------------
                                                        ParameterData delPData = ParData_List.First();

                                                        // Parameters tied to a built-in parameter are never
                                                        // marked; only entries whose BuiltInParam is INVALID
                                                        // count. If all chosen names are built-in, any stays
                                                        // false and the user gets the not-deleted message.
                                                        if (delPData.BuiltInParam == BuiltInParameter.INVALID)
                                                        {
                                                            deletedParameters.Add(delPData);

                                                            string fmName = fm.oFamilyName;

                                                            string mes = fmName + " -> " + delPData.ParameterName;

                                                            if (!forExtentionMessage.Contains(mes))
                                                            {
                                                                forExtentionMessage.Add(mes);
                                                            }

                                                            any = true;
                                                        }
                                                        //---------------------------------------------------
                                                    }
                                                }
                                                catch
                                                {
                                                }


                                            }
                                            //------------------------------------------

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Marking happens only when the first pass found something to mark.
                    if (any)
                    {

                        //--------------------------------------------------------------------------
                        XMLDataClases.XMLInformation xmlInfoCopy =
                                                                    XMLDataClases.XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                        // Joined with newlines and no trailing newline, the same way as in the add
                        // handler.
                        string message = string.Empty;

                        for (int i = 0; i < forExtentionMessage.Count; i++)
                        {
                            if (i != forExtentionMessage.Count - 1)
                            {
                                message += forExtentionMessage[i] + "\n";
                            }
                            else
                            {
                                message += forExtentionMessage[i];
                            }
                        }

                        // The timestamp goes in as argument 0 and the joined lines as argument 1
                        // of the localized template.
                        string messageMod = string.Format(Localization.GetString("messageDeletedParameters"),
                        Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), message);

                        // At steps zero the description restarts after a save-as; otherwise the
                        // block is appended after a blank line.
                        if (steps == 0)
                        {
                            xmlInfoCopy.ModificationDescription = String.Empty;
                        }

                        xmlInfoCopy.ModificationDescription +=
                        "\n\n"
                        + messageMod;
                        //--------------------------------------------------------------------------
                        foreach (string path in paramCollectedFamilies)
                        {
                            // Second pass: repeats the walk and changes the first matching
                            // ParameterData of each type in place.
                            List<oFamily> fmList = this.UserFamilies.OFamily.Where(f => f.oPath.Equals(path)).ToList();

                            if (fmList != null && fmList.Count() > 0)
                            {
                                foreach (oFamily fm in fmList)
                                {
                                    if (fm.Types != null)
                                    {
                                        foreach (oType type in fm.Types)
                                        {
                                            //---------------------------------


                                            if (type.Parameters != null)
                                            {
                                                //------------------------------------------
                                                foreach (string parameter in paramParametersNames)
                                                {
                                                    try
                                                    {
                                                        //--------------
                                                        List<ParameterData> ParData_List = type.Parameters.Where(p => p.ParameterName.Equals(parameter)).ToList();

                                                        if (ParData_List != null && ParData_List.Count() > 0)
                                                        {

                                                            ParameterData delPData = ParData_List.First();


                                                            if (delPData.BuiltInParam == BuiltInParameter.INVALID)
                                                            {
                                                                //---------------------------regenerate
                                                                if (delPData.parameterState == null)
                                                                {
                                                                    // A parameter loaded without state gets a fresh one
                                                                    // so the delete mark has somewhere to live.
                                                                    delPData.parameterState = new ParamInfoForModifyState();
                                                                }
                                                                //---------------------------

                                                                delPData.parameterState.missingParam = true;
                                                                // The entry stays in its type's list, flagged
                                                                // missing with status DeleteParameter. The deletion
                                                                // is only recorded in the family data here.
                                                                delPData.parameterState.parameterStatus =
                                                                    ActionStatus.DeleteParameter;

                                                                deletedParameters.Add(delPData);

                                                                //----------------------
                                                                any = true;

                                                                //---------------------------------------------------------
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                //------------------------------------------

                                            }
                                        }

                                        // Runs once per matched family after all its types are
                                        // marked. any is already true from the first pass.
                                        if (any)
                                        {
                                            DataManager.UpdateDataTableEntries(ref _dataTable, fm, _document, UserFamilies, ref _currentDataGridRows);
                                        }
                                    }
                                }
                            }
                           
                        }
                        // A null list makes ReininBrowserData skip ResaveSelectedParameters, the
                        // configuration update and FillParameters; it still installs the
                        // description and rebuilds the view.
                        ReininBrowserData(null, xmlInfoCopy);
                    }
                    else
                    {
                        // Shown when no chosen name matched a non-built-in parameter in any chosen
                        // family.
                        MessageBox.Show(Localization.GetString("messageParametersWhereNotSetAsDeleted"),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

            }

        }

        /// <summary>
        /// Installs the given XML information and rebuilds the browser while keeping what the user
        /// sees. Views are captured in this order: missing-row GUIDs, sort, grid position and tree
        /// expansion. Then the data is reinitialized, and the tree, row filter, sort and grid
        /// position are put back. withSave adds a QuickSave before the save-as check.
        /// </summary>
        private void ReininBrowserData(List<ParameterData> addedParameters, XMLInformation xmlInfo, bool withSave = false, bool withSaveAs = true)
        {
            // When steps is 1, the controller's current description is emptied before xmlInfo
            // replaces the whole information object below.
            if (steps != 0)
            {
                if (steps == 1)
                {
                    _xmlController.XmlInformation.ModificationDescription = "";
                }
            }


            //----------------------
            CollectCurrentMissingGridRowsGUIDS();
            //----------------------
            string sorColName = string.Empty;
            // The sort is read before the rebuild. With no sorted column, the name stays empty and
            // the order None, so nothing is re-sorted later.
            SortOrder sortOrder = SortOrder.None;
            GetSortColumnNameAndSortOrder(ref sorColName, ref sortOrder);


            int dGridViewCurrentRowIndex;
            int dGridViewFirstDisplayedRowIndex;
            Dictionary<int, List<int>> currentSelectedColumnCells;
            // Current row, first displayed row and the selected cells per column are saved so the
            // user keeps position and selection after the reload.
            SaveDataGridViewState(out dGridViewCurrentRowIndex,
            out dGridViewFirstDisplayedRowIndex, out currentSelectedColumnCells);
            //---------------------

            _xmlController.XmlInformation = xmlInfo;

            if (_xmlController != null)
            {
                // Keeps the short description text box in line with the newly installed
                // information.
                _xmlController.TextBoxShortDescription.Text = xmlInfo.ShortDescription;
            }

            // Only the add path passes a list. The new parameters go to ResaveSelectedParameters,
            // then FillParameters runs after the configuration step.
            if (addedParameters != null)
            {
                ResaveSelectedParameters(addedParameters, false);

                //----------------------

                if (_configurationController.ComboBoxSavedConfiguration.SelectedItem != null &&
                    !_configurationController.ComboBoxSavedConfiguration.Text.Equals(Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                {
                    // The chosen saved configuration is saved again. When no item is selected, or
                    // the placeholder caption is showing, the configuration name is cleared
                    // instead.
                    _configurationController.SaveClick();
                }
                else
                {
                    _configurationController.DeleteConfigurationName();
                }

                //----------------------

                FillParameters();

            }

            if (withSave)
            {
                // Optional quick save of the installed information. Neither handler in this class
                // requests it.
                _xmlController.QuickSave();
            }

            #region Steps SaveAs

            // steps counts calls to this method. Counts 1 to 4 only increment. At 5,
            // XmlInformationDataFill is called with the save caption: if it returns true,
            // QuickSaveAs runs and steps drops to 0, so the next change restarts the log. If it
            // returns false, steps goes on to 6 and the next offer comes at 10.
            steps++;

            if (steps != 0)
            {
                if (steps % 5 == 0)
                {
                    if (FamilyReader.XmlInformationDataFill(ref xmlInfo,
                           false, "", false, Localization.GetString("buttonSave"), false, false))
                    {
                        // The information filled in by the dialog call replaces the controller's
                        // before QuickSaveAs, so the save uses the edited values.
                        _xmlController.XmlInformation = xmlInfo;
                        _xmlController.QuickSaveAs();
                        steps = 0;

                        // Refreshes the short description box from the information that was just
                        // saved.
                        _xmlController.TextBoxShortDescription.Text = _xmlController.XmlInformation.ShortDescription;
                    }
                }
            }
            #endregion


            //----------------Reinit-----
            _treeStates = TreeViewUtilities.SaveTreeState(treeView);
            // Tree expansion is captured just before ReinitBrowserData rebuilds the tree, and
            // restored afterwards only if a state was captured.
            ReinitBrowserData();
            if (_treeStates != null)
            {
                TreeViewUtilities.RestoreTreeState(this.TreeView, _treeStates);
            }
            //----------------Reinit-----
            //--------------------------
            FilterRowsByCollectedGUIDS();
            //--------------------------
            SetSortOrderForColumn(sorColName, sortOrder);
            // The sort is reapplied before the saved row indexes are restored, so those indexes
            // refer to the same order in which they were captured.
            RestoreDataGridViewState(ref dGridViewCurrentRowIndex,
            ref dGridViewFirstDisplayedRowIndex, currentSelectedColumnCells);
            //-------------------
        }

        //=========================================================================================================
        private void SetSortOrderForColumn(string colSort, SortOrder order)
        {
            // Reapplies a saved sort. An empty name or SortOrder.None leaves the grid as reloaded,
            // and a column that no longer exists is ignored.
            if (!String.IsNullOrEmpty(colSort))
            {
                if (order != SortOrder.None)
                {
                    #region if contains and type of equals DataGridViewTextBoxColumn began sort
                    // Any exception from DataGridView.Sort is swallowed, so a failed re-sort
                    // leaves the grid in load order and the refresh still finishes.
                    try
                    {
                        if (dataGridView.Columns.Contains(colSort))
                        {
                            if (order == SortOrder.Ascending)
                            {
                                dataGridView.Sort(dataGridView.Columns[colSort],
                                    ListSortDirection.Ascending);
                            }
                            else
                            {
                                dataGridView.Sort(dataGridView.Columns[colSort],
                                    ListSortDirection.Descending);
                            }



                        }
                    }
                    catch
                    {
                    }
                    #endregion
                }
            }
        }

        #region Save/RestoreDataGridViewState

        //--------------------------------------------------------
        private void GetSortColumnNameAndSortOrder(ref string colSort, ref SortOrder order)
        {
            // Fills the ref arguments from the grid's current sort. When no column is sorted, the
            // name keeps the caller's value. Errors are swallowed, leaving the caller's defaults.
            try
            {
                DataGridViewColumn col = dataGridView.SortedColumn;

                if (col != null)
                {
                    colSort = col.Name;
                }

                try
                {
                    // A failing read of SortOrder falls back to None, which later stops
                    // SetSortOrderForColumn from sorting even if a column name was found.
                    order = dataGridView.SortOrder;
                }
                catch
                {
                    order = SortOrder.None;
                }
            }
            catch
            {

            }

        }
        #endregion
        #endregion
    }
}
