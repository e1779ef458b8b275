/*
 * Computes per-room values in a Revit document and writes them into room parameters the user
 * picks. One value is an opening area summed from the doors and windows around each room; the
 * others are a top and a rough floor elevation taken from the floors under it. Every command first
 * calls LoadConfigurationData, which gathers the room data and refills the shared dataTables
 * DataSet with candidate materials, room names and room parameters. A rule parameter set can only
 * be built or deserialized after that, because both bind to those tables. Configuration edits and
 * saves the set in a grid handled here, and the two update commands hand the gathered data to
 * CalculateArea or CalculateFloors, which group it by room UniqueId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Mui;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Gui.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.MFamilyParameter;
using Tallenex.Revit.LorroZo.Common.Controls.RoomData.HellperClasses;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark;
using Tallenex.Revit.LorroZo.Common.ElementsOriginal;
using ML = Tallenex.Revit.LorroZo.Resources.ML.ML;
using AreasCalculatorStrings = Tallenex.Revit.LorroZo.Resources.ML.AreasCalculator;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using UI = Autodesk.Revit.UI;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace Tallenex.Revit.LorroZo.Calculate.Areas
{
    /// <summary>
    /// Implements IMulticonfigurationController, so a multi-configuration UI can ask for the
    /// storage folder and serialization name and can rename the current configuration. The rest of
    /// the class is the command logic.
    /// </summary>
    public class AreasCalculator : IMulticonfigurationController
    {
        #region Fields
        /// <summary>
        /// Kept so GetRoomsData can read the user's current room selection through
        /// ElementInfoCS.GetElementsSelected.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Taken from the active UI document at construction; every collector, parameter read and
        /// parameter write goes through it.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Storage name of the saved rule parameter set and of the configuration set. Configuration
        /// serializes under it, and both update commands deserialize from it.
        /// </summary>
        private string _serializationName = "_AreasCalculator5";
        /// <summary>
        /// Returned by GetLibraryLocation as the folder for stored configurations.
        /// </summary>
        private string _multiconfigurationFolder = "AC5";
        #endregion

        #region Public properties
        // Rules Parameters names
        public static string DoorsMaterial_RuleParameterName = "DoorsMaterial";
        /// <summary>
        /// Each of these names plays three roles. It is the Name of a rule parameter built in
        /// InitDefaultSet, the TableName of the DataTable that LoadConfigurationData fills for it,
        /// and the key GetRow matches against grid rows. A name changed in one place but not the
        /// others leaves its row without a table, because the DataSet table indexer finds nothing,
        /// or leaves its lookup returning null.
        /// </summary>
        public static string FloorsMaterial_RuleParameterName = "FloorsMaterial";
        public static string IncludedDoors_RuleParameterName = "IncludedDoors";
        public static string IncludedWindows_RuleParameterName = "IncludedWindows";
        public static string RoomsNameExcluded_RuleParameterName = "RoomsNameExcluded";
        public static string RoomParameter_RuleParameterName = "RoomParameter";
        public static string RoomParameter4FloorAltitudeTop_RuleParameterName = "RoomParameter4FloorAltitude";
        public static string RoomParameter4FloorAltitudeRough_RuleParameterName = "RoomParameter4FloorAltitudeRough";
        public static string WidthHeightDoors_RuleParameterName = "WidthHeightDoors";
        public static string WidthHeightWindows_RuleParameterName = "WidthHeightWindows";
        public static string WindowsMaterial_RuleParameterName = "WindowsMaterial";
        #endregion

        #region Public constructors
        /// <summary>
        /// Needs an active UI document, because the document is read from it at once. The
        /// transaction name is passed on to the settings form.
        /// </summary>
        public AreasCalculator(ExternalCommandData commandData, string transactionName)
        {
            _transactionName = transactionName;
            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Recomputes the opening area of rooms in this order: prove that a saved set exists,
        /// gather rooms and refill dataTables, deserialize the set again bound to those tables,
        /// require an area parameter to be chosen, then run CalculateArea. Each failing step shows
        /// a message and returns Failed; exceptions are logged and also give Failed.
        /// </summary>
        [StringsWorkSets("MethodsCommands")]
        public UI.Result CommandUpdateArea()
        {
            try
            {

                // This first read only proves that a saved configuration exists. It passes the
                // name with ".xml" appended and no data tables, and its result is replaced once
                // the tables are loaded.
                var rpSet = Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet.Deserialize(_serializationName + ".xml");

                if (rpSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"),
                        MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }


                List<RelatedElementsList> rel = null;
                bool canceled = false;
                // trySelected is true, so the selected rooms are used when any are selected. If
                // the user cancels during gathering, canceled is set and the no-data message below
                // is not shown.
                var Result = LoadConfigurationData(ref rel, true, ref canceled);

                if (Result != UI.Result.Succeeded)
                {
                    if (!canceled)
                    { 
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"),
                            MessageBoxIcon.Warning);
                    }
                    return UI.Result.Failed;
                }
                
                // Read again now that dataTables holds the current materials and parameters, so
                // the set's data sources are bound to this document's data.
                rpSet = DeserializeRuleParameterSet();
                if (rpSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"),
                        MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }

                // The target parameter is resolved from the display name stored in the set. A name
                // that is not among the rooms' Area-type parameters gives null and stops the
                // command before any room is written.
                var pi = rpSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pi == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message004), MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }
                
                CalculateArea(rel, rpSet);
                return UI.Result.Succeeded;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" CommandUpdateArea()  ", Exc);
            }
            return UI.Result.Failed;
        }

        /// <summary>
        /// Follows the same order as CommandUpdateArea, but both elevation targets, top and rough,
        /// must resolve before CalculateFloors runs.
        /// </summary>
        [StringsWorkSets("MethodsCommands")]
        public UI.Result CommandUpdateFloorElevations()
        {
            try
            {
                var rpSet = Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet.Deserialize(_serializationName + ".xml");
                if (rpSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"),
                        MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }


                List<RelatedElementsList> rel = null;
                bool canceled = false;
                var Result = LoadConfigurationData(ref rel, true, ref canceled);

                if (Result != UI.Result.Succeeded)
                {
                    if (!canceled)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"),
                            MessageBoxIcon.Warning);
                    }
                    return UI.Result.Failed;
                }

                rpSet = DeserializeRuleParameterSet();
                if (rpSet == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"),
                        MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }

                var pi = rpSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pi == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message005), MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }
                
                // Both checks are needed because CalculateFloors reads the Name of each resolved
                // parameter without testing it for null.
                var pir = rpSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pir == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message003), MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }

                CalculateFloors(rel, rpSet);
                return UI.Result.Succeeded;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" CommandUpdateFloorElevations()  ", Exc);
            }
            return UI.Result.Failed;
        }

        /// <summary>
        /// Shows the settings dialog. Data is loaded in config mode, so the material and room name
        /// lists come from the whole document rather than from gathered rooms. On a RefreshData
        /// exit the loop shows a new dialog over a freshly read set; an OK result saves the set and
        /// returns Succeeded; any other result returns Failed.
        /// </summary>
        [StringsWorkSets("MethodsCommands")]
        public UI.Result Configuration()
        {
            try
            {
                // Loading data
                List<RelatedElementsList> rel = null;
                bool canceled = false;
                // With config set to true, GetRoomsData is not called and rel stays null; only the
                // tables are built.
                var Result = LoadConfigurationData(ref rel, false, ref canceled, true); 
                if (Result != UI.Result.Succeeded)
                {
                    return UI.Result.Failed;
                }
                Point sl = new Point();
                while (true)
                {
                    // When nothing is saved yet, or the saved set cannot be read against the new
                    // tables, a default set is built from those tables and saved at once, so the
                    // next pass of the loop finds it.
                    var ruleParameterSet = DeserializeRuleParameterSet();
                    if (ruleParameterSet == null)
                    {
                        ruleParameterSet = InitDefaultSet();
                        ruleParameterSet.Serialize(_serializationName);
                    }
                    using (var formRuleParameterSet = new FormExtendedRuleParameters(ruleParameterSet,_transactionName, false,_document))
                    {
                        formRuleParameterSet.HideButtons();
                        formRuleParameterSet.LocateOnMousePoint = true;
                        formRuleParameterSet.Height = 420;
                        // Clicks on DataSet-backed rows open a picker, the validator keeps the
                        // form open until the three room parameters resolve, and formatting
                        // recolours the dependent rows on every cell format pass.
                        formRuleParameterSet.ExternalCellClickEventHandler += new DataGridViewCellEventHandler(dgData_CellClick);
                        formRuleParameterSet.ExternalFormValidator += new System.ComponentModel.CancelEventHandler(ValidateRuleParameterSet);
                        formRuleParameterSet.dgData.CellFormatting += new DataGridViewCellFormattingEventHandler(dgData_CellFormatting);
                        
                        // Hides the progress display opened by LoadConfigurationData before the
                        // modal dialog appears.
                        Progress.Hide();
                        var result = formRuleParameterSet.ShowDialog();

                        var ExitCode = formRuleParameterSet.ExitCode;
                        // A refresh request clears _formRuleParameterSetSet after reading its
                        // location and goes round the loop again. The continue leaves the using
                        // block, so the current dialog is disposed before the next one is built.
                        if (ExitCode == FormExitCodes.RefreshData)
                        {
                            sl = _formRuleParameterSetSet.Location;
                            _formRuleParameterSetSet = null;
                            continue;
                        }
                        if (formRuleParameterSet.DialogResult == DialogResult.OK)
                        {
                            // Only an OK result writes the set back to storage.
                            ruleParameterSet.Serialize(_serializationName);
                            return UI.Result.Succeeded;
                        }
                    }
                    // Any other exit leaves the loop without saving, so the method reports Failed.
                    break;
                }
                
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" Configuration()  ", Exc);
            }
            return UI.Result.Failed;
        }
        /// <summary>
        /// Runs for each formatted cell, so the colours and the read-only state follow the check
        /// boxes as soon as they change.
        /// </summary>
        private void dgData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            SetGridApearance(ref dataGridView);
        }
        /// <summary>
        /// Applies the same colouring once the form is shown.
        /// </summary>
        private void f_Shown(object sender, EventArgs e)
        {
            FormExtendedRuleParameters form = sender as FormExtendedRuleParameters;
            if (form == null) return;
            SetGridApearance(ref form.dgData);
        }
        /// <summary>
        /// Colours the rows that depend on the two check box pairs. For doors there are three
        /// cases. Included with W×H on: the W×H row is white and editable, and the material row is
        /// pink because materials are then unused. Included with W×H off: both rows are white. Not
        /// included: both rows are pink and the W×H cell is locked. Windows follow the same three
        /// cases. Material rows are never locked here; dgData_CellClick gates them instead. A
        /// missing row throws, and the exception is logged.
        /// </summary>
        private void SetGridApearance(ref DataGridView dataGridView)
        {
            try
            {
                var rowDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                var rowWHD = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);

                var rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);

                var rowWindows = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                var rowWHW = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                var rowWindowMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

                // Example: IncludedDoors true and WidthHeightDoors true take this branch, because
                // CalculateArea will measure doors by width times height and ignore the door
                // materials.
                if (Convert.ToBoolean(rowDoors.Cells["Value"].Value)
                    && Convert.ToBoolean(rowWHD.Cells["Value"].Value))
                {
                    rowWHD.DefaultCellStyle.BackColor = Color.White;
                    rowWHD.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }
                else
                if (Convert.ToBoolean(rowDoors.Cells["Value"].Value))
                {
                    rowWHD.DefaultCellStyle.BackColor = Color.White;
                    rowWHD.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    rowWHD.DefaultCellStyle.BackColor = Color.LightPink;
                    rowWHD.Cells["Value"].ReadOnly = true;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }

                // Same three cases as the doors, applied to the window rows.
                if (Convert.ToBoolean(rowWindows.Cells["Value"].Value)
                    && Convert.ToBoolean(rowWHW.Cells["Value"].Value))
                {
                    rowWHW.DefaultCellStyle.BackColor = Color.White;
                    rowWHW.Cells["Value"].ReadOnly = false;
                    rowWindowMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }
                else
                if (Convert.ToBoolean(rowWindows.Cells["Value"].Value))
                {
                    rowWHW.DefaultCellStyle.BackColor = Color.White;
                    rowWHW.Cells["Value"].ReadOnly = false;
                    rowWindowMaterial.DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    rowWHW.DefaultCellStyle.BackColor = Color.LightPink;
                    rowWHW.Cells["Value"].ReadOnly = true;
                    rowWindowMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" SetGridApearance(ref DataGridView dataGridView)  ", Exc);
            }
        }
        /// <summary>
        /// Opens a multi-select picker for rule parameters whose data source is a DataSet. The door
        /// and window material rows open only when their category is included and W×H is off, which
        /// matches the cases where SetGridApearance paints them white. Other DataSet rows, such as
        /// floor materials and excluded room names, open without a condition.
        /// </summary>
        private void dgData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {

                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView == null)
                {
                    return;
                }
                // The row's RuleParameter cell carries the rule parameter object, and its Name
                // decides which gate applies below.
                var rp = dataGridView.CurrentCell.OwningRow.Cells["RuleParameter"].Value as Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter;
                if (rp != null)
                {
                        if (rp.DataSource != null && rp.DataSource.DataSourceType == DataSourceDataType.DataSet)
                    {
                        if (rp.Name == DoorsMaterial_RuleParameterName)
                        {
                            var rowDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                            var rowWHD = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
                            var rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);


                            if (Convert.ToBoolean(rowDoors.Cells["Value"].Value)
                                == false)
                            { return; }
                            if (Convert.ToBoolean(rowWHD.Cells["Value"].Value)
                                == true)
                            { return; }
                        }
                        if (rp.Name == WindowsMaterial_RuleParameterName)
                        {
                            var rowDoors = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                            var rowWHD = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                            var rowDoorsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);


                            if (Convert.ToBoolean(rowDoors.Cells["Value"].Value)
                                == false)
                            { return; }
                            if (Convert.ToBoolean(rowWHD.Cells["Value"].Value)
                                == true)
                            { return; }
                        }

                        // The picker is given rp.DataSource.DataSet by ref, lists the source table
                        // named by DataTableName, and keeps the user's choices in the Selected
                        // table.
                        SelectForm formM = new SelectForm(ref rp.DataSource.DataSet, rp.DataSource.DataTableName,
                            RuleParameterSet.Selected_TableName);
                        // The column header names what is being picked; only the excluded room
                        // names table is headed "Room Name".
                        var displayName = "Material";
                        if (rp.DataSource.DataTableName == RoomsNameExcluded_RuleParameterName)
                        {
                            displayName = "Room Name";
                        }
                        formM.VisibleColumns = new string[] { "FamilyTypeName" };
                        formM.VisibleColumnsHeaders = new string[] { displayName };
                        formM.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                        formM.HidePanelMove();
                        var result = formM.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            // The choice list is rebuilt from scratch from the DisplayName column
                            // of the Selected table, so deselected items drop out. The joined
                            // ValueString is also copied into the grid cell, so the new choice
                            // shows at once.
                            rp.DataSource.ValueStrings = new List<string>();
                            foreach (DataRow dr in rp.DataSource.DataSet.Tables[RuleParameterSet.Selected_TableName].Rows)
                            {

                                rp.DataSource.ValueStrings.Add(dr[rp.DataSource.DisplayName].ToString());
                            }
                            rp.ValueString = rp.DataSource.ValueStrings_ToString();


                            dataGridView.CurrentCell.OwningRow.Cells["Value"].Value = rp.ValueString;
                            
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" dgData_CellClick(object sender, DataGridViewCellEventArgs e)  ", Exc);
            }
        }
        /// <summary>
        /// Scans the grid in order and returns the first row whose RuleParameter has the given
        /// Name, or null if none matches. A row whose cell holds no RuleParameter makes the Name
        /// read throw; that exception is logged, and the result is also null.
        /// </summary>
        private DataGridViewRow GetRow(DataGridView dataGridView, string rpName)
        {
            try
            {
                foreach (DataGridViewRow dgr in dataGridView.Rows)
                {
                    var r = dgr.Cells["RuleParameter"].Value as Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter;
                    if (r.Name == rpName)
                    {
                        return dgr;
                    }
                }
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetRow(DataGridView dataGridView, string rpName)  ", Exc);
            }
            return null;
        }
        #region Get data
        /// <summary>
        /// Builds the default settings, adding rows in grid order: Doors, Windows, Common and
        /// Floors, each headed by a read-only separator row. The check boxes start true, so both
        /// categories are included and measured by width times height. Pickers with several values
        /// use AddRuleParameter1 and single room parameter selectors use AddRuleParameter. Each is
        /// bound to the dataTables table of the same name, so LoadConfigurationData must already
        /// have run.
        /// </summary>
        private RuleParameterSet InitDefaultSet()
        {
            RuleParameterSet ruleParameterSet = new RuleParameterSet();
            ruleParameterSet.CaptionWidth = 200;
            ruleParameterSet.RuleParameters = new List<Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter>();
            //Doors
            var rpSepDoors = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            // Separator rows carry an empty value and only label the group below them.
            rpSepDoors.Name = "separatorDoors";
            rpSepDoors.Caption = ML.GetString(AreasCalculatorStrings.labelDoors);
            rpSepDoors.ValueString = "";
            rpSepDoors.SetDataType(typeof(string));
            rpSepDoors.ReadOnly = true;
            rpSepDoors.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rpSepDoors);
            var rpIncludedDoors = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpIncludedDoors.Name = IncludedDoors_RuleParameterName;
            rpIncludedDoors.Caption = ML.GetString(AreasCalculatorStrings.labelIncluded);
            rpIncludedDoors.SetDataType(typeof(bool));
            // Stored as the text form of true, which is how boolean rule parameters keep their
            // value.
            rpIncludedDoors.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rpIncludedDoors);
            var rpDoorsWH = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpDoorsWH.Name = WidthHeightDoors_RuleParameterName;
            rpDoorsWH.Caption = Tallenex.Mui.Localization.GetString("globalCaptionWidthxHeight");
            rpDoorsWH.SetDataType(typeof(bool));
            rpDoorsWH.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rpDoorsWH);

            // Door material choices come from the DoorsMaterial table, which holds the materials
            // found on door faces.
            ruleParameterSet.AddRuleParameter1(DoorsMaterial_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelDoorsMaterials),
                                              dataTables.Tables[DoorsMaterial_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            //Windows
            var rpSepWindows = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpSepWindows.Name = "separatorWindows";
            rpSepWindows.Caption = ML.GetString(AreasCalculatorStrings.labelWindows);
            rpSepWindows.ValueString = "";
            rpSepWindows.SetDataType(typeof(string));
            rpSepWindows.ReadOnly = true;
            rpSepWindows.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rpSepWindows);
            var rpIncludedWindows = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpIncludedWindows.Name = IncludedWindows_RuleParameterName;
            rpIncludedWindows.Caption = ML.GetString(AreasCalculatorStrings.labelIncluded);
            rpIncludedWindows.SetDataType(typeof(bool));
            rpIncludedWindows.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rpIncludedWindows);
            var rpWindowsWH = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpWindowsWH.Name = WidthHeightWindows_RuleParameterName;
            rpWindowsWH.Caption = Tallenex.Mui.Localization.GetString("globalCaptionWidthxHeight");
            rpWindowsWH.SetDataType(typeof(bool));
            rpWindowsWH.ValueString = true.ToString();
            ruleParameterSet.RuleParameters.Add(rpWindowsWH);
            // Window material choices come from the WindowsMaterial table, which holds the
            // materials found on window faces.
            ruleParameterSet.AddRuleParameter1(WindowsMaterial_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelWindowsMaterial),
                                              dataTables.Tables[WindowsMaterial_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            //Common
            var rpSepCommon = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpSepCommon.Name = "separatorCommon";
            rpSepCommon.Caption = ML.GetString(AreasCalculatorStrings.labelCommonDoorsWindows);
            rpSepCommon.ValueString = "";
            rpSepCommon.SetDataType(typeof(string));
            rpSepCommon.ReadOnly = true;
            rpSepCommon.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rpSepCommon);
            // Target of the opening area, chosen from the rooms' Area-type instance parameters.
            ruleParameterSet.AddRuleParameter(RoomParameter_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelRoomParameterArea),
                                              dataTables.Tables[RoomParameter_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            // Rooms whose names are listed here are skipped, both as the room being computed and
            // as the neighbour on either side of a door or window.
            ruleParameterSet.AddRuleParameter1(RoomsNameExcluded_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelExcludeRoomsNames),
                                              dataTables.Tables[RoomsNameExcluded_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            //Floors
            var rpSepFloor = new Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter();
            rpSepFloor.Name = "separatorFloors";
            rpSepFloor.Caption = ML.GetString(AreasCalculatorStrings.labelFloors);
            rpSepFloor.ValueString = "";
            rpSepFloor.SetDataType(typeof(string));
            rpSepFloor.ReadOnly = true;
            rpSepFloor.Separtator = true;
            ruleParameterSet.RuleParameters.Add(rpSepFloor);


            // The top and rough elevation targets both list the rooms' Length-type parameters; the
            // rough table is a copy of the top one.
            ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelRoomParameterFloorAltitude),
                                              dataTables.Tables[RoomParameter4FloorAltitudeTop_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelRoomParameterFloorAltitudeRough),
                                              dataTables.Tables[RoomParameter4FloorAltitudeRough_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            // Floor materials whose depth inside the floor build-up sets the rough elevation in
            // CalculateFloors.
            ruleParameterSet.AddRuleParameter1(FloorsMaterial_RuleParameterName,
                                              ML.GetString(AreasCalculatorStrings.labelFloorsMaterial),
                                              dataTables.Tables[FloorsMaterial_RuleParameterName],
                                              "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            return ruleParameterSet;
        }
        /// <summary>
        /// Passes the current dataTables and document, so the stored set is read against freshly
        /// loaded data. Null means nothing could be read.
        /// </summary>
        private RuleParameterSet DeserializeRuleParameterSet()
        {
            return  Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet
                            .Deserialize(_serializationName,  
                            dataTables: dataTables,
                            document: _document);
        }


        #endregion

        #region IMulticonfigurationController
        /// <summary>
        /// Folder name taken from _multiconfigurationFolder.
        /// </summary>
        public string GetLibraryLocation()
        {
            return _multiconfigurationFolder;
        }
        /// <summary>
        /// Same name that Configuration and both update commands use for storage.
        /// </summary>
        public string GetSerializationName()
        {
            return _serializationName;

        }
        #endregion
        public IDefaultConfigurationControler DefaultConfiguration { get; set; }

        #endregion

        #region MultiConfiguration
        /// <summary>
        /// Set by the constructor and passed to the settings form.
        /// </summary>
        private string _transactionName;
        /// <summary>
        /// Multi-configuration form read by ChangeConfigurationName and GetConfigurationName; while
        /// it is null, those methods return false or an empty string.
        /// </summary>
        private FormRuleParameterSetSet _formRuleParameterSetSet = null;
        /// <summary>
        /// Candidate data shared by every step. It is null until the first load, and each call to
        /// LoadConfigurationData replaces it with a new DataSet. InitDefaultSet and both
        /// deserializers bind rule parameters to its tables by name.
        /// </summary>
        DataSet dataTables = null;
        /// <summary>
        /// Reads the configuration set stored under _serializationName against the current tables,
        /// handing rpss on as the setSet argument. Returns null when nothing can be read.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSetSet DeserializeRuleParameterSetSet(Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSetSet rpss = null )
        {
            Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSetSet ruleParameterSetSet;

            ruleParameterSetSet = Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSetSet.Deserialize(_serializationName,  dataTables: dataTables, document: _document, setSet: rpss);
            if (ruleParameterSetSet == null)
            {
                return null;
            }
            return ruleParameterSetSet;
        }

        /// <summary>
        /// Refreshes the form's sets first, so the set being renamed holds the current edits, then
        /// saves it under _serializationName. Any exception, including a missing form, is logged
        /// and gives false.
        /// </summary>
        public bool ChangeConfigurationName(string newName )
        {
            try
            {
                _formRuleParameterSetSet.RefreshSets();
                var dp = _formRuleParameterSetSet.RuleParameterSetSet;
                dp.Name = newName;
                dp.Serialize(_serializationName);
                return true;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" ChangeConfigurationName(string newName)  ", Exc, this);
            }

            return false;
        }

        /// <summary>
        /// Gives an empty string when no form is set or the read throws.
        /// </summary>
        public string GetConfigurationName()
        {
            try
            {
                var dp = _formRuleParameterSetSet.RuleParameterSetSet;
                return dp.Name;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetConfigurationName()  ", Exc, this);
            }

            return string.Empty;
        }
        #endregion

        #region Get and set data
        /// <summary>
        /// Gathers and tabulates what the settings and calculations need. In config mode, materials
        /// come from every door, window and floor in the document, and room names are listed.
        /// Otherwise rooms are gathered with their related elements into rel, materials come only
        /// from those elements, and the room name table stays empty. Then dataTables is rebuilt
        /// with seven tables. Loading fails when no rooms are gathered, when rooms have no visible
        /// Length or no visible Area instance parameter, or on any exception.
        /// </summary>
        public UI.Result LoadConfigurationData(
            ref List<RelatedElementsList> rel, 
            bool trySelected, ref bool canceled, bool config = false)
        {
            try
            {
                // The progress display opened here stays up while rooms are gathered;
                // Configuration hides it before its dialog.
                ProgressUtilities.ShowByCode("messgeUpdatingProject");
                List<Material> lmfd = null;
                List<Material> lmfw = null;
                List<Material> lmff = null;
                List<string> lrn = null;
                if (config )
                {
                    lmfd = GetMaterialsFromFaces(BuiltInCategory.OST_Doors);
                    lmfw = GetMaterialsFromFaces(BuiltInCategory.OST_Windows);
                    lmff = GetMaterialsFromFloors();
                    lrn = GetRoomNames();
                }
                else
                {
                    // A cancel during gathering also returns null here; callers tell it apart from
                    // "no data" through canceled.
                    rel = GetRoomsData(trySelected, ref canceled);
                    if (rel == null || rel.Count == 0)
                    {
                        return UI.Result.Failed;
                    }


                    // GetRoomsData tags each related list with its category in AdditionalObject,
                    // so the lists split into door, window and floor groups by that tag.
                    List<RelatedElementsList> relDoorsL = rel.Where(rel1 => (BuiltInCategory)(rel1.AdditionalObject) == BuiltInCategory.OST_Doors)
                                             .Select(item => item)
                                             .ToList();
                    lmfd = GetMaterialsFromFaces(relDoorsL);

                    List<RelatedElementsList> relWindowsL = rel.Where(rel1 => (BuiltInCategory)(rel1.AdditionalObject) == BuiltInCategory.OST_Windows)
                                             .Select(item => item)
                                             .ToList();
                    lmfw = GetMaterialsFromFaces(relWindowsL);

                    List<RelatedElementsList> relFloorsL = rel.Where(rel1 => (BuiltInCategory)(rel1.AdditionalObject) == BuiltInCategory.OST_Floors)
                                             .Select(item => item)
                                             .ToList();
                    lmff = GetMaterialsFromFloors(relFloorsL);

                }
                dataTables = new DataSet();
                //RoomNames
                DataTable dtrn = ElementInfoCS.GetElementsDataStructure();
                dtrn.TableName = RoomsNameExcluded_RuleParameterName;
                if (lrn != null)
                {
                    var i = -1;
                    foreach (var strn in lrn)
                    {
                        i = i + 1;
                        dtrn.Rows.Add(i, null, strn, strn, strn);
                    }
                }
                // The table is added even when it has no rows, so InitDefaultSet still finds a
                // table under this name.
                dataTables.Tables.Add(dtrn);

                //Doors
                // Convert List<Material> To List<Element>
                DataTable dt = ElementInfoCS.GetElementsData((from material in lmfd select material as Element).ToList(), true);
                dt.TableName = DoorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dt);
                //Window
                // Convert List<Material> To List<Element>
                DataTable dtw = ElementInfoCS.GetElementsData((from material in lmfw select material as Element).ToList(), true);
                dtw.TableName = WindowsMaterial_RuleParameterName;
                dataTables.Tables.Add(dtw);
                //Floor
                // Convert List<Material> To List<Element>
                DataTable dtf = ElementInfoCS.GetElementsData((from material in lmff select material as Element).ToList(), true);
                dtf.TableName = FloorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dtf);

                // The rooms' visible Length-type instance parameters become the choices for both
                // elevation targets.
                Category c1 = Utilities.Utilities.GetCategory(_document, BuiltInCategory.OST_Rooms);
                var instanceParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(
                    _document, c1,
                    ParameterType.Length, false, true);

                // Without any Length parameter on rooms, no elevation target can be chosen, and
                // loading fails for every caller, the area command included.
                if (instanceParameters == null || instanceParameters.Count == 0)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message001), MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }


                var dta = ElementInfoCS.GetElementsDataStructure4ParameterInfo();
                dta.TableName = RoomParameter4FloorAltitudeTop_RuleParameterName;
                // Here the index starts at 1, unlike the room name table. r.Value fills the second
                // column and r.Key the three text columns.
                var i1 = 0;
                foreach (var r in instanceParameters)
                {
                    i1 = i1 + 1;
                    dta.Rows.Add(i1, r.Value, r.Key, r.Key, r.Key);
                }
                dataTables.Tables.Add(dta);

                // A copy is needed because one DataTable cannot be added to a DataSet twice. The
                // rough selector gets its own table with the same rows.
                var dtas = dta.Copy();
                dtas.TableName = RoomParameter4FloorAltitudeRough_RuleParameterName;
                dataTables.Tables.Add(dtas);

                Category c2 = Utilities.Utilities.GetCategory(_document, BuiltInCategory.OST_Rooms);
                // The rooms' visible Area-type instance parameters become the choices for the
                // opening area target.
                var instanceParameters1 = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(
                    _document, c2,
                    ParameterType.Area, false, true);

                if (instanceParameters1 == null || instanceParameters1.Count == 0)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message002), MessageBoxIcon.Warning);
                    return UI.Result.Failed;
                }
                var dta1 = ElementInfoCS.GetElementsDataStructure4ParameterInfo();
                dta1.TableName = RoomParameter_RuleParameterName;
                var i2 = 0;
                foreach (var r in instanceParameters1)
                {
                    i2 = i2 + 1;
                    dta1.Rows.Add(i2, r.Value, r.Key, r.Key, r.Key);
                }
                dataTables.Tables.Add(dta1);


                return UI.Result.Succeeded;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)  ", Exc);
            }
            return UI.Result.Failed;

        }

        /// <summary>
        /// Collects the distinct material ids from the compound structure layers of every floor
        /// type in the document and resolves them to Material elements in first-seen order. Invalid
        /// ids are skipped, and ids that do not resolve to a Material are dropped. Returns an empty
        /// list when no layer has a material, and null on an exception.
        /// </summary>
        private List<Material> GetMaterialsFromFloors()
        {
            try
            {
                var lf = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, BuiltInCategory.OST_Floors);
                List<Material> laMat = new List<Material>();
                List<ElementId> lid = new List<ElementId>();
                foreach (Element element in lf)
                {
                    Floor floor = element as Floor;
                    if (floor != null)
                    {
                        var lcsl = CompoundStructureLayerUtilities.GetCompoundStructureLayers(floor.FloorType);
                        foreach (var cs in lcsl)
                        {
                            // The Contains check keeps each material once, even when it is shared
                            // by many floors or layers.
                            if (cs.MaterialId != ElementId.InvalidElementId
                                && !lid.Contains(cs.MaterialId))
                            {
                                lid.Add(cs.MaterialId);
                            }
                        }
                    }
                }
                if (lid.Count > 0)
                {
                    foreach (ElementId eid in lid)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            laMat.Add(m);
                    }
                }
                return laMat;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFloors()  ",  Exc);
            }
            return null;

        }
        /// <summary>
        /// Walks every face of every element in the category and collects distinct face materials.
        /// It follows the same resolution and null-on-error rules as the floor variant.
        /// </summary>
        private List<Material> GetMaterialsFromFaces(BuiltInCategory builtInCategory)
        {
            try
            {
                var lf = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, builtInCategory);
                List<Material> laMat = new List<Material>();
                List<ElementId> lid = new List<ElementId>();
                foreach (Element element in lf)
                {
                    var lface = MyGeometry.GetFacesAll(element);
                    foreach (Face face in lface)
                    {
                        if (face.MaterialElementId != ElementId.InvalidElementId
                            && !lid.Contains(face.MaterialElementId))
                        {
                            lid.Add(face.MaterialElementId);
                        }

                    }
                }
                if (lid.Count > 0)
                {
                    foreach (ElementId eid in lid)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            laMat.Add(m);
                    }
                }
                return laMat;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFaces(BuiltInCategory builtInCategory)  ",  Exc);
            }
            return null;

        }


        /// <summary>
        /// Performs the same layer walk as the document-wide version, restricted to the elements in
        /// the given related lists; elements that are not floors are skipped.
        /// </summary>
        private List<Material> GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)
        {
            try
            {
                List<Material> laMat = new List<Material>();
                List<ElementId> lid = new List<ElementId>();

                // Flattens all related elements of all given lists into one sequence.
                var relFaces = from rel in relDoorsL
                               from o in rel.RelatedElements
                               select o;
                foreach (Element element in relFaces)
                {
                    Floor floor = element as Floor;
                    if (floor != null)
                    {
                        var lcsl = CompoundStructureLayerUtilities.GetCompoundStructureLayers(floor.FloorType);
                        foreach (var cs in lcsl)
                        {
                            if (cs.MaterialId != ElementId.InvalidElementId
                                && !lid.Contains(cs.MaterialId))
                            {
                                lid.Add(cs.MaterialId);
                            }
                        }
                    }
                }
                if (lid.Count > 0)
                {
                    foreach (ElementId eid in lid)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            laMat.Add(m);
                    }
                }
                return laMat;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)  ", Exc);
            }
            return null;
        }
        /// <summary>
        /// Performs the face-material walk, restricted to the elements of the given related lists.
        /// </summary>
        private List<Material> GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)
        {
            try
            {
                List<Material> laMat = new List<Material>();
                List<ElementId> lid = new List<ElementId>();

                var relFaces = from rel in relDoorsL
                               from o in rel.RelatedElements
                               select o;
                foreach (Element element in relFaces)
                {
                    var lface = MyGeometry.GetFacesAll(element);
                    foreach (Face face in lface)
                    {
                        if (face.MaterialElementId != ElementId.InvalidElementId
                            && !lid.Contains(face.MaterialElementId))
                        {
                            lid.Add(face.MaterialElementId);
                        }
                    }
                }
                if (lid.Count > 0)
                {
                    foreach (ElementId eid in lid)
                    {
                        Material m = ElementInfoCS.GetElement(_document, eid) as Material;
                        if (m != null)
                            laMat.Add(m);
                    }
                }
                return laMat;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)  ", Exc);
            }
            return null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Computes the opening area of each room, visiting each room once by UniqueId. For each
        /// included door or window list of the room, every family instance that passes the room
        /// name rules adds to the total. In W×H mode it adds width times height. In material mode,
        /// for each selected material and each solid, it adds the area of the largest face with
        /// that material. The total, 0 when nothing counts, overwrites the chosen room parameter.
        /// Floor lists never count, because IsIncluedInCalculations accepts only doors and windows.
        /// </summary>
        [Tallenex.Revit.LorroZo.Common.Attributes.EnglishMethodName("Calculate area method",
           "Calculates the area of doors, windows, floors according to rules")]
        private void CalculateArea(List<RelatedElementsList> relatedElementsList, Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet)
        {
            var pi = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
            if (pi == null) return;
            var parameterName = pi.Name;
            bool icludeDoors = ruleParameterSet.GetValueBoolean(IncludedDoors_RuleParameterName);
            bool icludeWindows = ruleParameterSet.GetValueBoolean(IncludedWindows_RuleParameterName);
            bool whDoors = ruleParameterSet.GetValueBoolean(WidthHeightDoors_RuleParameterName);
            bool whWindows = ruleParameterSet.GetValueBoolean(WidthHeightWindows_RuleParameterName);

            var rpDoorsMaterials = ruleParameterSet.GetRuleParameter(DoorsMaterial_RuleParameterName);
            var rpWindowsMaterials = ruleParameterSet.GetRuleParameter(WindowsMaterial_RuleParameterName);
            var rpRoomsNameExcluded = ruleParameterSet.GetRuleParameter(RoomsNameExcluded_RuleParameterName);


            // GetRoomsData adds up to three lists per room, so the ids are made distinct to
            // process each room once.
            var URs = (from r in relatedElementsList
                       select new
                       {
                           item = r,
                           uid = r.MainElement.UniqueId
                       })
                    .Select(i => i.uid)
                    .Distinct()
                    .ToList();

            foreach (string uidR in URs) //for each room
            {
                // A deferred query, evaluated again each time it is enumerated, that picks the
                // lists belonging to this room.
                var relsByUid = from rel in relatedElementsList
                                select new
                                {
                                    item = rel,
                                    uid = rel.MainElement.UniqueId
                                }
                                    into pair
                                    where pair.uid == uidR
                                    select pair.item;


                // Every list in the group shares this room as MainElement. The group is never
                // empty, because its id came from one of these lists.
                var room = relsByUid.FirstOrDefault().MainElement;


                double areaR = 0;
                foreach (RelatedElementsList rel in relsByUid)//for each germetry
                {

                    if (IsIncluedInCalculations(rel, icludeDoors, icludeWindows))
                    {
                        foreach (var o in rel.RelatedElements) //for each instance
                        {
                            var fi = o as FamilyInstance;
                            if (fi != null)
                            {
                                // Opening-level filter: room name exclusions and the one-side rule
                                // in the FamilyInstance overload.
                                if (!IsIncluedInCalculations(fi, rpRoomsNameExcluded, room as Room)) continue;
                                // Example: two doors 3 by 7 each, with W×H on for doors, add 21 +
                                // 21 = 42 to areaR.
                                if (CalculateWH(rel, whDoors, whWindows)) //For w/h calculations
                                {
                                    double w = 0, h = 0;
                                    RoomWalls.GetWidthAndHeight(fi, ref w, ref h);
                                    areaR = areaR + (w * h);
                                }
                                else
                                {
                                    // In material mode the selected door or window material names
                                    // are used; the result is null only for other categories or on
                                    // an exception.
                                    var lmatstrs = GetMaterialsValueStrings(rel, rpDoorsMaterials, rpWindowsMaterials);

                                    if (lmatstrs != null)
                                    {
                                        List<Solid> ls = new List<Solid>();
                                        MyGeometry.GetSolids(o, ref ls, true);
                                        foreach (var s in lmatstrs)
                                        {
                                            foreach (var so in ls)
                                            {
                                                List<Face> lf = MyGeometry.GetFacesAll(so);
                                                // Keeps the faces of this solid whose material name
                                                // equals the selected name, largest first, and only
                                                // the largest is added. Example: a door solid with
                                                // Oak faces of 20, 20 and 1.5 adds 20 for Oak; a
                                                // second selected material on the same solid adds
                                                // its own largest face.
                                                var lf1 = from f in lf
                                                          select new
                                                          {
                                                              item = f,
                                                              matName = ElementInfoCS.GetFaceMaterialName(_document, f)
                                                          }
                                                          into pair
                                                          select new
                                                          {
                                                              pair,
                                                              area1 = pair.item.Area
                                                          }
                                                            into pair1
                                                          where pair1.pair.matName == s
                                                          orderby pair1.area1
                                                          descending
                                                          select new
                                                          {
                                                              area1 = pair1.area1,
                                                              item = pair1.pair.item
                                                          };

                                                // A solid with no face of this material adds 0.
                                                double ma1 = 0;
                                                if (lf1.Count() > 0)
                                                {
                                                    ma1 = lf1.First().area1;

                                                }
                                                areaR = areaR + ma1;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Written even when areaR is 0, so a room with no counted openings gets 0.
                ElementInfoCS.SetParameterValue(room, parameterName, areaR);
            }
        }
        /// <summary>
        /// Decides whether an opening counts for a room. It does not count when the room is
        /// missing, when the room's own name is excluded, or when the opening touches the room on
        /// neither side. Each side counts only if it has a room whose name is not excluded, and the
        /// result is true only when exactly one side counts. Examples: a window from Kitchen to
        /// outside, with ToRoom null, gives true ^ false = true; a door between Kitchen and Hall
        /// gives true ^ true = false, unless Hall is excluded, which makes it true.
        /// </summary>
        private bool IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded,
            Room room)
        {
            try
            {

                // A main element that is not a Room arrives here as null, so nothing counts for
                // it.
                if (room == null) return false;
                string rUid = room.UniqueId;
                bool att = false;
                bool fromRoom = true;
                bool toRoom = true;
                // The names chosen in the settings, compared by exact string equality. A null list
                // makes the loop throw, and the catch returns false.
                List<string> lExcluded = rpRoomsNameExcluded.DataSource.ValueStrings;
             
                // The room's own name is checked first. An excluded room counts no openings at
                // all, so CalculateArea writes 0 to it.
                string rExcluded = ElementInfoCS.GetParameterValueString(room, BuiltInParameter.ROOM_NAME);
                foreach (string s in lExcluded)
                {
                    if (s == rExcluded)
                    {
                        return false;
                    }
                }

                // fromRoom and toRoom start true and become false for a missing side; att records
                // that the room itself sits on one of the two sides.
                if (familyInstance.FromRoom == null)
                {
                    fromRoom = false;
                }
                else
                    if (familyInstance.FromRoom.UniqueId == rUid)
                {
                    att = true;
                }
                if (familyInstance.ToRoom == null)
                {
                    toRoom = false;
                }
                else
                    if (familyInstance.ToRoom.UniqueId == rUid)
                {
                    att = true;
                }
                if (!att) return false;
                if (fromRoom)
                {
                    string fromRoomName = ElementInfoCS
                        .GetParameterValueString(familyInstance.FromRoom, BuiltInParameter.ROOM_NAME);
                    foreach (string s in lExcluded)
                    {
                        if (s == fromRoomName)
                        {
                            fromRoom = false;
                            break;
                        }
                    }
                }

                if (toRoom)
                {
                    string toRoomName = ElementInfoCS
                        .GetParameterValueString(familyInstance.ToRoom, BuiltInParameter.ROOM_NAME);
                    foreach (string s in lExcluded)
                    {
                        if (s == toRoomName)
                        {
                            toRoom = false;
                            break;
                        }
                    }
                }
                // Exclusive or: the opening counts only when exactly one of its sides is a room
                // that is not excluded.
                return fromRoom ^ toRoom;
            }
            catch (Exception Exc)
            {
                DebugUtilities
                    .WriteLine(" IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)  ", 
                    Exc);
            }
            return false;
        }

        /// <summary>
        /// Computes floor elevations for each room. Origins of planar faces whose normal is
        /// collinear with the Z axis are collected from the room's floor list and sorted highest
        /// first. The highest Z becomes the top elevation. For the rough elevation, the first floor
        /// in that order whose layers contain a selected material is used. The widths of the layers
        /// before the first matching layer give that material's depth, and the smallest depth is
        /// subtracted from that floor's highest face. If no floor matches, only the top elevation
        /// is written.
        /// </summary>
        [Tallenex.Revit.LorroZo.Common.Attributes.EnglishMethodName("Calculate floors method",
           "Calculates floors vertical position")]
        private void CalculateFloors(List<RelatedElementsList> relatedElementsList, Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet)
        {
            Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter rpFloorsMaterial = ruleParameterSet.GetRuleParameter(FloorsMaterial_RuleParameterName);
            var pi = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
            // Both targets were checked for null by CommandUpdateFloorElevations before this
            // method runs.
            var parameterNameT = pi.Name;
            var pir = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
            var parameterNameR = pir.Name;

            var URs = (from r in relatedElementsList
                       select new
                       {
                           item = r,
                           uid = r.MainElement.UniqueId
                       })
                    .Select(i => i.uid)
                    .Distinct()
                    .ToList();

            foreach (string uidR in URs) //for each room
            {
                var relsByUid = from rel in relatedElementsList
                                select new
                                {
                                    item = rel,
                                    uid = rel.MainElement.UniqueId
                                }
                                    into pair
                                    where pair.uid == uidR
                                    select pair.item;


                var room = relsByUid.FirstOrDefault().MainElement;

                // Declared once per room and filled from its floor list; GetRoomsData adds at most
                // one floor list per room.
                List<PointAndElement> ma = new List<PointAndElement>();
                foreach (RelatedElementsList rel in relsByUid)//for each germetry
                {
                    if ((BuiltInCategory)rel.AdditionalObject == BuiltInCategory.OST_Floors)
                    {
                        foreach (Element o in rel.RelatedElements)
                        {
                            List<Face> lf = MyGeometry.GetFacesAll(o);
                            foreach (Face f in lf)
                            {
                                var pf = f as PlanarFace;
                                // Keeps planar faces whose normal MyGeometry.IsCollinearVectors
                                // accepts as collinear with the Z axis, using a tolerance of
                                // 0.001.
                                if (pf != null && MyGeometry.IsCollinearVectors(pf.Normal, XYZ.BasisZ, 0.001))
                                {
                                    ma.Add(new PointAndElement(pf.Origin, o));
                                }
                            }
                        }
                        // Orders the collected points by Z, highest first, so the first point is
                        // the highest horizontal face.
                        var ma3 = from r in ma
                                  select new
                                  {
                                      item = r,
                                      z = r.Point.Z
                                  }
                                                into pair
                                                select new
                                                {
                                                    pair,
                                                    z = pair.z
                                                }
                                                      into pair1
                                                      orderby pair1.z descending
                                                      select pair1.pair.item;
                        // Holds each floor's first, and therefore highest, face Z; later faces of
                        // the same floor are skipped.
                        Dictionary<String, double> dicFl = new Dictionary<string, double>();
                        if (ma3.Count() > 0)
                        {
                            // z1 is the highest horizontal face over all floors and becomes the
                            // top elevation; z follows the highest face of the floor being
                            // examined.
                            var f1 = ma3.FirstOrDefault();
                            var z1 = f1.Point.Z;
                            var z = f1.Point.Z;
                            var t = 0.0;
                            List<double> ld = new List<double>();
                            foreach (PointAndElement pe in ma3)
                            {
                                var elem = pe.Element as Floor;
                                if (!dicFl.ContainsKey(elem.UniqueId))
                                {
                                    ld = new List<double>();
                                    z = pe.Point.Z;
                                    dicFl.Add(elem.UniqueId, pe.Point.Z);
                                    // Each selected floor material name is resolved back to a
                                    // Material through the data source; names that do not resolve
                                    // are skipped.
                                    foreach (var s in rpFloorsMaterial.DataSource.ValueStrings)
                                    {
                                        var mat = rpFloorsMaterial.DataSource.GetObjectValueByName(s) as Material;
                                        if (mat != null && elem != null)
                                        {
                                            // t restarts at 0 for each material and adds the width
                                            // of each layer passed, in the order
                                            // GetCompoundStructureLayers returns them, until the
                                            // material is met. A material absent from the layers
                                            // adds nothing to ld.
                                            t = 0;
                                            int matid = mat.Id.IntegerValue;
                                            var lcsl = CompoundStructureLayerUtilities.GetCompoundStructureLayers(elem.FloorType);
                                            if (lcsl != null && lcsl.Count > 0)
                                            {
                                                foreach (var cs in lcsl)
                                                {
                                                    if (cs.MaterialId.IntegerValue == matid)
                                                    {
                                                        // Example: layers Tile 0.05, Screed 0.2 and Concrete
                                                        // 0.66. With Concrete selected, t = 0.25; with
                                                        // Screed also selected, ld holds 0.05 and 0.25.
                                                        ld.Add(t); break;
                                                    }
                                                    t = t + cs.Width;
                                                }
                                            }
                                        }

                                    }
                                    // Stops at the first floor that has any selected material, so
                                    // floors with lower faces are not considered.
                                    if (ld.Count > 0) break;
                                }
                            }
                            // The smallest depth wins. Continuing the example, with a top face at
                            // Z = 10 the rough elevation is 10 - 0.05 = 9.95 when both materials
                            // are selected, and 9.75 with Concrete alone.
                            var od = from d in ld
                                     orderby d
                                     select d;
                            if (od != null && od.Count() > 0)
                            { ElementInfoCS.SetParameterValue(room, parameterNameR, z - od.First()); }
                            // Written whenever a horizontal face was found, whether or not a
                            // material matched.
                            ElementInfoCS.SetParameterValue(room, parameterNameT, z1);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// True when the list's category is measured by width times height: doors when whDoors is
        /// set, windows when whWindows is set. Any other category gives false.
        /// </summary>
        private bool CalculateWH(RelatedElementsList rel, bool whDoors, bool whWindows)
        {
            BuiltInCategory bic = (BuiltInCategory)rel.AdditionalObject;
            switch (bic)
            {
                case BuiltInCategory.OST_Doors:
                    if (whDoors) { return true; }
                    break;
                case BuiltInCategory.OST_Windows:
                    if (whWindows) { return true; }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Returns fDoors or fWindows by the list's category, and 0 for other categories.
        /// </summary>
        private double GetFactor(RelatedElementsList rel, double fDoors, double fWindows)
        {
            BuiltInCategory bic = (BuiltInCategory)rel.AdditionalObject;
            switch (bic)
            {
                case BuiltInCategory.OST_Doors: return fDoors;
                case BuiltInCategory.OST_Windows: return fWindows;
            }

            return 0.0;
        }
        /// <summary>
        /// Only door and window lists can be included; floors and every other category always give
        /// false.
        /// </summary>
        private bool IsIncluedInCalculations(RelatedElementsList rel, bool includeDoors, bool includeWindows)
        {
            BuiltInCategory bic = (BuiltInCategory)rel.AdditionalObject;
            switch (bic)
            {
                case BuiltInCategory.OST_Doors: if (includeDoors) { return true; } break;
                case BuiltInCategory.OST_Windows: if (includeWindows) { return true; } break;
            }

            return false;
        }
        /// <summary>
        /// Looks up a material by name in the door or window material data source, chosen by the
        /// list's category. Returns null for other categories or on an exception.
        /// </summary>
        private Material GetMaterial(RelatedElementsList rel,
            Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter rpDoorMaterials,
            Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter rpWindowMaterials,
            string materialName)
        {
            try
            {
                BuiltInCategory bic = (BuiltInCategory)rel.AdditionalObject;
                switch (bic)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.GetObjectValueByName(materialName) as Material;
                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.GetObjectValueByName(materialName) as Material;
                }
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", Exc);
            }
            return null;
        }

        /// <summary>
        /// Collects rooms and their related elements. It uses the selected rooms when trySelected
        /// is set and some are selected, otherwise every Room among the document's spatial
        /// elements. Each room with area above 0.001 gets up to three RelatedElementsList entries,
        /// each tagged with its category in AdditionalObject: doors and windows found through the
        /// room's bounding box, and floors near the room's location point. Empty lists are not
        /// added. Returns null when there are no rooms, when the user cancels, or on an exception.
        /// </summary>
        private List<RelatedElementsList> GetRoomsData(bool trySelected, ref bool canceled)
        {
            try
            {
                List<Element> les = null;
                if (trySelected)
                {
                    les = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElementsSelected(_commandData, BuiltInCategory.OST_Rooms, typeof(Room));
                }
                // Falls back to all rooms when nothing suitable is selected.
                if (les == null || les.Count == 0)
                {
                    var les1 = FilteredElementCollectorUtilities
                        .GetElementsOfClass(_document, typeof(SpatialElement));
                    les = les1.Where(item => (item as Room) != null).ToList();
                }
                if (les == null || les.Count == 0)
                {
                    var c = Localization.GetString("messageNoRelatedElements",
                        Utilities.Utilities.GetLabelFor(_document, BuiltInCategory.OST_Rooms));
                    MessageBoxUtilities.ShowMessage1(c, MessageBoxIcon.Warning);
                    return null;
                }

                List<RelatedElementsList> lrel = new List<RelatedElementsList>();

                var rc = les.Count;
                var rcs = rc.ToString();

                // The progress display counts one step per room and offers a cancel button, which
                // is checked before each room.
                Progress.ShowCancelButton();
                var j = 0;

                Progress.ProgressInit(rc);
                foreach (Element e in les)
                {
                    j = j + 1;
                    Progress.ProgressNext();
                    Progress.SetComment(j.ToString() + " / " + rcs);
                    // Cancelling discards the partial result and reports the cancel through
                    // canceled.
                    if (Progress.WasTerminatedByUser)
                    {
                        canceled = true;
                        lrel = null;
                        return null;
                    }
                    Room room = e as Room;
                    // Skips rooms with near-zero area; Revit reports unplaced or unenclosed rooms
                    // with area 0.
                    if (room != null && room.Area > 0.001)
                    {
                        // Errors for a single room are swallowed, so that room only loses the
                        // lists not yet added.
                        try
                        {
                            var p = MyGeometry.GetLocationPointPoint(room);
                            var rlpz = p.Z;
                            {
                                // Doors come from a collector built on the room's bounding box,
                                // and only family instances are kept.
                                var lfid = (from o in (FilteredElementCollectorUtilities.
                                    GetFilteredElementCollectorByBoundingBoxXYZ(room, true))
                                            .OfCategory(BuiltInCategory.OST_Doors) select o).ToList();
                                RelatedElementsList rd = new RelatedElementsList(room);
                                rd.AdditionalObject = BuiltInCategory.OST_Doors;

                                foreach (Element rrm in lfid)
                                {
                                    var fi1 = rrm as FamilyInstance;
                                    if (fi1 != null)
                                    {
                                        rd.AddRelatedElement(rrm);
                                    }
                                }
                                if (rd.RelatedElements.Count > 0)
                                    lrel.Add(rd);
                            }

                            {
                                // Windows are collected the same way, from the room's bounding
                                // box, keeping only family instances.
                                var lfid = (from o in (FilteredElementCollectorUtilities.
                                    GetFilteredElementCollectorByBoundingBoxXYZ(room, true))
                                            .OfCategory(BuiltInCategory.OST_Windows) select o).ToList();
                                RelatedElementsList rw = new RelatedElementsList(room);
                                rw.AdditionalObject = BuiltInCategory.OST_Windows;
                                foreach (Element rrm in lfid)
                                {
                                    var fi1 = rrm as FamilyInstance;
                                    if (fi1 != null)
                                    {
                                        rw.AddRelatedElement(rrm);
                                    }
                                }
                                if (rw.RelatedElements.Count > 0)
                                    lrel.Add(rw);
                            }

                            // The floor search box spans from 3.5 below to 2 above the room's
                            // location point, in Revit internal length units (feet).
                            var p1 = new XYZ(p.X, p.Y, p.Z-3.5);
                            var p2 = new XYZ(p.X, p.Y, p.Z+2);
                            var lfid1 = (from o in (FilteredElementCollectorUtilities.
                                GetFilteredElementCollectorByBoundingBoxXYZ(_document, p1, p2, true))
                                        .OfCategory(BuiltInCategory.OST_Floors).OfClass(typeof(Floor)) select o).ToList();
                            RelatedElementsList rf = new RelatedElementsList(room);
                            rf.AdditionalObject = BuiltInCategory.OST_Floors;
                            foreach (Element rrm in lfid1)
                            {
                                var fi1 = rrm as Floor;
                                if (fi1 != null)
                                {

                                    var lf = MyGeometry.GetFacesAll(fi1);

                                    // Keeps a floor if any planar face origin lies less than 2
                                    // from the location point's Z. Non-planar faces get Z =
                                    // -99000, so they never qualify. Example: with the point at Z
                                    // = 10, a face origin at 9.9 passes, and a floor whose planar
                                    // faces all lie at 7 or lower is dropped.
                                    var lf2 = from f in lf
                                              select new
                                              {
                                                  item1 = f,
                                                  item2 = f as PlanarFace,
                                                  item3 = f as PlanarFace != null ? (f as PlanarFace).Origin : null
                                              } into pair
                                              select new
                                              {
                                                  pair,
                                                  pfoZ = pair.item3 != null ? pair.item3.Z : -99000
                                              } into pair1
                                              select new
                                              {
                                                  pair1,
                                                  dist = Math.Abs(rlpz - pair1.pfoZ)
                                              } into pair2
                                              where pair2.dist < 2
                                              select pair2.pair1.pair.item1;
                                    if (lf2.Count() > 0)
                                    {
                                        rf.AddRelatedElement(rrm);
                                    }
                                }
                            }
                            if (rf.RelatedElements.Count > 0)
                                lrel.Add(rf);
                        }
                        catch
                        {

                        }
                    }
                }
                ProgressUtilities.SetProgressMargue();
                return lrel;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetRoomsData(bool trySelected, ref bool canceled)  ", Exc);
            }
            Progress.ProgressMargue();
            return null;
        }

        /// <summary>
        /// Form validator that receives the rule parameter set as sender. It keeps the form open,
        /// with a message, while the area, top elevation or rough elevation target is unresolved.
        /// The checks run in that order, so only the first problem is reported. Any exception also
        /// keeps the form open.
        /// </summary>
        private void ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

                Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet rps = sender as Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameterSet;
                var pi = rps.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pi == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message004), MessageBoxIcon.Warning);
                    e.Cancel = true; return;
                }
                var pi1 = rps.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pi1 == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message005), MessageBoxIcon.Warning);
                    e.Cancel = true; return;
                }
                var pir = rps.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as Tallenex.Revit.LorroZo.Common.Controls.ParameterInfo;
                if (pir == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(AreasCalculatorStrings.message003), MessageBoxIcon.Warning);
                    e.Cancel = true; return;
                }

                e.Cancel = false;
                return;
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)  ", Exc);
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Returns the distinct, non-empty room names of all rooms in the document, sorted by name
        /// before duplicates are removed, or null on an exception. Only the config-mode room name
        /// table uses it.
        /// </summary>
        private List<string> GetRoomNames()
        {
            try
            {
                var lRooms = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, BuiltInCategory.OST_Rooms);
                var lnames = (from r in lRooms
                              select new
                              {
                                  room = r,
                                  name = ElementInfoCS.GetParameterValueString(r, BuiltInParameter.ROOM_NAME)
                              }
                       into pair
                              orderby pair.name
                              where !(String.IsNullOrEmpty(pair.name))
                              select pair.name
                       ).Distinct();
                return lnames.ToList();
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetRoomNames()  ", Exc);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the selected material names for the list's category, from the door or window
        /// material data source. Returns null for other categories or on an exception.
        /// </summary>
        private List<string> GetMaterialsValueStrings(RelatedElementsList rel,
                    Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter rpDoorMaterials,
                    Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter rpWindowMaterials)
        {
            try
            {
                BuiltInCategory bic = (BuiltInCategory)rel.AdditionalObject;
                switch (bic)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.ValueStrings;
                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.ValueStrings;
                }
            }
            catch (Exception Exc)
            {
                DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", Exc);
            }
            return null;
        }

    }

}
