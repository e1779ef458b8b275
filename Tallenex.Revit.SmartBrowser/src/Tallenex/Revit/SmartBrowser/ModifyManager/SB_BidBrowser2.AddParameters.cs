/*
 * Two menu handlers add parameters to the in-memory family model held in UserFamilies. The first
 * handler gets a new parameter definition from a dialog and gives a copy to each type of the
 * selected families that lacks it. The second copies the definitions of the parameters in the
 * selected grid columns into the types of the selected families that lack them. Both first rebuild
 * the parameter-name lookup, match grid rows to families by full path, give each type its own copy
 * made through an XML round trip, and refresh the grid table per family. They then add a
 * timestamped localized note to a duplicate of the XML information and pass it, with the created
 * definitions, to ReininBrowserData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Works in two passes over the selected rows: the first changes nothing and only finds
        /// whether any type lacks the new parameter, keeping the name of the first such family; the
        /// second adds the copies. For example, if family A's types all have "Width" and family B's
        /// second type does not, familyName becomes B's name, and only B appears in the note even
        /// if other families also get the parameter.
        /// </summary>
        private void menuItemCreateFamilyParameters_Click(object sender, EventArgs e)
        {

            // Rebuilt on every click so the dialog sees the parameter names that exist across
            // UserFamilies right now; the helper fills it through the ref argument.
            _parameterNamesWithAllData = new Dictionary<string, List<ParameterData>>();
            CommonFunctions.CommonFunctions.GetAllParameterNamesWithAllParameterDataForThem(UserFamilies, ref _parameterNamesWithAllData);

            // InitForParameterAdd must run before ShowDialog so the dialog opens in add mode with
            // the lookup and document it was given.
            FormAddParameter addParameter = new FormAddParameter(_parameterNamesWithAllData, _document);
            addParameter.InitForParameterAdd();
            DialogResult result = addParameter.ShowDialog();

            // Cancel, or OK with no ParameterForCreation, ends the handler without any change or
            // message.
            if (result == DialogResult.OK && addParameter.ParameterForCreation != null)
            {
                List<DataGridViewRow> selectedRows = GetSelectedRows();
                // With no selected rows the handler returns without a message.
                if (selectedRows == null) return;

                ParameterData newParameterData = addParameter.ParameterForCreation;
                // The list holds just this one definition, so the loop that builds the note text
                // produces a single line here.
                List<ParameterData> parameterDatas = new List<ParameterData>() { newParameterData };

                string familyName = string.Empty;
                bool canCreate = false;
                foreach(DataGridViewRow row in selectedRows)
                {
                    string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;
                    // Families are matched by exact, case-sensitive equality of the path stored in
                    // the row, and several oFamily entries may share one path.
                    IEnumerable<oFamily> families = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                    if (families != null && families.Count() > 0)
                    {
                        foreach(oFamily family in families)
                        {
                            if (family.Types != null)
                            {
                                foreach (oType type in family.Types)
                                {
                                    // A type whose Parameters list is null counts as lacking the
                                    // parameter.
                                    bool parameterDoNotExist = true;
                                    if (type.Parameters != null)
                                    {
                                        // Only ParameterName is compared, with exact case; a
                                        // parameter with the same name but a different type or
                                        // group counts as present.
                                        IEnumerable<ParameterData> parameters = type.Parameters.Where(p => p.ParameterName.Equals(newParameterData.ParameterName));
                                        if(parameters != null && parameters.Count() > 0)
                                        {
                                            parameterDoNotExist = false;
                                        }
                                    }

                                    if(parameterDoNotExist)
                                    {
                                        canCreate = true;
                                        break;
                                    }
                                }
                            }
                            if(canCreate)
                            {
                                familyName = family.oFamilyName;
                                break;
                            }
                        }
                    }
                    // Leaves the row loop as soon as one family that can take the parameter is
                    // found, since the first pass only needs a yes or no and a family name.
                    if(canCreate)
                    {
                        break;
                    }
                }

                // Create parameters for each type in each family from content
                if(canCreate)
                {
                    // Serialized once here, then deserialized once per type below, so each type
                    // gets its own ParameterData instance and a later edit to one type's copy does
                    // not change another's.
                    string serializedInfo = Tallenex.Revit.LE.Extentions.Utilities.Serializer.SerializeXml(newParameterData);
                    // The note is written into a duplicate from DublicateXMLInformation, not into
                    // _xmlController.XmlInformation itself, and that duplicate goes to
                    // ReininBrowserData.
                    XMLInformation xmlInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                    string parameterToAdd = string.Empty;
                    // Joins the entries with "\n" and no trailing newline; with family "Doors" and
                    // parameter "Width" the text is "Doors -> Width".
                    for(int i = 0; i < parameterDatas.Count; i++)
                    {
                        if (i != (parameterDatas.Count - 1))
                        {
                            parameterToAdd += familyName + " -> " + parameterDatas[i].ParameterName + "\n";
                        }
                        else
                        {
                            parameterToAdd += familyName + " -> " + parameterDatas[i].ParameterName;
                        }
                    }
                    // The timestamp is the first format argument and the family-to-parameter text
                    // the second, matching the placeholders of the localized message.
                    string addedParameterFamilyInformation = string.Format(Mui.Localization.GetString("messageAddedFamilyParameters"),
                        Tallenex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                        parameterToAdd);

                    // When steps is 0 the earlier description is dropped, so the new note stands
                    // alone; either way the note is added after "\n\n", so the description always
                    // starts with a blank line in that case.
                    if (steps == 0)
                    {
                        xmlInfo.ModificationDescription = string.Empty;
                    }
                    xmlInfo.ModificationDescription = xmlInfo.ModificationDescription +
                        "\n\n" + addedParameterFamilyInformation;

                    // Second pass, which modifies the model; checkedFamilies skips a path already
                    // handled, since several selected rows can point to the same file.
                    List<string> checkedFamilies = new List<string>();
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;
                        if (checkedFamilies.Contains(familyPath)) continue;
                        checkedFamilies.Add(familyPath);
                        
                        IEnumerable<oFamily> families = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                        if (families != null && families.Count() > 0)
                        {
                            foreach (oFamily family in families)
                            {
                                if (family.Types != null)
                                {
                                    foreach (oType type in family.Types)
                                    {
                                        bool parameterDoNotExist = true;
                                        // A null list is replaced with an empty one so the copy
                                        // can be added to it; such a type always receives the
                                        // parameter.
                                        if(type.Parameters == null)
                                        {
                                            type.Parameters = new List<ParameterData>();
                                        }
                                        else if(type.Parameters != null)
                                        {
                                            IEnumerable<ParameterData> parameters = type.Parameters.Where(p => p.ParameterName.Equals(newParameterData.ParameterName));
                                            if(parameters != null && parameters.Count() > 0)
                                            {
                                                parameterDoNotExist = false;
                                            }
                                        }

                                        if(parameterDoNotExist)
                                        {
                                            // If deserialization returns null the type is skipped
                                            // and nothing else reports it.
                                            ParameterData pD = (ParameterData)Serializer.DeserializeXml(serializedInfo, typeof(ParameterData));

                                            if (pD != null)
                                            {
                                                type.Parameters.Add(pD);
                                                canCreate = true;
                                            }
                                        }
                                    }
                                }
                                // Runs for every family matching the path, even when none of its
                                // types needed the parameter, so its grid entries and
                                // _currentDataGridRows reflect the updated model.
                                DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                            }
                        }
                    }

                    // The return keeps the "not added" message below from showing after a
                    // successful add.
                    ReininBrowserData(parameterDatas, xmlInfo, false, true);
                    return;
                }
                // Reached only when the first pass found no selected family with a type that lacks
                // the parameter.
                if(!canCreate)
                {
                    MessageBox.Show(Mui.Localization.GetString("messageParametersWhereNotAdded"),
                        CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Uses the names of the selected grid columns as parameter names and adds those parameters
        /// to the families of the selected rows. Any exception thrown in the body ends the handler
        /// without a message, and the model keeps whatever changes were made before the throw.
        /// </summary>
        private void menuItemAddSelectedParameters_Click(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
                {
                    List<DataGridViewColumn> selectedParameterColumns = GetSelectedColumns();
                    if (selectedParameterColumns != null && selectedParameterColumns.Count > 0)
                    {
                        // Get information about all parameters
                        _parameterNamesWithAllData = new Dictionary<string, List<ParameterData>>();
                        // Rebuilt so that column names can be checked against the parameters that
                        // exist in UserFamilies right now.
                        CommonFunctions.CommonFunctions.GetAllParameterNamesWithAllParameterDataForThem(UserFamilies, ref _parameterNamesWithAllData);

                        // Get information about selected parameters
                        Dictionary<string, List<ParameterData>> selectedParameters = new Dictionary<string, List<ParameterData>>();
                        foreach (DataGridViewColumn column in selectedParameterColumns)
                        {
                            // Columns whose name is not a known parameter name, such as path or
                            // name columns, are dropped, and a column name already taken is
                            // ignored.
                            if(_parameterNamesWithAllData.ContainsKey(column.Name) && !selectedParameters.ContainsKey(column.Name))
                            {
                                selectedParameters.Add(column.Name, _parameterNamesWithAllData[column.Name]);
                            }
                        }

                        if (selectedParameters != null && selectedParameters.Count > 0)
                        {
                            Dictionary<string, string> parametersToAdd = new Dictionary<string, string>();
                            foreach(KeyValuePair<string, List<ParameterData>> parameter in selectedParameters)
                            {
                                try
                                {
                                    // The first ParameterData stored for the name is the template
                                    // for all copies; if the list is empty or serialization fails,
                                    // the exception is caught and only that parameter is left out.
                                    string serializedInfo = Tallenex.Revit.LE.Extentions.Utilities.Serializer.SerializeXml(parameter.Value[0]);
                                    parametersToAdd[parameter.Key] = serializedInfo;
                                }
                                catch (Exception)
                                {

                                }
                            }

                            if (parametersToAdd != null && parametersToAdd.Count > 0)
                            {
                                bool canCreate = false;
                                // A null result from GetSelectedRows makes the foreach below
                                // throw, which the outer catch ends silently.
                                List<DataGridViewRow> selectedRows = GetSelectedRows();
                                List<string> checkedFamilies = new List<string>();
                                // createdParameterData keeps the first created copy for each
                                // parameter name, which becomes the definition list passed on;
                                // parameterToAdd collects the note lines with no duplicates.
                                Dictionary<string, ParameterData> createdParameterData = new Dictionary<string, ParameterData>();
                                List<string> parameterToAdd = new List<string>();

                                // Create parameters for each type in each family from content
                                foreach (DataGridViewRow row in selectedRows)
                                {
                                    string familyPath = (string)row.Cells[ModifyGlobalConstants.column_FullPath].Value;
                                    if (checkedFamilies.Contains(familyPath)) continue;
                                    checkedFamilies.Add(familyPath);
                                    IEnumerable<oFamily> families = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                                    if (families != null && families.Count() > 0)
                                    {
                                        foreach (oFamily family in families)
                                        {
                                            // Tracked per family so the grid update and canCreate
                                            // only happen for families that actually changed.
                                            bool anyParameterIsAdded = false;
                                            if (family.Types != null)
                                            {
                                                foreach (oType type in family.Types)
                                                {
                                                    // Each selected parameter is checked on its own for
                                                    // each type, so a type receives only the ones it
                                                    // lacks.
                                                    foreach (KeyValuePair<string, string> parameterToAdd1 in parametersToAdd)
                                                    {
                                                        bool parameterDoNotExist = true;
                                                        if (type.Parameters != null)
                                                        {
                                                            IEnumerable<ParameterData> parameters = type.Parameters.Where(p => p.ParameterName.Equals(parameterToAdd1.Key));
                                                            if (parameters != null && parameters.Count() > 0)
                                                            {
                                                                parameterDoNotExist = false;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A null list is replaced with an empty one, and
                                                            // parameterDoNotExist stays true, so this type
                                                            // receives every selected parameter.
                                                            type.Parameters = new List<ParameterData>();
                                                        }
                                                        if(parameterDoNotExist)
                                                        {
                                                            // A failure while building or adding one copy skips
                                                            // that parameter for this type only; the other types
                                                            // and parameters are still processed.
                                                            try
                                                            {
                                                                // A fresh copy for each type, taken from the
                                                                // serialized template.
                                                                ParameterData newAddedParameter = (ParameterData)Serializer.DeserializeXml(parameterToAdd1.Value, typeof(ParameterData));
                                                                string sharedParameterFile = string.Empty;
                                                                // Reset the Xml data, so it will be saved correctly in Revit
                                                                if(newAddedParameter.parameterState != null && !string.IsNullOrEmpty(newAddedParameter.parameterState.sharedParameterFile))
                                                                {
                                                                    sharedParameterFile = newAddedParameter.parameterState.sharedParameterFile;
                                                                }
                                                                // The old state is replaced. The status is
                                                                // loadSharedParameter only when the source is shared
                                                                // and had a non-empty shared parameter file path;
                                                                // otherwise it is addProjectParameter. For example,
                                                                // isShared true with no file path gives
                                                                // addProjectParameter.
                                                                newAddedParameter.parameterState = new ParamInfoForModifyState();
                                                                newAddedParameter.parameterState.newParameter = true;
                                                                newAddedParameter.parameterState.parameterStatus = newAddedParameter.isShared && !string.IsNullOrEmpty(sharedParameterFile) 
                                                                    ? ActionStatus.loadSharedParameter : ActionStatus.addProjectParameter;
                                                                newAddedParameter.parameterState.sharedParameterFile = sharedParameterFile;

                                                                // Clears the built-in parameter link and both
                                                                // values, so the copy carries no value from the
                                                                // source type.
                                                                newAddedParameter.BuiltInParam = BuiltInParameter.INVALID;
                                                                newAddedParameter.ParameterApiValue = 0;
                                                                newAddedParameter.ParameterValue = "";

                                                                if (!createdParameterData.ContainsKey(parameterToAdd1.Key))
                                                                {
                                                                    createdParameterData[parameterToAdd1.Key] = newAddedParameter;
                                                                }

                                                                // Because xmlName ends in " - " and " -> " follows,
                                                                // family "Doors", type "Single" and parameter
                                                                // "Width" give the line "Doors:Single -  -> Width".
                                                                string xmlName = family.oFamilyName + ":" + type.TypeName + " - ";
                                                                string parameterDescription = xmlName + " -> " + parameterToAdd1.Key;
                                                                if (!parameterToAdd.Contains(parameterDescription))
                                                                {
                                                                    parameterToAdd.Add(parameterDescription);
                                                                }

                                                                anyParameterIsAdded = true;
                                                                type.Parameters.Add(newAddedParameter);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            if(anyParameterIsAdded)
                                            {
                                                // To save the just created parameteres into the current session
                                                DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                                                // Set only when at least one type of this family
                                                // received a parameter.
                                                canCreate = true;
                                            }
                                        }
                                    }
                                }

                                // When no type lacked any selected parameter, nothing is recorded
                                // and, unlike the first handler, no message is shown.
                                if (canCreate)
                                {
                                    XMLInformation xmlInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                                    string parametersAsString = string.Empty;
                                    List<ParameterData> parameterForStructure = new List<ParameterData>();
                                    int t = 0;
                                    // Joins the note lines with "\n" and no trailing newline; t
                                    // tracks the position so the last line gets none.
                                    foreach(string parameter in parameterToAdd)
                                    {
                                        if (t != parameterToAdd.Count - 1)
                                        {
                                            parametersAsString += parameter + "\n";
                                        }
                                        else
                                        {
                                            parametersAsString = parametersAsString + parameter;
                                        }
                                        t++;
                                    }

                                    // One definition per added parameter name, the first copy
                                    // created for it, and not one per type.
                                    parameterForStructure = createdParameterData.Values.ToList();

                                    string addedParameterFamilyInformation = string.Format(Mui.Localization.GetString("messageAddedSelectedParameter"),
                                        Tallenex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                                        parametersAsString);

                                    // The same steps rule as in the first handler: at 0 the
                                    // earlier description is dropped before the new note is added
                                    // after "\n\n".
                                    if (steps == 0)
                                    {
                                        xmlInfo.ModificationDescription = string.Empty;
                                    }
                                    xmlInfo.ModificationDescription = xmlInfo.ModificationDescription +
                                        "\n\n" + addedParameterFamilyInformation;

                                    // The definitions and the duplicated information with its new
                                    // note go to ReininBrowserData.
                                    ReininBrowserData(parameterForStructure, xmlInfo, false, true);
                                }
                            }

                        }
                    }
                }

            }catch
            {
        
            }
        }
    }
}
