/*
 * Computes, for Revit rooms, a total door and window opening area and finished and rough floor
 * levels, and writes each into a room parameter the user chose. Configuration loads candidate
 * materials, room names and room parameters into a DataSet, shows a rule parameter dialog bound to
 * those tables, and saves the chosen set under a fixed serialization name. The two update commands
 * gather each room's nearby doors, windows and floors into lists tagged by category, rebuild the
 * same DataSet, reload the saved set against it, then calculate. The dataTables field is shared
 * state read by deserialization, default building and both calculations, so LoadConfigurationData
 * must run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Controls;
using System.ComponentModel;
using System.Xml;
using System.Drawing;
using System.Windows;
using System.Xml.Serialization;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Tallenex.Mui;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Resources.ML;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses;
using Localization = Tallenex.Mui.Localization;

namespace Tallenex.Revit.LE.Extentions.Calculate.Areas
{
    /// <summary>
    /// Each instance is bound to the document that was active when it was built, and every command
    /// and helper works against that one document.
    /// </summary>
    public class AreasCalculator : IMulticonfigurationController
    {
        // Store Revit Application and Document for global use
        private ExternalCommandData _commandData;
        private Document _document;

        /// <summary>
        /// Base name of the saved rule parameter set. The update commands first look for it with an
        /// .xml suffix, while Serialize and the deserializers below take the bare name.
        /// </summary>
        private string _serializationName = "_AreasCalculator5";
        private string _multiconfigurationFolder = "AC5";

        /// <summary>
        /// Read by ChangeConfigurationName and GetConfigurationName, and set to null when
        /// Configuration reopens its dialog for a data refresh.
        /// </summary>
        private FormRuleParameterSetSet _formRuleParameterSetSet;
        /// <summary>
        /// Holds one table per choice list, each named after the rule parameter that uses it. Every
        /// successful LoadConfigurationData call builds a new DataSet here. InitDefaultSet and both
        /// deserializers bind stored choices to these tables, so they must run after a load.
        /// </summary>
        private DataSet dataTables;
        private string _transactionName;

        #region Serielizations
        /// <summary>
        /// These strings key three things at once: the rule parameters in the saved set, the grid
        /// rows found by GetRow, and the tables in dataTables. All three uses must keep the same
        /// text for lookups to succeed.
        /// </summary>
        public static string DoorsMaterial_RuleParameterName = "DoorsMaterial";
        public static string FloorsMaterial_RuleParameterName = "FloorsMaterial";
        public static string IncludedDoors_RuleParameterName = "IncludedDoors";
        public static string IncludedWindows_RuleParameterName = "IncludedWindows";
        public static string RoomsNameExcluded_RuleParameterName = "RoomsNameExcluded";
        public static string RoomParameter_RuleParameterName = "RoomParameter";
        /// <summary>
        /// The stored string for the finished level has no Top suffix. Lookups use the string
        /// value, not the field name, so the text here is what has to match.
        /// </summary>
        public static string RoomParameter4FloorAltitudeTop_RuleParameterName = "RoomParameter4FloorAltitude";
        public static string RoomParameter4FloorAltitudeRough_RuleParameterName = "RoomParameter4FloorAltitudeRough";
        public static string WidthHeightDoors_RuleParameterName = "WidthHeightDoors";
        public static string WidthHeightWindows_RuleParameterName = "WidthHeightWindows";
        public static string WindowsMaterial_RuleParameterName = "WindowsMaterial";
        #endregion

        /// <summary>
        /// Requires an active UI document. The document is captured once here and not refreshed
        /// later.
        /// </summary>
        public AreasCalculator(ExternalCommandData commandData, string transactionName)
        {
            _transactionName = transactionName;
            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Runs the opening area update in a fixed order: check a saved set exists, gather room
        /// data (a room selection first), reload the set against the fresh tables, require an area
        /// parameter, then write the totals. Each failure path shows a warning, except a user
        /// cancel, and returns Failed. An exception is logged and also gives Failed.
        /// </summary>
        public Result CommandUpdateArea()
        {
            try
            {
                // RuleParameterSet
                RuleParameterSet ruleParameterSet = RuleParameterSet.Deserialize(_serializationName + ".xml");
                // This first deserialization only confirms that a saved configuration exists. Its
                // result is replaced by the bound set after the data load below.
                if (ruleParameterSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // InstancesParameters
                List<RelatedElementsList> relatedElementsList = null;
                bool canceled = false;
                // trySelected is true, so a room selection limits the update to those rooms.
                if (LoadConfigurationData(ref relatedElementsList, true, ref canceled) != Autodesk.Revit.UI.Result.Succeeded)
                {
                    if (!canceled)
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // This must run after LoadConfigurationData, since DeserializeRuleParameterSet
                // binds the stored choices to dataTables, which that call rebuilds.
                ruleParameterSet = DeserializeRuleParameterSet();
                if (ruleParameterSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // The area parameter is resolved from its selected display name against the table
                // that was just rebuilt. When that gives no ParameterInfo, the command stops here
                // and no room is written.
                ParameterInfo roomParameter = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameter == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message004), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // CalculateArea returns nothing. Only an exception thrown inside it turns this
                // command's result into Failed.
                CalculateArea(relatedElementsList, ruleParameterSet);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CommandUpdateArea()  ", ex);
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Follows the same load order as CommandUpdateArea, but requires both the finished and the
        /// rough level parameters before any room is processed.
        /// </summary>
        public Result CommandUpdateFloorElevations()
        {
            try
            {
                #region RuleParameterSet and InstancesParameters
                RuleParameterSet ruleParameterSet = RuleParameterSet.Deserialize(_serializationName + ".xml");
                if (ruleParameterSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                List<RelatedElementsList> relatedElementsList = null;
                bool canceled = false;
                if (LoadConfigurationData(ref relatedElementsList, true, ref canceled) != Autodesk.Revit.UI.Result.Succeeded)
                {
                    if (!canceled)
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                ruleParameterSet = DeserializeRuleParameterSet();
                if (ruleParameterSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // Both level parameters are checked here so that the user gets a specific message
                // for each. CalculateFloors reads them again and depends on these checks having
                // passed.
                ParameterInfo roomParameterTop = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameterTop == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message005), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                ParameterInfo roomParameterRough = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameterRough == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message003), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                #endregion

                CalculateFloors(relatedElementsList, ruleParameterSet);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CommandUpdateFloorElevations()  ", ex);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Loads in configuration mode, so no rooms are collected and whole-document lists are
        /// used. Then it shows the rule parameter dialog until it closes with something other than
        /// a refresh. Succeeded is returned only after OK, once the set has been saved.
        /// </summary>
        public Result Configuration()
        {
            try
            {
                List<RelatedElementsList> relatedElementsList = null;
                bool canceled = false;
                // No message is shown for a failure here. LoadConfigurationData itself warns when
                // the rooms lack length or area parameters.
                if (LoadConfigurationData(ref relatedElementsList, false, ref canceled, true) != Autodesk.Revit.UI.Result.Succeeded)
                    return Autodesk.Revit.UI.Result.Failed;


                System.Drawing.Point locationP = new System.Drawing.Point(0, 0);

                // The loop reopens the dialog whenever it exits with RefreshData. On OK the set is
                // saved, and any other result ends with Failed.
                do
                {
                    // The set is deserialized inside the loop, so each pass binds again to
                    // dataTables. dataTables itself is not reloaded on a refresh.
                    RuleParameterSet ruleParameterSet = DeserializeRuleParameterSet();
                    // A missing or unreadable saved set is replaced by defaults, which are saved
                    // at once.
                    if (ruleParameterSet == null)
                    {
                        ruleParameterSet = InitDefaultSet();
                        ruleParameterSet.Serialize(_serializationName);
                    }

                    // The same set object passed to the dialog is the one serialized when the
                    // dialog closes with OK.
                    FormExtendedRuleParameters f = new FormExtendedRuleParameters(ruleParameterSet, _transactionName, false, _document);
                    f.HideButtons();
                    f.LocateOnMousePoint = true;
                    f.Height = 420;
                    // Cell clicks open the material and room-name pickers. The validator blocks OK
                    // until all three room parameters resolve. Each formatting pass reapplies the
                    // row shading.
                    f.ExternalCellClickEventHandler += new System.Windows.Forms.DataGridViewCellEventHandler(dgData_CellClick);
                    f.ExternalFormValidator += new System.ComponentModel.CancelEventHandler(ValidateRuleParameterSet);
                    f.dgData.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(dgData_CellFormatting);

                    // The progress window opened by LoadConfigurationData is hidden before the
                    // modal dialog appears.
                    Progress.Hide();
                    f.ShowDialog();

                    if (f.ExitCode == FormExitCodes.RefreshData)
                    {
                        // RefreshData keeps the location of the dialog that just closed.
                        locationP = f.Location;
                        _formRuleParameterSetSet = null;
                    }
                    else
                    {
                        if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            ruleParameterSet.Serialize(this._serializationName);
                            return Result.Succeeded;
                        }

                        return Result.Failed;
                    }
                }
                while (true);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Configuration()  ", ex);
            }

            return Autodesk.Revit.UI.Result.Failed;
        }

        #region dgData Formatting and Events

        /// <summary>
        /// Runs on every cell formatting event, so the shading and read-only state keep up with the
        /// check boxes as the user changes them.
        /// </summary>
        private void dgData_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;
            SetGridApearance(ref dataGridView);
        }

        private void f_Shown(object sender, EventArgs e)
        {
            FormExtendedRuleParameters fromExtendedRuleParameters = sender as FormExtendedRuleParameters;
            if (fromExtendedRuleParameters == null)
                return;

            SetGridApearance(ref fromExtendedRuleParameters.dgData);
        }

        /// <summary>
        /// Colours the dependent rows from each category's Included and width × height flags.
        /// LightPink marks a row whose value the calculation ignores, and White marks one it uses.
        /// Values go through Convert.ToBoolean, so a null cell value counts as false.
        /// </summary>
        private void SetGridApearance(ref System.Windows.Forms.DataGridView dataGridView)
        {
            try
            {
                // GetRow returns null for a missing row. The later dereference then throws, and
                // the catch only logs it, which leaves the shading as it was.
                System.Windows.Forms.DataGridViewRow rowIncludedDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                System.Windows.Forms.DataGridViewRow rowWidthHeightDoors = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
                System.Windows.Forms.DataGridViewRow rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);

                System.Windows.Forms.DataGridViewRow rowIncludedWindows = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                System.Windows.Forms.DataGridViewRow rowWidthHeightWindows = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                System.Windows.Forms.DataGridViewRow rowWindowsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

                // With width × height on, the material row is shaded as inactive. With the
                // category excluded, both dependent rows are shaded, and the width × height cell
                // is locked.
                if (Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value) && Convert.ToBoolean(rowWidthHeightDoors.Cells["Value"].Value))
                {
                    rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    rowWidthHeightDoors.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                }
                else if (Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value))
                {
                    rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    rowWidthHeightDoors.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                }
                else
                {
                    rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                    rowWidthHeightDoors.Cells["Value"].ReadOnly = true;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                }

                // Windows follow the same three cases as doors: both flags on, included only, or
                // excluded.
                if (Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value) && Convert.ToBoolean(rowWidthHeightWindows.Cells["Value"].Value))
                {
                    rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    rowWidthHeightWindows.Cells["Value"].ReadOnly = false;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                }
                else if (Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value))
                {
                    rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    rowWidthHeightWindows.Cells["Value"].ReadOnly = false;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                }
                else
                {
                    rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                    rowWidthHeightWindows.Cells["Value"].ReadOnly = true;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetGridApearance(ref DataGridView dataGridView)  ", ex);
            }
        }

        /// <summary>
        /// Opens a multi-select picker when a row backed by a DataSet data source is clicked, after
        /// the door and window material guards. On OK, the selection becomes the parameter's value
        /// list and the cell's text.
        /// </summary>
        private void dgData_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {
                System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;
                if (dataGridView == null)
                    return;

                // The row's RuleParameter cell carries the parameter object. A row whose cell
                // holds anything else gives null and is ignored.
                RuleParameter ruleParameter = dataGridView.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;

                // Rows with plain values, such as check boxes, separators and text, fall through
                // here, so only DataSet-sourced lists open the picker.
                if (ruleParameter != null && ruleParameter.DataSource != null && ruleParameter.DataSource.DataSourceType == DataSourceDataType.DataSet)
                {
                    if (ruleParameter.Name == DoorsMaterial_RuleParameterName)
                    {
                        System.Windows.Forms.DataGridViewRow rowIncludedDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                        System.Windows.Forms.DataGridViewRow rowWidthHeightDoors = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
                        System.Windows.Forms.DataGridViewRow rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);

                        // The material picker opens only when its category is included and width ×
                        // height is off, matching the shading in SetGridApearance.
                        if (!Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value))
                            return;

                        if (Convert.ToBoolean(rowWidthHeightDoors.Cells["Value"].Value))
                            return;
                    }

                    if (ruleParameter.Name == WindowsMaterial_RuleParameterName)
                    {
                        System.Windows.Forms.DataGridViewRow rowIncludedWindows = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                        System.Windows.Forms.DataGridViewRow rowWidthHeightWindows = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                        System.Windows.Forms.DataGridViewRow rowWindowsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

                        if (!Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value))
                            return;

                        if (Convert.ToBoolean(rowWidthHeightWindows.Cells["Value"].Value))
                            return;
                    }

                    // The picker receives the parameter's DataSet by reference, and the chosen
                    // rows are read back from its Selected table once the picker closes.
                    SelectForm selectForm = new SelectForm(ref ruleParameter.DataSource.DataSet, ruleParameter.DataSource.DataTableName, RuleParameterSet.Selected_TableName);
                    // Every list except the room-name list gets the Material header, and that
                    // includes the floor materials.
                    string visibleColumnsHeader = "Material";
                    // DataTableName is compared with the parameter name because each list's table
                    // is named after its rule parameter.
                    if (ruleParameter.DataSource.DataTableName == RoomsNameExcluded_RuleParameterName)
                        visibleColumnsHeader = "Room Name";

                    // Only the FamilyTypeName column is shown. For room names that column holds
                    // the name itself, as LoadConfigurationData fills it.
                    selectForm.VisibleColumns = new[] { "FamilyTypeName" };
                    selectForm.VisibleColumnsHeaders = new[] { visibleColumnsHeader };
                    selectForm.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                    selectForm.HidePanelMove();

                    // The picker is modal. The value list and the cell text change only after OK,
                    // and any other result leaves both as they were.
                    System.Windows.Forms.DialogResult dr = selectForm.ShowDialog();
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {

                        // The chosen values are rebuilt from the selected table on every OK, so
                        // deselected items drop out.
                        ruleParameter.DataSource.ValueStrings = new List<string>();
                        foreach (DataRow dataRow in ruleParameter.DataSource.DataSet.Tables[RuleParameterSet.Selected_TableName].Rows)
                        {
                            // Values are collected in the row order of the Selected table, read
                            // from the column named by DisplayName.
                            ruleParameter.DataSource.ValueStrings.Add(dataRow[ruleParameter.DataSource.DisplayName].ToString());
                        }

                        // The cell gets the joined text form of the list, so the grid shows the
                        // new choice at once.
                        ruleParameter.ValueString = ruleParameter.DataSource.ValueStrings_ToString();
                        dataGridView.CurrentCell.OwningRow.Cells["Value"].Value = ruleParameter.ValueString;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" dgData_CellClick(object sender, DataGridViewCellEventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Linear search over all grid rows by rule parameter name. The first match is returned,
        /// and null means no row matched.
        /// </summary>
        private System.Windows.Forms.DataGridViewRow GetRow(System.Windows.Forms.DataGridView dataGridView, string rpName)
        {
            try
            {
                foreach (System.Windows.Forms.DataGridViewRow row in dataGridView.Rows)
                {
                    RuleParameter ruleParameter = row.Cells["RuleParameter"].Value as RuleParameter;
                    // Rows without a RuleParameter throw here and end in null. Callers that
                    // dereference the result then fail inside their own try blocks.
                    if (ruleParameter.Name == rpName)
                        return row;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRow(DataGridView dataGridView, string rpName)  ", ex);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Builds the default set, with both categories included and measured by width × height.
        /// dataTables must already be loaded, because the choice lists are taken from it.
        /// </summary>
        private RuleParameterSet InitDefaultSet()
        {
            RuleParameterSet ruleParameterSet = new RuleParameterSet();
            ruleParameterSet.CaptionWidth = 200;
            ruleParameterSet.RuleParameters = new List<RuleParameter>();

            RuleParameter rp;

            #region Doors

            // Separator rows are read-only string headings that group the grid. Their names match
            // no constant, so GetRow and the calculations never pick them up.
            rp = new RuleParameter();
            rp.Name = "separatorDoors";
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelDoors);
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = IncludedDoors_RuleParameterName;
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelIncluded);
            rp.SetDataType(typeof(bool));
            // Booleans are stored as text through bool.ToString, so each flag defaults to the
            // string True.
            rp.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = WidthHeightDoors_RuleParameterName;
            rp.Caption = Localization.GetString("globalCaptionWidthxHeight");
            rp.SetDataType(typeof(bool));
            rp.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rp);

            // AddRuleParameter1 adds the lists that are later read as ValueStrings: the door,
            // window and floor materials and the excluded room names. AddRuleParameter adds the
            // room parameter choices, which are read through a selected display name. Each table
            // comes from dataTables by the same name.
            ruleParameterSet.AddRuleParameter1(DoorsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelDoorsMaterials), dataTables.Tables[DoorsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            #endregion

            #region Windows

            rp = new RuleParameter();
            rp.Name = "separatorWindows";
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelWindows);
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = IncludedWindows_RuleParameterName;
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelIncluded);
            rp.SetDataType(typeof(bool));
            rp.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = WidthHeightWindows_RuleParameterName;
            rp.Caption = Localization.GetString("globalCaptionWidthxHeight");
            rp.SetDataType(typeof(bool));
            rp.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rp);

            ruleParameterSet.AddRuleParameter1(WindowsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelWindowsMaterial), dataTables.Tables[WindowsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            #endregion

            #region Common Parameters
            rp = new RuleParameter();
            rp.Name = "separatorCommon";
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelCommonDoorsWindows);
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rp);

            // This table holds only area-type room parameters, so the opening total can only go
            // into an area field.
            ruleParameterSet.AddRuleParameter(RoomParameter_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterArea), dataTables.Tables[RoomParameter_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            ruleParameterSet.AddRuleParameter1(RoomsNameExcluded_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelExcludeRoomsNames), dataTables.Tables[RoomsNameExcluded_RuleParameterName]
                , "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            #endregion 

            #region FloorElevations 
            rp = new RuleParameter();
            rp.Name = "separatorFloors";
            rp.Caption = ML.GetString(Resources.ML.AreasCalculator.labelFloors);
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rp);

            // The finished and rough levels take their choices from two separate tables with
            // identical rows.
            ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterFloorAltitude), dataTables.Tables[RoomParameter4FloorAltitudeTop_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterFloorAltitudeRough), dataTables.Tables[RoomParameter4FloorAltitudeRough_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            ruleParameterSet.AddRuleParameter1(FloorsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelFloorsMaterial), dataTables.Tables[FloorsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            #endregion

            return ruleParameterSet;
        }



        /// <summary>
        /// Loads the saved set and binds its stored choices to the current dataTables and document.
        /// Callers treat null as a missing or unreadable configuration.
        /// </summary>
        private RuleParameterSet DeserializeRuleParameterSet()
        {
            return RuleParameterSet.Deserialize(_serializationName, null, dataTables, _document);
        }


        /// <summary>
        /// Binds the multi-set container in the same way as DeserializeRuleParameterSet. rpss, when
        /// given, is passed straight through.
        /// </summary>
        public RuleParameterSetSet DeserializeRuleParameterSetSet(RuleParameterSetSet rpss = null)
        {
            RuleParameterSetSet ruleParameterSetSetTmp = null;
            ruleParameterSetSetTmp = RuleParameterSetSet.Deserialize(_serializationName, null, dataTables, _document, rpss);

            if (ruleParameterSetSetTmp == null)
                return null;
            return ruleParameterSetSetTmp;
        }

        /// <summary>
        /// Refreshes the set form's sets, renames the whole container and saves it under the
        /// serialization name. Any exception is logged and gives false.
        /// </summary>
        public bool ChangeConfigurationName(string newName)
        {
            try
            {
                _formRuleParameterSetSet.RefreshSets();

                RuleParameterSetSet ruleParameterSetSet = _formRuleParameterSetSet.RuleParameterSetSet;
                ruleParameterSetSet.Name = newName;
                ruleParameterSetSet.Serialize(_serializationName);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ChangeConfigurationName(string newName)  ", ex, this);
            }

            return false;
        }

        /// <summary>
        /// Returns the container's name. If it cannot be read, the exception is logged and an empty
        /// string is returned.
        /// </summary>
        public string GetConfigurationName()
        {
            try
            {
                RuleParameterSetSet ruleParameterSetSet = _formRuleParameterSetSet.RuleParameterSetSet;
                return ruleParameterSetSet.Name;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConfigurationName()  ", ex, this);
            }

            return string.Empty;
        }

        public IDefaultConfigurationControler DefaultConfiguration
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string GetLibraryLocation()
        {
            throw new NotSupportedException("GetLibraryLocation not implemented");
        }

        public string GetSerializationName()
        {
            throw new NotSupportedException("GetSerializationName not implemented");
        }


        /// <summary>
        /// Builds a new dataTables and, outside configuration mode, fills rel with one list per
        /// room and category. In configuration mode the materials come from the whole document;
        /// otherwise they come only from the gathered doors, windows and floors, so the lists offer
        /// what the processed rooms carry. It fails with a warning when no rooms are found or the
        /// room category has no length or area parameters. A cancel sets canceled.
        /// </summary>
        public Result LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)
        {
            try
            {
                // The progress window stays up through the room scan. GetRoomsData adds a cancel
                // button and updates the window for each room.
                ProgressUtilities.ShowByCode("messgeUpdatingProject");

                List<Autodesk.Revit.DB.Material> doorsMaterial = null;
                List<Autodesk.Revit.DB.Material> windowsMaterial = null;
                List<Autodesk.Revit.DB.Material> floorsMaterial = null;
                List<string> roomNames = null;

                // In configuration mode no rooms are collected. Materials come from every door,
                // window and floor in the document, and room names feed the exclusion list.
                if (config)
                {
                    // Door and window materials are read from instance faces, and floor materials
                    // from the floor types' layers. This matches how each category's materials are
                    // compared later.
                    doorsMaterial = GetMaterialsFromFaces(BuiltInCategory.OST_Doors);
                    windowsMaterial = GetMaterialsFromFaces(BuiltInCategory.OST_Windows);
                    floorsMaterial = GetMaterialsFromFloors();
                    roomNames = GetRoomNames();
                }
                else
                {
                    rel = GetRoomsData(trySelected, ref canceled);
                    // Null from GetRoomsData covers no rooms, a cancel and an exception. An empty
                    // list means rooms were found but none produced a list.
                    if (rel == null || rel.Count == 0)
                        return Result.Failed;

                    // AdditionalObject holds the BuiltInCategory for each list, and materials are
                    // split by it. The name relDoorsL actually holds the floors lists.
                    var relDoors = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                        .Where(a => a.bic == BuiltInCategory.OST_Doors).Select(a => a.item).ToList();
                    doorsMaterial = GetMaterialsFromFaces(relDoors);

                    var relDoorsL = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                        .Where(a => a.bic == BuiltInCategory.OST_Floors).Select(a => a.item).ToList();
                    floorsMaterial = GetMaterialsFromFloors(relDoorsL);

                    var relWindows = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                        .Where(a => a.bic == BuiltInCategory.OST_Windows).Select(a => a.item).ToList();
                    windowsMaterial = GetMaterialsFromFaces(relWindows);
                }


                // A new DataSet is created on every load, so tables from an earlier load never
                // remain.
                dataTables = new DataSet();
                DataTable dataTable;

                //***
                dataTable = ElementInfoCS.GetElementsDataStructure();
                dataTable.TableName = RoomsNameExcluded_RuleParameterName;
                if (roomNames != null)
                {
                    int iRoom = -1;
                    foreach (string rn in roomNames)
                    {
                        iRoom = iRoom + 1;
                        dataTable.Rows.Add(iRoom, null, rn, rn, rn);
                    }
                }
                dataTables.Tables.Add(dataTable);

                //***
                dataTable = ElementInfoCS.GetElementsData(doorsMaterial.Cast<Element>().ToList(), true);
                dataTable.TableName = DoorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dataTable);

                //***
                dataTable = ElementInfoCS.GetElementsData(windowsMaterial.Cast<Element>().ToList(), true);
                dataTable.TableName = WindowsMaterial_RuleParameterName;
                dataTables.Tables.Add(dataTable);

                //***
                dataTable = ElementInfoCS.GetElementsData(floorsMaterial.Cast<Element>().ToList(), true);
                dataTable.TableName = FloorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dataTable);


                // Try to get from Spatial elements 

                //***
                Category category;
                category = _document.GetCategory(BuiltInCategory.OST_Rooms);

                // Only length-type room parameters are offered for the floor levels, and only
                // area-type ones for the opening total. The load fails when the rooms have none of
                // a type.
                Dictionary<string, ParameterInfo> parameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, category, ParameterType.Length, false, true);
                if (parameters == null || parameters.Count == 0)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message001), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                DataTable dataTable2 = ElementInfoCS.GetElementsDataStructure4ParameterInfo();
                dataTable2.TableName = RoomParameter4FloorAltitudeTop_RuleParameterName;
                // These rows are numbered from 1. Each holds the ParameterInfo object and the
                // parameter name three times, and the name is what the selection is matched
                // against later.
                int index2 = 0;
                foreach (var p in parameters)
                {
                    index2 = index2 + 1;
                    dataTable2.Rows.Add(index2, p.Value, p.Key, p.Key, p.Key);
                }
                dataTables.Tables.Add(dataTable2);

                // The rough-level table is a copy of the finished-level table, so both choices
                // come from the same set of length parameters.
                DataTable dataTable2Rough = dataTable2.Copy();
                dataTable2Rough.TableName = RoomParameter4FloorAltitudeRough_RuleParameterName;
                dataTables.Tables.Add(dataTable2Rough);

                //***
                parameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, category, ParameterType.Area, false, true);
                if (parameters == null || parameters.Count == 0)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message002), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // Only the local variable is reused here. The earlier tables are already held by
                // dataTables, so assigning a new table to it leaves them intact.
                dataTable = ElementInfoCS.GetElementsDataStructure4ParameterInfo();
                dataTable.TableName = RoomParameter_RuleParameterName;
                int index = 0;
                foreach (KeyValuePair<string, Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo> p in parameters)
                {
                    index = index + 1;
                    dataTable.Rows.Add(index, p.Value, p.Key, p.Key, p.Key);
                }
                dataTables.Tables.Add(dataTable);

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)  ", ex);
            }

            return Autodesk.Revit.UI.Result.Failed;
        }

        // Get Materials From floors
        private List<Material> GetMaterialsFromFloors()
        {
            // Collects the distinct material ids of every compound structure layer of each floor's
            // type in the document, then resolves them to Material elements in first-seen order.
            // Any exception is logged and gives null.
            try
            {
                List<Element> elements = _document.GetElementsOfCategory(BuiltInCategory.OST_Floors);
                List<Material> materials = new List<Material>();
                List<ElementId> materialsIds = new List<ElementId>();
                foreach (Element e in elements)
                {
                    Floor floor = e as Floor;
                    if (floor != null)
                    {
                        List<CompoundStructureLayer> csLayers = floor.FloorType.GetCompoundStructureLayers();
                        foreach (CompoundStructureLayer l in csLayers)
                        {
                            // InvalidElementId marks a layer with no material, and such a layer
                            // adds nothing. Contains keeps each id once even when many floors
                            // share it.
                            if (l.MaterialId != ElementId.InvalidElementId && !materialsIds.Contains(l.MaterialId))
                                materialsIds.Add(l.MaterialId);
                        }
                    }
                }

                if (materialsIds.Count > 0)
                {
                    foreach (ElementId eid in materialsIds)
                    {
                        // Ids that do not resolve to a Material are dropped, so the result can be
                        // shorter than the id list.
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            materials.Add(m);
                    }
                }
                return materials;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFloors()  ", ex);
            }
            return null;
        }

        private List<Material> GetMaterialsFromFaces(BuiltInCategory builtInCategory)
        {
            // Uses the same dedup as the floors version, but reads the material of every face of
            // every element in the category rather than type layers.
            try
            {
                List<Element> elements = _document.GetElementsOfCategory(builtInCategory);
                List<Material> materials = new List<Material>();
                List<ElementId> materialsIds = new List<ElementId>();
                foreach (Element e in elements)
                {
                    List<Face> faces = e.GetFacesAll();
                    foreach (var f in faces)
                    {
                        if (f.MaterialElementId != ElementId.InvalidElementId && !materialsIds.Contains(f.MaterialElementId))
                            materialsIds.Add(f.MaterialElementId);
                    }
                }

                if (materialsIds.Count > 0)
                {
                    foreach (ElementId eid in materialsIds)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            materials.Add(m);
                    }
                }
                return materials;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFaces(BuiltInCategory builtInCategory)  ", ex);
            }
            return null;
        }


        private List<Material> GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)
        {
            // Works only on the floors gathered for the rooms. SelectMany flattens every list's
            // related elements into one sequence, and non-floor elements are skipped by the cast.
            try
            {
                List<Material> materials = new List<Material>();
                List<ElementId> materialsIds = new List<ElementId>();
                var elements = relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o);
                foreach (Element e in elements)
                {
                    Floor floor = e as Floor;
                    if (floor != null)
                    {
                        List<CompoundStructureLayer> csLayers = floor.FloorType.GetCompoundStructureLayers();
                        foreach (CompoundStructureLayer l in csLayers)
                        {
                            if (l.MaterialId != ElementId.InvalidElementId && !materialsIds.Contains(l.MaterialId))
                                materialsIds.Add(l.MaterialId);
                        }
                    }
                }

                if (materialsIds.Count > 0)
                {
                    foreach (ElementId eid in materialsIds)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            materials.Add(m);
                    }
                }
                return materials;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)  ", ex);
            }
            return null;
        }

        private List<Material> GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)
        {
            // Face-based variant for the gathered lists. It is used for the door lists and the
            // window lists separately, so each material table shows only its own category.
            try
            {
                List<Material> materials = new List<Material>();
                List<ElementId> materialsIds = new List<ElementId>();

                var elements = relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o);
                foreach (Element e in elements)
                {
                    List<Face> faces = e.GetFacesAll();
                    foreach (var f in faces)
                    {
                        if (f.MaterialElementId != ElementId.InvalidElementId && !materialsIds.Contains(f.MaterialElementId))
                            materialsIds.Add(f.MaterialElementId);
                    }
                }

                if (materialsIds.Count > 0)
                {
                    foreach (ElementId eid in materialsIds)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            materials.Add(m);
                    }
                }
                return materials;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)  ", ex);
            }
            return null;
        }



        /// <summary>
        /// For each distinct room, sums the opening area over its door and window lists and writes
        /// the total to the chosen area parameter. An opening counts as width × height or as a
        /// material face area, depending on its category's flag. It counts only after passing the
        /// room-name and from/to room filter.
        /// </summary>
        private void CalculateArea(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
        {
            // Returns without writing anything when no area parameter is chosen.
            ParameterInfo roomParameter = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (roomParameter == null)
                return;

            // Only the name is kept, and each room's value is written by that name.
            string roomParameterName = roomParameter.Name;

            // The flags and material rules are read once, before the room loop, and apply the same
            // way to every room.
            bool includedDoors = ruleParameterSet.GetValueBoolean(IncludedDoors_RuleParameterName);
            bool includedWindows = ruleParameterSet.GetValueBoolean(IncludedWindows_RuleParameterName);
            bool whDoors = ruleParameterSet.GetValueBoolean(WidthHeightDoors_RuleParameterName);
            bool whWindows = ruleParameterSet.GetValueBoolean(WidthHeightWindows_RuleParameterName);

            RuleParameter rpDoorMaterials = ruleParameterSet.GetRuleParameter(DoorsMaterial_RuleParameterName);
            RuleParameter rpWindowMaterials = ruleParameterSet.GetRuleParameter(WindowsMaterial_RuleParameterName);
            RuleParameter rpRoomsNameExcluded = ruleParameterSet.GetRuleParameter(RoomsNameExcluded_RuleParameterName);


            // One room can appear in up to three lists: doors, windows and floors. Rooms are
            // grouped by UniqueId so each room's field is written once with the combined total.
            var unicRooms = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Select(a => a.uid).Distinct().ToList();
            foreach (string uidR in unicRooms)
            {
                // roomRels is a lazy query over the whole input and runs again on each use. For n
                // lists and r rooms, the grouping costs about n × r comparisons.
                var roomRels = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Where(a => a.uid == uidR).Select(a => a.item);
                // A room in unicRooms always has at least one list, so FirstOrDefault is never
                // null here.
                Element roomElement = roomRels.FirstOrDefault().MainElement;

                // The area restarts at 0 for each room, so no total carries over to the next room.
                double area = 0;
                foreach (RelatedElementsList rel in roomRels)
                {
                    if (IsIncluedInCalculations(rel, includedDoors, includedWindows))
                    {
                        foreach (Element o in rel.RelatedElements)
                        {
                            FamilyInstance fi = o as FamilyInstance;
                            // The room passed in is the list's own main element, so the from/to
                            // test always refers to the room being totalled.
                            if (fi != null && IsIncluedInCalculations(fi, rpRoomsNameExcluded, rel.MainElement as Room))
                            {
                                // Width × height is chosen per category, and the material rule
                                // applies only when that category's width × height flag is off.
                                if (CalculateWH(rel, whDoors, whWindows))
                                {
                                    double width = 0d;
                                    double height = 0d;

                                    RoomWalls.GetWidthAndHeight(fi, ref width, ref height);

                                    // Width and height are used in the document's internal units,
                                    // so the total is in internal area units. A 0.9 × 2.1 opening
                                    // adds 1.89.
                                    area = area + (width * height);
                                }
                                else
                                {
                                    // Material names come from the category's own rule, so the
                                    // door and window material choices stay independent.
                                    List<string> valuesStrings = GetMaterialsValueStrings(rel, rpDoorMaterials, rpWindowMaterials);
                                    // A null result happens only for a category other than doors
                                    // or windows, or when the lookup throws. The instance then
                                    // adds no area.
                                    if (valuesStrings != null)
                                    {
                                        List<Solid> solids = new List<Solid>();
                                        // Solids are gathered once per instance and then reused
                                        // for every selected material name.
                                        MyGeometry.GetSolids(o, ref solids, true);

                                        // The material loop is outside the solid loop, so one
                                        // solid can add once for each selected material it
                                        // carries. Two selected materials on the same panel add
                                        // two face areas.
                                        foreach (var s in valuesStrings)
                                        {
                                            foreach (Solid ss in solids)
                                            {
                                                // Each solid contributes only its single largest
                                                // face with the chosen material. For a panel with
                                                // two 2.0 m² faces of that material, only 2.0 is
                                                // added, not 4.0.
                                                var faces = from f in ss.GetFacesAll()
                                                    select new { item = f, materialName = ElementInfoCS.GetFaceMaterialName(_document, f) }
                                                    into a
                                                    select new { a, area = a.item.Area }
                                                    into a
                                                    orderby a.area descending
                                                    where a.a.materialName == s
                                                    select new { area1 = a.area, item = a.a.item };

                                                double areaA = 0;
                                                // When no face of this solid carries the material,
                                                // nothing is added for it.
                                                if (faces.Count() > 0)
                                                    areaA = faces.First().area1;

                                                // areaA is in internal area units like the width ×
                                                // height branch, so both kinds of opening add into
                                                // one total.
                                                area = area + areaA;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The field is written even when the total is 0. A room with openings that were
                // all filtered out is therefore reset to 0 rather than left unchanged.
                ElementInfoCS.SetParameterValue(roomElement, roomParameterName, area);
            }
        }

        /// <summary>
        /// For each room with a floors list, finds the horizontal floor faces and takes the highest
        /// as the finished level. It then searches the floors from the top down for the first one
        /// carrying a chosen material, and subtracts that layer's depth to get the rough level.
        /// Both values are origin Z coordinates written into the chosen length parameters.
        /// </summary>
        private void CalculateFloors(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
        {
            // Its ValueStrings are the chosen floor material names, and each is resolved back to a
            // Material through the same data source.
            RuleParameter rpFloorsMaterial = ruleParameterSet.GetRuleParameter(FloorsMaterial_RuleParameterName);

            ParameterInfo roomParameterTop = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            // There is no null check here. The callers have already rejected a missing parameter,
            // so this relies on that order.
            string roomParameterTopName = roomParameterTop.Name;

            ParameterInfo roomParameterRough = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            string roomParameterRoughName = roomParameterRough.Name;

            var unicRooms = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Select(a => a.uid).Distinct().ToList();
            foreach (string uidR in unicRooms)
            {
                var roomRels = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Where(a => a.uid == uidR).Select(a => a.item);
                Element roomElement = roomRels.FirstOrDefault().MainElement;

                // The face list is not cleared between lists. In practice each room has at most
                // one floors list, so it holds only this room's faces.
                List<PointAndElement> horizontalFaces = new List<PointAndElement>();
                foreach (RelatedElementsList rel in roomRels)
                {
                    // The room's door and window lists are skipped, so only its floors list drives
                    // the levels.
                    if ((BuiltInCategory)rel.AdditionalObject == BuiltInCategory.OST_Floors)
                    {
                        foreach (Element e in rel.RelatedElements)
                        {
                            // Every face of each floor is examined, so side faces reach the normal
                            // test as well.
                            List<Face> faces = e.GetFacesAll();
                            foreach (Face f in faces)
                            {
                                PlanarFace pf = f as PlanarFace;
                                // Only planar faces with a normal parallel to Z within 0.001 are
                                // kept. Both top and bottom faces of a slab qualify, because the
                                // normal may point up or down.
                                if (pf != null && MyGeometry.IsCollinearVectors(pf.Normal, XYZ.BasisZ, 0.001))
                                    horizontalFaces.Add(new PointAndElement(pf.Origin, e));
                            }
                        }

                        // Faces are ordered from highest origin Z to lowest. The first face gives
                        // the finished level, and floors further down are searched for the rough
                        // layer.
                        var sortedFaces = horizontalFaces.Select(item => new { item, z = item.Point.Z }).OrderByDescending(a => a.z).Select(a => a.item);
                        // Keyed by floor UniqueId, so each floor is visited once, at its highest
                        // face.
                        Dictionary<string, double> processedFloors = new Dictionary<string, double>();
                        // When no horizontal face is found, neither level is written for this
                        // room.
                        if (sortedFaces.Count() > 0)
                        {
                            // The first face in descending Z gives topZ, the highest face origin
                            // among all floors in the list.
                            PointAndElement topFace = sortedFaces.FirstOrDefault();
                            double topZ = topFace.Point.Z;
                            // roughZ moves to each floor's first face as the search goes down. It
                            // ends at the face of the floor whose layers matched, or of the last
                            // floor tried.
                            double roughZ = topFace.Point.Z;
                            double depth = 0d;
                            List<double> depths = new List<double>();

                            foreach (PointAndElement pe in sortedFaces)
                            {
                                // The list holds only Floor elements, because GetRoomsData filters
                                // the collector by the Floor class.
                                Floor floor = pe.Element as Floor;
                                // A floor's top and bottom faces both land in the list. Only the
                                // first, higher occurrence of each floor is processed.
                                if (processedFloors.ContainsKey(floor.UniqueId))
                                    continue;

                                // depths is reset for each floor, so after a match it holds only
                                // that floor's depths.
                                depths = new List<double>();
                                roughZ = pe.Point.Z;
                                processedFloors.Add(floor.UniqueId, pe.Point.Z);

                                // Materials are tried in the order they were chosen. Each one
                                // found adds a depth, so one floor can yield several depths.
                                foreach (string materialName in rpFloorsMaterial.DataSource.ValueStrings)
                                {
                                    // A name that no longer resolves to a Material is skipped.
                                    Material material = rpFloorsMaterial.DataSource.GetObjectValueByName(materialName) as Material;
                                    if (material != null && floor != null)
                                    {
                                        // depth adds up layer widths from the start of the layer
                                        // list until the chosen material's layer, without that
                                        // layer's own width. For layers 0.02 and 0.06 before the
                                        // material, depth is 0.08.
                                        depth = 0d;
                                        // Materials are matched by integer id, not by name, so two
                                        // materials that share a name stay distinct.
                                        int materialId = material.Id.IntegerValue;
                                        List<CompoundStructureLayer> csLayers = floor.FloorType.GetCompoundStructureLayers();
                                        if (csLayers != null && csLayers.Count > 0)
                                        {
                                            foreach (CompoundStructureLayer l in csLayers)
                                            {
                                                if (l.MaterialId.IntegerValue == materialId)
                                                {
                                                    depths.Add(depth);
                                                    // Only the first layer with this material counts.
                                                    // Later layers of the same material are ignored.
                                                    break;
                                                }
                                                depth = depth + l.Width;
                                            }
                                        }
                                    }
                                }

                                // The search stops at the highest floor that has any chosen
                                // material, so lower slabs are used only when upper ones have
                                // none.
                                if (depths.Count > 0)
                                    break;
                            }

                            // The smallest depth wins, so the chosen layer nearest the start of
                            // the layer list sets the rough level. With a finish face at 10.00 and
                            // depths 0.08 and 0.20, rough is 10.00 − 0.08 = 9.92.
                            var sortedDepths = depths.OrderBy(d => d);
                            // The rough field is left untouched when no chosen material is found,
                            // but the finished level below is always written.
                            if (sortedDepths != null && sortedDepths.Count() > 0)
                                ElementInfoCS.SetParameterValue(roomElement, roomParameterRoughName, roughZ - sortedDepths.First());

                            // topZ is the origin Z of the highest horizontal face found, in
                            // internal units.
                            ElementInfoCS.SetParameterValue(roomElement, roomParameterTopName, topZ);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for a doors list with whDoors set or a windows list with whWindows set. Any
        /// other case takes the material branch, where GetMaterialsValueStrings returns null for
        /// categories other than doors and windows.
        /// </summary>
        private bool CalculateWH(RelatedElementsList rel, bool whDoors, bool whWindows)
        {
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    if (whDoors)
                        return true;
                    break;

                case BuiltInCategory.OST_Windows:
                    if (whWindows)
                        return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns 0 for any category other than doors or windows.
        /// </summary>
        private double GetFactor(RelatedElementsList rel, double fDoors, double fWindows)
        {
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    return fDoors;

                case BuiltInCategory.OST_Windows:
                    return fWindows;
            }

            return 0;
        }

        /// <summary>
        /// Only door and window lists can be included, so floor lists never add to the area.
        /// </summary>
        private bool IsIncluedInCalculations(RelatedElementsList rel, bool includeDoors, bool includeWindows)
        {
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    if (includeDoors)
                        return true;
                    break;

                case BuiltInCategory.OST_Windows:
                    if (includeWindows)
                        return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Decides whether one door or window adds to this room's total, using the room's name, the
        /// instance's FromRoom and ToRoom, and the excluded-name list. Example: a door from Kitchen
        /// to Hall, totalled for Kitchen with Hall excluded, gives fromR true and toR false, so it
        /// counts.
        /// </summary>
        private bool IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)
        {
            try
            {
                // A list whose main element is not a Room arrives here as null and is never
                // counted.
                if (room == null)
                    return false;

                string uidRoom = room.UniqueId;
                bool included = false;
                // fromR and toR start true and turn false when that side has no room or its room
                // is excluded. included records whether either side is this room.
                bool fromR = true;
                bool toR = true;

                var exludedNames = rpRoomsNameExcluded.DataSource.ValueStrings;
                // Names are compared with plain string equality, so case and spacing must match
                // the excluded list exactly.
                string fromRoomName = ElementInfoCS.GetParameterValueString(room, BuiltInParameter.ROOM_NAME);
                // When the room being filled has an excluded name, none of its openings are
                // counted, whatever lies on their other side.
                foreach (var r in exludedNames)
                {
                    if (r == fromRoomName)
                        return false;
                }

                // A missing room on either side is treated as not counted. An exterior door with
                // one room side can still pass the exclusive-or below.
                if (familyInstance.FromRoom == null)
                    fromR = false;
                else
                {
                    if (familyInstance.FromRoom.UniqueId == uidRoom)
                        included = true;
                }
                if (familyInstance.ToRoom == null)
                    toR = false;
                else
                {
                    if (familyInstance.ToRoom.UniqueId == uidRoom)
                        included = true;
                }

                // The instance must face this room on one side. An opening found only through the
                // room's bounding box, with neither FromRoom nor ToRoom equal to this room, adds
                // nothing.
                if (!included)
                    return false;

                if (fromR)
                {
                    // The FromRoom name is read again because FromRoom may be a different room
                    // from the one being totalled.
                    string fromRoomName2 = ElementInfoCS.GetParameterValueString(familyInstance.FromRoom, BuiltInParameter.ROOM_NAME);
                    foreach (var r in exludedNames)
                    {
                        if (r == fromRoomName2)
                        {
                            fromR = false;
                            break;
                        }
                    }
                }
                if (toR)
                {
                    string toRoomName = ElementInfoCS.GetParameterValueString(familyInstance.ToRoom, BuiltInParameter.ROOM_NAME);
                    foreach (var r in exludedNames)
                    {
                        if (r == toRoomName)
                        {
                            toR = false;
                            break;
                        }
                    }
                }

                // A door or window counts only when exactly one of its two sides is a non-excluded
                // room. An opening between two counted rooms gives true ^ true = false, and one
                // with both sides excluded or missing gives false ^ false = false, so both are
                // skipped.
                return fromR ^ toR;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)  ", ex);
            }

            return false;
        }

        private Material GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)
        {
            try
            {
                switch ((BuiltInCategory)rel.AdditionalObject)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.GetObjectValueByName(materialName) as Material;

                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.GetObjectValueByName(materialName) as Material;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Builds up to three lists per room, each tagged with its category in AdditionalObject.
        /// Doors and windows come from the room's bounding box, and floors from a vertical box
        /// around the room's location point. Lists with no elements are not added. Null is returned
        /// after a warning when there are no rooms, and also on cancel or exception.
        /// </summary>
        private List<RelatedElementsList> GetRoomsData(bool trySelected, ref bool canceled)
        {
            try
            {
                List<Element> roomsElements = null;
                if (trySelected)
                    roomsElements = _commandData.GetElementsSelected(BuiltInCategory.OST_Rooms, typeof(Room));

                // When the selection holds no rooms, or trySelected is false, every room in the
                // document is used.
                if (roomsElements == null || roomsElements.Count == 0)
                    roomsElements = _document.GetElementsOfClass(typeof(SpatialElement)).Where(item => (item as Room) != null).ToList();

                if (roomsElements == null || roomsElements.Count == 0)
                {
                    string message = Localization.GetString("messageNoRelatedElements", _document.GetLabelFor(BuiltInCategory.OST_Rooms));
                    MessageBoxUtilities.ShowMessage1(message, System.Windows.Forms.MessageBoxIcon.Warning);
                    return null;
                }

                List<RelatedElementsList> rel = new List<RelatedElementsList>();

                // The count drives the progress bar and the index / total text.
                int count = roomsElements.Count;
                string strCount = count.ToString();

                Progress.ShowCancelButton();
                int index = 0;
                Progress.ProgressInit(count);
                foreach (Element r in roomsElements)
                {
                    index = index + 1;
                    Progress.ProgressNext();
                    Progress.SetComment(index.ToString() + " / " + strCount);

                    // Cancelling returns null and sets canceled, so callers skip the 'no data'
                    // message.
                    if (Progress.WasTerminatedByUser)
                    {
                        canceled = true;
                        return null;
                    }

                    Room room = r as Room;
                    if (room != null)
                    {
                        // Rooms with an area of 0.001 or less are skipped. These are typically
                        // unplaced or unenclosed rooms with no usable geometry.
                        if (room.Area > 0.001)
                        {
                            try
                            {
                                // A failure for a single room is swallowed, so that room just gets
                                // no lists and the rest are still processed.
                                XYZ p = room.GetLocationPointPoint();
                                double rlpz = p.Z;

                                //Doors 
                                var DownFilter = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(room, true);
                                DownFilter.OfCategory(BuiltInCategory.OST_Doors);
                                // The room becomes the list's MainElement, which CalculateArea and
                                // CalculateFloors group rooms by.
                                RelatedElementsList relDoors = new RelatedElementsList(room);
                                relDoors.AdditionalObject = BuiltInCategory.OST_Doors;
                                foreach (var door in DownFilter)
                                {
                                    FamilyInstance doorFI = door as FamilyInstance;
                                    if (doorFI != null)
                                        relDoors.AddRelatedElement(door);
                                }

                                // Only non-empty lists are added, so a room with no doors, windows
                                // or floors nearby has no entry and is never written.
                                if (relDoors.RelatedElements.Count > 0)
                                    rel.Add(relDoors);


                                //Windows 
                                DownFilter = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(room, true);
                                DownFilter.OfCategory(BuiltInCategory.OST_Windows);
                                RelatedElementsList relWindows = new RelatedElementsList(room);
                                relWindows.AdditionalObject = BuiltInCategory.OST_Windows;
                                foreach (var window in DownFilter)
                                {
                                    FamilyInstance windowFI = window as FamilyInstance;
                                    if (windowFI != null)
                                        relWindows.AddRelatedElement(window);
                                }

                                if (relWindows.RelatedElements.Count > 0)
                                    rel.Add(relWindows);


                                //Floors 
                                XYZ v1 = new XYZ(p.X, p.Y, p.Z - 3.5d);
                                XYZ v2 = new XYZ(p.X, p.Y, p.Z + 2d);
                                DownFilter = _document.GetFilteredElementCollectorByBoundingBoxXYZ(v1, v2, true);
                                // A category filter and a class filter are both applied, so only
                                // Floor instances of the floors category remain.
                                DownFilter.OfCategory(BuiltInCategory.OST_Floors).OfClass(typeof(Floor));
                                RelatedElementsList relfloors = new RelatedElementsList(room);
                                relfloors.AdditionalObject = BuiltInCategory.OST_Floors;
                                foreach (var floor in DownFilter)
                                {
                                    Floor floorF = floor as Floor;
                                    if (floorF != null)
                                    {
                                        // A floor is kept only when some planar face lies within 2
                                        // of the room point's Z. Non-planar faces get -99000,
                                        // which puts them far out of range.
                                        var faces = floorF.GetFacesAll().Select(item => new { item, pf = item as PlanarFace }).Select(a => new { item = a.item, pfo = a.pf == null ? null : a.pf.Origin }).Select(a => new { item = a.item, pfoZ = a.pfo == null ? -99000d : a.pfo.Z }).Select(a => new { item = a.item, dist = Math.Abs(rlpz - a.pfoZ) }).Where(a => a.dist < 2).Select(a => a.item);
                                        // With the room point at Z 0, a slab whose face origin is
                                        // at -0.1 gives a distance of 0.1 and is kept, while one
                                        // at -3 is dropped.
                                        if (faces.Count() > 0)
                                            relfloors.AddRelatedElement(floor);
                                    }
                                }

                                if (relfloors.RelatedElements.Count > 0)
                                    rel.Add(relfloors);
                            }
                            catch
                            {

                            }
                        }
                    }



                }

                ProgressUtilities.SetProgressMargue();
                return rel;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRoomsData(bool trySelected, ref bool canceled)  ", ex);
            }
            Progress.ProgressMargue();
            return null;
        }


        /// <summary>
        /// Blocks closing the dialog until the area, finished-level and rough-level room parameters
        /// all resolve. They are checked in that order, and each missing one shows its own warning.
        /// </summary>
        private void ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The sender is cast to RuleParameterSet. If it is anything else, the null
                // reference ends in the catch, which cancels closing.
                RuleParameterSet ruleParameterSet = sender as RuleParameterSet;

                // If any of these reads throws, control goes to the catch, which also cancels
                // closing.
                ParameterInfo roomParameter = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameter == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message004), System.Windows.Forms.MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                //***
                ParameterInfo roomParameterFT = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameterFT == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message005), System.Windows.Forms.MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                ParameterInfo roomParameterFR = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (roomParameterFR == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message003), System.Windows.Forms.MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                e.Cancel = false;
                return;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)  ", ex);
            }
            e.Cancel = true;
        }

        private List<string> GetRoomNames()
        {
            // Returns null only if reading the names throws. LoadConfigurationData then leaves the
            // room-name table empty.
            try
            {
                var elements = _document.GetElementsOfCategory(BuiltInCategory.OST_Rooms);

                // Empty names are dropped, and duplicates are collapsed after sorting, so each
                // room name is offered once in alphabetical order.
                List<string> names = elements.Select(item => new { item, name = item.GetParameterValueString(BuiltInParameter.ROOM_NAME) })
                    .OrderBy(a => a.name).Where(a => !string.IsNullOrEmpty(a.name)).Select(a => a.name).Distinct().ToList();
                return names;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRoomNames()  ", ex);
            }
            return null;
        }

        private List<string> GetMaterialsValueStrings(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials)
        {
            // Returns the door or window material names chosen for the list's category, or null
            // for any other category.
            try
            {
                switch ((BuiltInCategory)rel.AdditionalObject)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.ValueStrings;

                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.ValueStrings;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
            }

            return null;
        }
    }
}
