/*
 * Shows a family library in an editable grid (bidBrowser), colours its parameters by state, and
 * previews each selected family's image and 3D file. The constructor collects parameter names from
 * UserFamilies and sets up the buttons. Shown starts a short timer, and its last tick runs a
 * BackgroundWorker. The worker opens the library at OriginalFilePath, builds a DataTable while
 * reporting progress, and hands the table to bidBrowser on completion. InitializeConfiguration
 * creates the configuration and XML controllers; nothing in this class calls it, and until it runs
 * both stay null and the null checks skip their work. Static fields keep the window position, the
 * file name, the job folder and the last loaded dictionary across instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.DwfxManager;
using CircuitsLoad = Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
   /// <summary>
   /// The form hosts the grid control bidBrowser and gives it the table, controllers and command
   /// data once loading finishes; most grid behaviour lives in that control.
   /// </summary>
   public class FormModifyFamilies : System.Windows.Forms.Form, F1Help
   {
      /// <summary>
      /// Read by the constructor to collect parameter names and by the worker to build the table;
      /// the timer starts the worker only when this is non-null.
      /// </summary>
      public LoadFamily.XMLDataClases.Families UserFamilies { get; set; }
      /// <summary>
      /// Copied into the XML controller when it is created and used for the short description text,
      /// so set it before InitializeConfiguration if the controller should receive it.
      /// </summary>
      public XMLInformation XmlInformation { get; set; }
      /// <summary>
      /// The constructor overwrites this default. Replace removes every ".xml" in the resource
      /// name, for example "lib.xml" becomes "lib".
      /// </summary>
      public static string OpendFileNameWithoutExtension = Properties.Resources.SmartBrowser_FamiliesFile.Replace(".xml", "");
      /// <summary>
      /// Static and copied into the XML controller only at creation, so changing it later does not
      /// reach an existing controller.
      /// </summary>
      public static string JobDirectory = string.Empty;
      public static string JobName = string.Empty;
      public static string TopFolder = string.Empty;
      /// <summary>
      /// Static flag read by FormClosing. It is true only while a save started from Close is in
      /// progress.
      /// </summary>
      public static bool Saving = false;

      /// <summary>
      /// Each constant is compared with the integer value of an item's BuiltInParam in
      /// GetDefaultParameters; their order here does not change the result.
      /// </summary>
      private const int _defaultParameterId1 = -1001205;
      private const int _defaultParameterId2 = -1010103;
      private const int _defaultParameterId3 = -1010108;
      private const int _defaultParameterId4 = -1010105;

      /// <summary>
      /// The worker opens the library at this path, the configuration and XML controllers copy it
      /// when they are created, and AfterSelectBackUp builds the window title from it.
      /// </summary>
      private string _originalFilePath = string.Empty;
      /// <summary>
      /// The localized prefix is read once per instance, and bw_ProgressChanged appends the
      /// percentage to it.
      /// </summary>
      private string _readingData = Mui.Localization.GetString("messageReadingData");
      /// <summary>
      /// The constructor fills this by reference, and the worker passes it to BuildDataTable
      /// through ParameterNames.
      /// </summary>
      private Dictionary<string, List<LoadFamily.ParameterData>> _parameterNames = new Dictionary<string, List<LoadFamily.ParameterData>>();
      /// <summary>
      /// _interval is the timer period in milliseconds, StartTimer resets _ticks to _initialTics,
      /// and each tick counts _ticks down toward zero.
      /// </summary>
      private int _interval = 100;
      private int _initialTics = 2;
      private int _ticks = 2;
      private System.ComponentModel.IContainer components;
      public System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanelColorValues;
      private System.Windows.Forms.Button buttonClose;
      private System.Windows.Forms.Button buttonOk;
      private System.Windows.Forms.StatusStrip statusStripInformation;
      private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
      private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMessage;
      private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelInformation;
      private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelColorValuesStandard;
      private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelColorValuesModified;
      private System.Windows.Forms.PictureBox pictureBoxFamilyImage;
      public SB_BidBrowser2 bidBrowser;
      /// <summary>
      /// Created in the constructor, so it already exists by the time the timer's last tick tests
      /// it.
      /// </summary>
      private BackgroundWorker _bw;
      /// <summary>
      /// StartTimer creates a new timer on each Shown, and the tick handler disposes it after the
      /// countdown ends.
      /// </summary>
      private Timer _timer;
      private Autodesk.Revit.UI.ExternalCommandData _commandData;
      /// <summary>
      /// Built in the constructor from OpendFileNameWithoutExtension and given to bidBrowser only
      /// after loading completes.
      /// </summary>
      private SB_CommonControlers _controler;
      private ConfigController _configController;
      private XMLController _xmlController;
      private List<string> _defaultVisibleColumns = new List<string>()
      {
            ModifyGlobalConstants.column_Path,
            ModifyGlobalConstants.column_Category,
            ModifyGlobalConstants.column_FamilyName,
            ModifyGlobalConstants.column_InsertType,
            ModifyGlobalConstants.column_UnitSystem,
            ModifyGlobalConstants.column_OmniClassTitle
      };

      // Variables to remenber the position of the form
      private static int locationX;
      /// <summary>
      /// These statics are shared by all instances, so a new form opens where the last one closed;
      /// they stay zero until the first FormClosing.
      /// </summary>
      private static int locationY;
      private static int formHeight;
      private static int formWidth;
      /// <summary>
      /// Returns the same dictionary the constructor fills, so assigning it replaces what the
      /// worker later passes to BuildDataTable.
      /// </summary>
      public Dictionary<string, List<LoadFamily.ParameterData>> ParameterNames
      {
         get { return _parameterNames; }
         set { _parameterNames = value; }
      }
      /// <summary>
      /// Set this before Shown and before InitializeConfiguration, because the worker and both
      /// controller factories read the field at those points.
      /// </summary>
      public string OriginalFilePath
      {
         get { return _originalFilePath; }
         set { _originalFilePath = value; }
      }
      /// <summary>
      /// Static, so it is shared by all instances and replaced each time a load completes.
      /// </summary>
      public static Dictionary<string, Dictionary<string, List<LoadFamily.ParameterData>>> FamilyTypesAndParameters;
      /// <summary>
      /// Returns null until CreateXMLController has run.
      /// </summary>
      public XMLController XmlController
      {
         get { return _xmlController; }
         set { _xmlController = value; }
      }

      /// <summary>
      /// Parameter names are gathered before the controls exist. OpendFileNameWithoutExtension is
      /// static, so each new form overwrites the name shared by all instances, and _controler is
      /// built from it. Default parameters are set only when at least one parameter name was found.
      /// </summary>
      public FormModifyFamilies(Autodesk.Revit.UI.ExternalCommandData commandData, string openedFileName,
                                LoadFamily.XMLDataClases.Families userFamilies)
      {
         _commandData = commandData;
         UserFamilies = userFamilies;
         OpendFileNameWithoutExtension = openedFileName;
         // Runs before InitializeComponent, so the dictionary is ready for the check below;
         // because it is passed by ref, the helper may replace it, which is why that check also
         // tests for null.
         CommonFunctions.CommonFunctions.GetAllParameterNamesWithAllParameterDataForThem(UserFamilies,
                                                                               ref _parameterNames);
         // bidBrowser and all other controls exist only after this call, and every bidBrowser
         // access below depends on it.
         InitializeComponent();
         bidBrowser.TreeViewRootName = GlobalParameters.treeRootFamilies;
         // Localizes control texts from their names; the explicit Text assignments that follow
         // override individual buttons.
         Mui.Localization.SetControlsText(this);
         // Each name is a prefix constant followed by the file name passed in, so two forms opened
         // on the same file build identical names.
         _controler = new SB_CommonControlers(ModifyGlobalConstants._prefix_sg + OpendFileNameWithoutExtension,
                                              ModifyGlobalConstants._prefix_sp + OpendFileNameWithoutExtension);

         //Get a set of default parameters
         if (_parameterNames != null &&
             _parameterNames.Count > 0)
         {
            List<CircuitsLoad> defaultPameters = GetDefaultParameters();
            _controler.FormDefaultParameters = defaultPameters;
         }

         // Must run before Shown, because the timer starts the worker only when _bw exists.
         InitializeBackGroundWorker();
         // OK stays hidden; InitializeBidbrowserControl later enables it but nothing here makes it
         // visible.
         buttonOk.Enabled = false;
         buttonOk.Visible = false;
         bidBrowser.buttonExport2Excel.Visible = true;
         bidBrowser.buttonExport2Excel.Enabled = true;
         bidBrowser.GenericButton.Visible = true;
         // Both generic buttons start disabled: InitializeBidbrowserControl enables parameter
         // selection once data arrives, and the selection handler controls the 3D preview.
         bidBrowser.GenericButton.Enabled = false;
         bidBrowser.GenericButton.Text = Mui.Localization.GetString("buttonSelectParameters");
         bidBrowser.GenericButton1.Visible = true;
         bidBrowser.GenericButton1.Enabled = false;
         bidBrowser.GenericButton1.Text = Mui.Localization.GetString("buttonPreview3d");
         // Attached once per form instance, so each click opens the viewer at most once.
         bidBrowser.GenericButton1.Click += new EventHandler(GenericButton1_Click);
         bidBrowser.buttonDrawTable.Visible = true;
         bidBrowser.buttonDrawTable.Enabled = true;
         bidBrowser.buttonDrawTable.Text = Mui.Localization.GetString("buttonEditFamily");
         // Swaps the two buttons into columns 2 and 1 of the button panel. Any failure leaves the
         // original layout.
         try
         {
            bidBrowser.tableLayoutPanelButtons.Controls.Remove(bidBrowser.buttonDrawTable);
            bidBrowser.tableLayoutPanelButtons.Controls.Remove(bidBrowser.btGeneric);
            bidBrowser.tableLayoutPanelButtons.Controls.Add(bidBrowser.buttonDrawTable, 2, 0);
            bidBrowser.tableLayoutPanelButtons.Controls.Add(bidBrowser.btGeneric, 1, 0);
         }
         catch { }
         buttonOk.Text = Mui.Localization.GetString("buttonOk");
         buttonClose.Text = Mui.Localization.GetString("buttonClose");
         // Besides filling the legend, this attaches the grid's selection and mouse handlers, so
         // the image and preview state follow the selection from here on.
         FillColorExplanations();
         pictureBoxFamilyImage.Image = Properties.Resources._Blank128;
      }
      /// <summary>
      /// Collects at most four parameters whose built-in id matches one of the four constants. Only
      /// the first entry of each list is tested, and the outer loop stops once four are found. An
      /// INVALID id never matches.
      /// </summary>
      private List<CircuitsLoad> GetDefaultParameters()
      {
         List<LoadFamily.ParameterData> defaultsPameters = new List<LoadFamily.ParameterData>();
         // Each dictionary entry adds at most one parameter, so four matches need at least four
         // entries with a matching first item.
         foreach (var item in _parameterNames)
         {
            // Entries whose list is null are skipped, and they still count toward the loop's end
            // check.
            if (item.Value != null)
            {
               foreach (var item2 in item.Value)
               {
                  // 4 default parameters
                  if (item2.BuiltInParam != BuiltInParameter.INVALID &&
                      ((int)item2.BuiltInParam == _defaultParameterId1 ||
                       (int)item2.BuiltInParam == _defaultParameterId2 ||
                       (int)item2.BuiltInParam == _defaultParameterId3 ||
                       (int)item2.BuiltInParam == _defaultParameterId4))
                  {
                     defaultsPameters.Add(item2);
                     break;
                  }
                  else
                  {
                     break;
                  }
               }
            }
            if (defaultsPameters.Count == 4)
            {
               break;
            }
         }
         // The list is converted even when it is empty, and the result becomes
         // FormDefaultParameters.
         return CommonFunctions.CommonFunctions.ConvertParameterDataToParameterInfo(defaultsPameters);
      }
      /// <summary>
      /// Standard states go in the left panel and edit states in the top-down right panel, with
      /// formula first. The grid's selection and mouse handlers are also attached here.
      /// </summary>
      private void FillColorExplanations()
      {
         // Each ColorValue pairs a colour constant with its localized label; the objects are only
         // added to the legend panels and keep no other link to the grid.
         ColorValue c0NoParameters = new ColorValue(ModifyGlobalConstants.color_noParameter, Mui.Localization.GetString("labelNoParameter"));
         ColorValue c1Missing = new ColorValue(ModifyGlobalConstants.color_missingParameter, Mui.Localization.GetString("labelDeletedParameter"));
         ColorValue c2NoProject = new ColorValue(ModifyGlobalConstants.color_typeParameter, Mui.Localization.GetString("labelTypeParameter"));
         ColorValue c3Inatnce = new ColorValue(ModifyGlobalConstants.color_instanceParameter, Mui.Localization.GetString("labelInstanceParameter"));
         ColorValue c4Shared = new ColorValue(ModifyGlobalConstants.color_sharedParameter, Mui.Localization.GetString("labelSharedParameter"));
         ColorValue c5New = new ColorValue(ModifyGlobalConstants.color_newParameter, Mui.Localization.GetString("labelNewParameter"));
         ColorValue c6NewShared = new ColorValue(ModifyGlobalConstants.color_newSharedParameter, Mui.Localization.GetString("labelNewSharedParameter"));
         ColorValue c7Modified = new ColorValue(ModifyGlobalConstants.color_modifiedParameter, Mui.Localization.GetString("labelModifiedParameter"));
         ColorValue c8Formula = new ColorValue(ModifyGlobalConstants.color_definedByFormula, Mui.Localization.GetString("labelDefinedByFormula"));
         ColorValue c9Changed = new ColorValue(ModifyGlobalConstants.color_changedValue, Mui.Localization.GetString("labelChangedValue"));

         flowLayoutPanelColorValuesStandard.Controls.Add(c0NoParameters);
         flowLayoutPanelColorValuesStandard.Controls.Add(c1Missing);
         flowLayoutPanelColorValuesStandard.Controls.Add(c2NoProject);
         flowLayoutPanelColorValuesStandard.Controls.Add(c3Inatnce);
         flowLayoutPanelColorValuesStandard.Controls.Add(c4Shared);
         flowLayoutPanelColorValuesModified.Controls.Add(c8Formula);
         flowLayoutPanelColorValuesModified.Controls.Add(c5New);
         flowLayoutPanelColorValuesModified.Controls.Add(c6NewShared);
         flowLayoutPanelColorValuesModified.Controls.Add(c7Modified);
         flowLayoutPanelColorValuesModified.Controls.Add(c9Changed);
         // These handlers are added on each call, and the constructor is the only caller shown.
         bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
         bidBrowser.dataGridView.MouseDown += new MouseEventHandler(dataGridView_MouseDown);
         bidBrowser.dataGridView.MouseUp += new MouseEventHandler(dataGridView_MouseUp);
      }

      /// <summary>
      /// Attaches the validation handler that MouseDown removed.
      /// </summary>
      void dataGridView_MouseUp(object sender, MouseEventArgs e)
      {
         // Paired with MouseDown: each press removes one attachment of the validation handler and
         // each release adds one back.
         bidBrowser.dataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(bidBrowser.dataGridView_CellValidating);
      }

      /// <summary>
      /// The grid's CellValidating handler is detached while a mouse button is down and attached
      /// again on release. Removing a handler that is not attached does nothing.
      /// </summary>
      void dataGridView_MouseDown(object sender, MouseEventArgs e)
      {
         bidBrowser.dataGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(bidBrowser.dataGridView_CellValidating);
      }

      /// <summary>
      /// Any open DWF viewer is shut down before the new one opens. The path is taken from the row
      /// of the first selected cell.
      /// </summary>
      void GenericButton1_Click(object sender, EventArgs e)
      {
         if (bidBrowser.dataGridView.SelectedCells != null &&
             bidBrowser.dataGridView.SelectedCells.Count > 0)
         {
            // This runs before the path check, so an open viewer closes even when the new file is
            // missing.
            Utilities.DWFViewerFormShutDown();
            string dwfxPath = bidBrowser.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_DwfxPath].Value.ToString();
            if (!string.IsNullOrEmpty(dwfxPath) &&
                System.IO.File.Exists(dwfxPath))
            {
               DwfxExternalFormManager.ShowDwfxViewForm(dwfxPath);
            }
         }
      }

      /// <summary>
      /// The 3D preview is enabled only when every selected row has the same family name and the
      /// row of the first selected cell has an existing DWFX file. Any exception while reading the
      /// cells leaves it disabled. The image is refreshed in every case.
      /// </summary>
      private void dataGridView_SelectionChanged(object sender, EventArgs e)
      {
         // Disabled first, so every path that does not reach the enable step leaves the preview
         // off.
         bidBrowser.GenericButton1.Enabled = false;
         List<DataGridViewRow> selectedRows = bidBrowser.GetSelectedRows();
         if (selectedRows.Count > 0)
         {
            try
            {
               // The first row's family name is the reference. The loop also compares every row,
               // including the first, and stops at the first mismatch: for names A, A, B, answer
               // becomes false when i is 2.
               string fiName = ((FamilyTypeInfo)selectedRows[0].Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value).familyName;
               int i = 0;
               bool answer = true;
               while (answer && i < selectedRows.Count)
               {
                  answer = fiName.Equals(((FamilyTypeInfo)selectedRows[i].Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value).familyName) ? true : false;
                  i++;
               }

               if (answer)
               {
                  // Checked only after the name test, so a missing file leaves the button disabled
                  // even when every name matches.
                  string dwfxPath = bidBrowser.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_DwfxPath].Value.ToString();
                  if (!string.IsNullOrEmpty(dwfxPath) &&
                      System.IO.File.Exists(dwfxPath))
                  {
                     bidBrowser.GenericButton1.Enabled = answer;
                  }
               }
            }
            catch
            {
               bidBrowser.GenericButton1.Enabled = false;
            }
         }
         // Called outside the try, so the image updates whether or not the checks above threw.
         SetFamilyImage();
      }
      /// <summary>
      /// With no cell selected the blank image is shown. A selected row whose PNG path is empty or
      /// missing leaves the current image in place.
      /// </summary>
      private void SetFamilyImage()
      {
         try
         {
            if (bidBrowser.dataGridView.SelectedCells != null &&
                bidBrowser.dataGridView.SelectedCells.Count > 0)
            {
               string pngPath = bidBrowser.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_PngPath].Value.ToString();
               if (!string.IsNullOrEmpty(pngPath) &&
                   System.IO.File.Exists(pngPath))
               {
                  // Setting ImageLocation makes the PictureBox load the file from that path.
                  pictureBoxFamilyImage.ImageLocation = pngPath;
               }
            }
            else
            {
               pictureBoxFamilyImage.ImageLocation = "";
               pictureBoxFamilyImage.Image = Properties.Resources._Blank128;
            }
         }
         catch
         {
            // A failure while reading the cell or loading the file falls back to the blank image.
            pictureBoxFamilyImage.ImageLocation = "";
            pictureBoxFamilyImage.Image = Properties.Resources._Blank128;
         }
      }
      private void FormModifyFamilies_Load(object sender, EventArgs e)
      {
         // Load comes before the first display, so the remembered position applies before the
         // window appears.
         SetPosition();
      }

      private void FormModifyFamilies_Shown(object sender, EventArgs e)
      {
         // Loading is left to the timer instead of starting here.
         StartTimer();
      }
      /// <summary>
      /// The worker starts after _initialTics ticks of _interval ms after Shown: 2 × 100 ms is
      /// about 200 ms. This lets the form finish showing before loading begins.
      /// </summary>
      private void StartTimer()
      {
         // A new Timer is created on every call; the tick handler disables and disposes it once
         // the countdown ends.
         _timer = new Timer();
         _ticks = _initialTics;
         _timer.Interval = _interval;
         _timer.Tick += new EventHandler(_timer_Tick);
         _timer.Enabled = true;
      }
      /// <summary>
      /// The timer fires its work once and is then disabled and disposed. The worker runs only when
      /// both _bw and UserFamilies exist.
      /// </summary>
      private void _timer_Tick(object sender, EventArgs e)
      {
         // With _initialTics = 2, the first tick leaves 1 and the second reaches 0; after that the
         // timer is disabled, so no third tick occurs.
         _ticks--;
         if (_ticks == 0)
         {
            if (_bw != null &&
                UserFamilies != null)
            {
               // DoWork runs off the UI thread, while ProgressChanged and RunWorkerCompleted come
               // back to the thread that started the worker.
               _bw.RunWorkerAsync();
            }
            _timer.Enabled = false;
            _timer.Dispose();
         }
      }
      private void buttonOk_Click(object sender, EventArgs e)
      {
         // OK closes directly, without the save prompt that buttonClose offers.
         Close();
      }
      /// <summary>
      /// CancelAsync only requests cancellation. bw_DoWork checks for it once, before loading
      /// starts. The save prompt appears only when bidBrowser.steps is nonzero. Saving is set true
      /// only once the information dialog succeeds, and that blocks the close below.
      /// </summary>
      private void buttonClose_Click(object sender, EventArgs e)
      {
         if (_bw != null &&
             _bw.WorkerSupportsCancellation == true)
         {
            _bw.CancelAsync();
         }

         // Save Configuration
         Saving = false;
         try
         {
            if (bidBrowser.steps != 0 && MessageBox.Show(Mui.Localization.GetString("messageSaveChanges"), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
               XMLInformation xmlInfo = _xmlController.XmlInformation;
               // The dialog can change xmlInfo by reference; a false result skips the save and
               // lets the form close normally.
               if (FamilyReader.XmlInformationDataFill(ref xmlInfo, false, Mui.Localization.GetString("FormJobStoringInformation")))
               {
                  Saving = true;
                  _xmlController.SaveAs(false);
               }
            }
         }
         catch (Exception ex)
         {
            // On an error the method returns before Close(), so the form stays open after the
            // message box.
            Saving = false;
            MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
         // Reached when there are no changes, the user answers No, the dialog returns false, or
         // the save finishes; in the last case Saving is true and FormClosing cancels the close.
         Close();
      }

      #region Back Ground Work
      private void InitializeBackGroundWorker()
      {
         _bw = new BackgroundWorker();
         // Cancellation support lets buttonClose send its request, and progress reporting feeds
         // the status label.
         _bw.WorkerSupportsCancellation = true;
         _bw.WorkerReportsProgress = true;
         _bw.DoWork += new DoWorkEventHandler(bw_DoWork);
         _bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
         _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
      }
      /// <summary>
      /// If the original library cannot be opened, a null dictionary is passed to BuildDataTable
      /// and stored in the result. The worker argument lets BuildDataTable report progress.
      /// </summary>
      private void bw_DoWork(object sender, DoWorkEventArgs e)
      {
         BackgroundWorker worker = sender as BackgroundWorker;
         if (worker.CancellationPending == true)
         {
            e.Cancel = true;
            return;
         }

         // The call gets _originalFilePath and false; a null result leaves the original dictionary
         // null.
         LoadFamily.XMLDataClases.Families originalFamilies = LoadFamily.XMLDataClases.Families.OpenFamiliesLibraryFromPath(_originalFilePath, false);
         Dictionary<string, Dictionary<string, List<LoadFamily.ParameterData>>> _originalfamilyTypesAndParameters = null;
         if (originalFamilies != null)
         {
            _originalfamilyTypesAndParameters = Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.GetFamilyTypesParameterInfoForModify(originalFamilies);
         }
         // The active document is read through _commandData from the worker thread, and the worker
         // is passed so BuildDataTable can report progress.
         DataTable dt = DataManager.BuildDataTable(worker, UserFamilies, ParameterNames, _commandData.Application.ActiveUIDocument.Document, _originalfamilyTypesAndParameters);
         // WorkerResult carries both the table and the original library's dictionary to the
         // completion handler.
         WorkerResult result = new WorkerResult(dt, _originalfamilyTypesAndParameters);
         e.Result = result;
         dt.Dispose();
      }
      /// <summary>
      /// Runs on the UI thread and shows the percentage BuildDataTable reports, for example "…
      /// 45%".
      /// </summary>
      private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
      {
         toolStripStatusLabelInformation.Text = _readingData + " " + e.ProgressPercentage.ToString() + "%";
      }
      /// <summary>
      /// Result is read only in the success branch because reading
      /// RunWorkerCompletedEventArgs.Result throws when the work was cancelled or failed.
      /// FamilyTypesAndParameters then holds the original library's dictionary, which is null when
      /// the original file could not be opened.
      /// </summary>
      private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         if (e.Cancelled == true)
         {
            // The messages in these two branches are fixed English strings, unlike the localized
            // texts used elsewhere.
            toolStripStatusLabelInformation.Text = "Canceled!";
         }
         else if (e.Error != null)
         {
            toolStripStatusLabelInformation.Text = "Error: " + e.Error.Message;
         }
         else
         {
            FamilyTypesAndParameters = ((WorkerResult)e.Result).familyTypesAndParametes;
            // Only the success branch fills the grid; after a cancel or an error bidBrowser gets
            // no table and OK stays disabled.
            InitializeBidbrowserControl(e);
         }
      }
      #endregion


      /// <summary>
      /// The status strip is refreshed explicitly because this code runs on the UI thread, which is
      /// busy until the method returns. OK and the parameter button are enabled only when the grid
      /// received a data source.
      /// </summary>
      private void InitializeBidbrowserControl(RunWorkerCompletedEventArgs e)
      {
         System.Threading.Thread.Sleep(1);

         toolStripStatusLabelInformation.Text = Mui.Localization.GetString("messageAssigningData");
         statusStripInformation.Refresh();

         // These are set before InvokeConfiguration, the next step that works on bidBrowser.
         bidBrowser.UserFamilies = UserFamilies;
         bidBrowser._controler = _controler;
         bidBrowser.CommandData = _commandData;
         // The table is given to bidBrowser as a field; the DataSource check below is what shows
         // whether the grid actually received data.
         bidBrowser._dataTable = ((WorkerResult)e.Result).dt;
         bidBrowser.MessageLabel = toolStripStatusLabelInformation;
         if (_configController != null)
         {
            // Skipped when InitializeConfiguration has not run.
            _configController.InvokeConfiguration(true);
         }
         toolStripStatusLabelInformation.Text = Mui.Localization.GetString("messageDone");
         EnableConfigurationButtons();

         System.Threading.Thread.Sleep(100);
         toolStripStatusLabelInformation.Text = "";
         // A null DataSource means no table reached the grid, so OK and parameter selection stay
         // disabled.
         if (bidBrowser.dataGridView.DataSource != null)
         {
            buttonOk.Enabled = true;
            bidBrowser.GenericButton.Enabled = true;
         }
      }
      /// <summary>
      /// Both controllers exist only after InitializeConfiguration, so each is checked for null.
      /// </summary>
      private void EnableConfigurationButtons()
      {
         if (_configController != null)
         {
            // Configuration save-as and the saved-configuration list become usable only after data
            // has loaded.
            _configController.ButtonSaveAs.Enabled = true;
            _configController.ComboBoxSavedConfiguration.Enabled = true;
         }
         if (_xmlController != null)
         {
            // Every XML save, backup and edit control is enabled together, in the same step as the
            // configuration buttons.
            _xmlController.ButtonSave.Enabled = true;
            _xmlController.ButtonSaveAs.Enabled = true;
            _xmlController.ComboBoxSaved.Enabled = true;
            _xmlController.ButtonDelete.Enabled = true;
            _xmlController.ButtonShowEdit.Enabled = true;
            if (XmlInformation != null)
            {
               _xmlController.TextBoxShortDescription.Text = XmlInformation.ShortDescription;
            }
         }
      }
      #region Configuration
      /// <summary>
      /// The configuration controller must exist first, because the XML controller is placed in its
      /// TableLayoutPanelController and receives it as an argument.
      /// </summary>
      public void InitializeConfiguration()
      {
         CreateConfigurationController();
         CreateXMLController();
      }
      /// <summary>
      /// JobDirectory and OriginalFilePath are assigned before FillComboBoxWithSavedBackUps, which
      /// runs immediately with the values set at that point.
      /// </summary>
      private void CreateXMLController()
      {
         // The XML controller goes into column 1, row 0 of the configuration controller's panel
         // and gets that controller as an argument.
         _xmlController = new XMLController(_configController.TableLayoutPanelController, 1, 0, _configController);
         _xmlController.JobDirectory = JobDirectory;
         _xmlController.OriginalFilePath = _originalFilePath;
         _xmlController.FillComboBoxWithSavedBackUps();
         _xmlController.MessageLabel = toolStripStatusLabelInformation;
         _xmlController.BidBrowser = bidBrowser;
         _xmlController.XmlInformation = XmlInformation;
         // Subscribed after FillComboBoxWithSavedBackUps, so any selection raised while the list
         // is filled never reaches this handler.
         _xmlController.AfterSelectBackUp += new EventHandler(AfterSelectBackUp);
         // bidBrowser gets the same controller instance that this form holds.
         bidBrowser.XmlController = _xmlController;
         _xmlController.BeforeSaveAs += new EventHandler(BeforeSaveAs);
         // Save-as is wrapped by the two handlers below, which disable the form before it runs and
         // enable it again afterwards.
         _xmlController.AfterSaveAs += new EventHandler(AfterSaveAs);
      }
      /// <summary>
      /// Disables the whole form while save-as runs.
      /// </summary>
      private void BeforeSaveAs(object sender, EventArgs e)
      {
         // true disables the form's controls, so the user cannot start other actions while save-as
         // runs.
         Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.DisableControl(this, true);
      }
      /// <summary>
      /// The whole form is enabled again, but the short description box stays disabled.
      /// </summary>
      private void AfterSaveAs(object sender, EventArgs e)
      {
         Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.DisableControl(this, false);
         _xmlController.TextBoxShortDescription.Enabled = false;
      }
      /// <summary>
      /// The title shows the file name after the last backslash. A backup other than the original
      /// item is appended after "/", so a\b\lib.xml with backup b1 gives "... - lib.xml/b1". Errors
      /// are ignored and the title is left as it was.
      /// </summary>
      private void AfterSelectBackUp(object sender, EventArgs e)
      {
         try
         {
            System.Windows.Forms.ComboBox controler = sender as System.Windows.Forms.ComboBox;
            if (controler != null)
            {
               if (!controler.SelectedItem.ToString().Equals(Mui.Localization.GetString("comboBoxItemOriginal")))
               {
                  // A path without a backslash is used whole as the file name.
                  this.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + _originalFilePath.Split('\\').Last() + "/" + controler.SelectedItem.ToString();
               }
               else
               {
                  this.Text = Mui.Localization.GetString("FormModifyFamilies") + " - " + _originalFilePath.Split('\\').Last();
               }
               if (_xmlController != null)
               {
                  // The description comes from the controller's own XmlInformation, not from this
                  // form's XmlInformation property.
                  _xmlController.TextBoxShortDescription.Text = _xmlController.XmlInformation.ShortDescription;
               }
            }
         }
         catch { }
      }
      private void CreateConfigurationController()
      {
         // The configuration controller is given bidBrowser, and bidBrowser receives a reference
         // to it below.
         _configController = new ConfigController(bidBrowser);
         _configController.GroupBoxHeaderText = Mui.Localization.GetString("groupBoxConfigurations");
         _configController.OriginalFilePath = _originalFilePath;
         // The sort and filter controller is built from a fixed folder constant, and the
         // configuration controller keeps it.
         SB_SortFilterContr scf = new SB_SortFilterContr(ModifyGlobalConstants.Folder_CurrentSortFilter);
         _configController.SortFilterController = scf;
         _configController.MessageLabel = toolStripStatusLabelInformation;
         bidBrowser.ConfigurationController = _configController;
         _configController.InsertIntoGroupBox = true;
         // The configuration group goes into column 0, row 0 of tableLayoutPanelMain, beside the
         // legend in column 1 and the image in column 2.
         _configController.Initialize(tableLayoutPanelMain, 0, 0);
      }
      #endregion

      /// <summary>
      /// While Saving is true the close is cancelled, so a Close() that follows a save-as keeps the
      /// form open. The position and size below are stored even when the close is cancelled.
      /// </summary>
      private void FormModifyFamilies_FormClosing(object sender, FormClosingEventArgs e)
      {
         if (Saving)
         {
            e.Cancel = true;
         }
         // This runs even when the close is cancelled, so a save in progress still shuts any DWF
         // viewer.
         Utilities.DWFViewerFormShutDown();
         System.Drawing.Point loc = this.Location;
         locationX = loc.X;
         locationY = this.Location.Y;
         formHeight = this.Height;
         formWidth = this.Width;
      }
      /// <summary>
      /// A stored X of zero counts as "no position remembered yet": the form goes to 100,100 at its
      /// designer size. The same happens to a window that was closed at X = 0.
      /// </summary>
      private void SetPosition()
      {
         if (locationX != 0)
         {
            this.Location = new System.Drawing.Point(locationX, locationY);
            // The size restored is the one stored when any instance last closed.
            this.Size = new Size(formWidth, formHeight);
         }
         else
         {
            // Only the location is set; the size stays as the designer set it.
            this.Location = new System.Drawing.Point(100, 100);
         }
      }
      public void OpenHelp(object sender, HelpEventArgs hlpevent)
      {
         // Both arguments are ignored, and the same help opens wherever F1 is pressed.
         ConfigAppDomain.ShowHelp();
      }

      #region Windows Form Designer generated code
      protected override void Dispose(bool disposing)
      {
         // Designer pattern: components is disposed only when disposing is true.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// tableLayoutPanelSuper stacks tableLayoutPanelMain above the status strip. In Main, row 0
      /// holds configuration, legend and image, and row 1 holds the grid spanning three columns.
      /// The OK and Close panel sits in column 4 of bidBrowser's button panel.
      /// </summary>
      private void InitializeComponent()
      {
         this.tableLayoutPanelColorValues = new System.Windows.Forms.TableLayoutPanel();
         this.flowLayoutPanelColorValuesStandard = new System.Windows.Forms.FlowLayoutPanel();
         this.flowLayoutPanelColorValuesModified = new System.Windows.Forms.FlowLayoutPanel();
         this.pictureBoxFamilyImage = new System.Windows.Forms.PictureBox();
         this.bidBrowser = new SB_BidBrowser2();
         this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
         this.statusStripInformation = new System.Windows.Forms.StatusStrip();
         this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
         this.toolStripStatusLabelMessage = new System.Windows.Forms.ToolStripStatusLabel();
         this.toolStripStatusLabelInformation = new System.Windows.Forms.ToolStripStatusLabel();
         this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
         this.buttonClose = new System.Windows.Forms.Button();
         this.buttonOk = new System.Windows.Forms.Button();
         this.tableLayoutPanelSuper.SuspendLayout();
         this.statusStripInformation.SuspendLayout();
         this.tableLayoutPanelOKCancel.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanelMain
         // 
         this.tableLayoutPanelMain.AutoSize = true;
         this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanelMain.ColumnCount = 3;
         this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanelMain.Controls.Add(this.bidBrowser, 0, 1);
         this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelColorValues, 1, 0);
         this.tableLayoutPanelMain.Controls.Add(this.pictureBoxFamilyImage, 2, 0);
         this.tableLayoutPanelMain.Location = new System.Drawing.Point(11, 11);
         this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
         this.tableLayoutPanelMain.RowCount = 2;
         this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanelMain.Size = new System.Drawing.Size(897, 574);
         this.tableLayoutPanelMain.TabIndex = 0;
         // 
         // tableLayoutPanelColorValues
         // 
         this.tableLayoutPanelColorValues.AutoSize = true;
         this.tableLayoutPanelColorValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanelColorValues.ColumnCount = 2;
         this.tableLayoutPanelColorValues.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanelColorValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanelColorValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanelColorValues.Controls.Add(this.flowLayoutPanelColorValuesStandard, 0, 0);
         this.tableLayoutPanelColorValues.Controls.Add(this.flowLayoutPanelColorValuesModified, 1, 0);
         this.tableLayoutPanelColorValues.Location = new System.Drawing.Point(91, 71);
         this.tableLayoutPanelColorValues.Name = "tableLayoutPanelColorValues";
         this.tableLayoutPanelColorValues.RowCount = 1;
         this.tableLayoutPanelColorValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanelColorValues.Size = new System.Drawing.Size(500, 100);
         this.tableLayoutPanelColorValues.TabIndex = 0;
         // 
         // tableLayoutPanelSuper
         // 
         this.tableLayoutPanelSuper.AutoSize = true;
         this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanelSuper.ColumnCount = 1;
         this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanelSuper.Controls.Add(this.statusStripInformation, 0, 1);
         this.tableLayoutPanelSuper.Controls.Add(this.tableLayoutPanelMain, 0, 0);
         this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
         this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 2);
         this.tableLayoutPanelSuper.RowCount = 2;
         this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanelSuper.Size = new System.Drawing.Size(919, 612);
         this.tableLayoutPanelSuper.TabIndex = 1;
         // 
         // pictureBoxFamilyImage
         // 
         this.pictureBoxFamilyImage.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.pictureBoxFamilyImage.Location = new System.Drawing.Point(369, 94);
         this.pictureBoxFamilyImage.Name = "pictureBoxFamilyImage";
         this.pictureBoxFamilyImage.Size = new System.Drawing.Size(128, 128);
         this.pictureBoxFamilyImage.TabIndex = 0;
         this.pictureBoxFamilyImage.TabStop = false;
         // 
         // flowLayoutPanelColorValuesStandard
         // 
         this.flowLayoutPanelColorValuesStandard.AutoSize = true;
         this.flowLayoutPanelColorValuesStandard.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.flowLayoutPanelColorValuesStandard.Dock = System.Windows.Forms.DockStyle.Fill;
         this.flowLayoutPanelColorValuesStandard.Location = new System.Drawing.Point(217, 3);
         this.flowLayoutPanelColorValuesStandard.Name = "flowLayoutPanelColorValues";
         this.flowLayoutPanelColorValuesStandard.Size = new System.Drawing.Size(209, 333);
         this.flowLayoutPanelColorValuesStandard.TabIndex = 0;
         // 
         // flowLayoutPanelColorValuesModified
         // 
         this.flowLayoutPanelColorValuesModified.AutoSize = true;
         this.flowLayoutPanelColorValuesModified.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.flowLayoutPanelColorValuesModified.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
         this.flowLayoutPanelColorValuesModified.Dock = System.Windows.Forms.DockStyle.Fill;
         this.flowLayoutPanelColorValuesModified.Location = new System.Drawing.Point(165, 3);
         this.flowLayoutPanelColorValuesModified.Name = "flowLayoutPanelColorValuesModified";
         this.flowLayoutPanelColorValuesModified.Size = new System.Drawing.Size(209, 333);
         this.flowLayoutPanelColorValuesModified.TabIndex = 0;
         // 
         // statusStripInformation
         // 
         this.statusStripInformation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1,
            this.toolStripStatusLabelMessage,
            this.toolStripStatusLabelInformation});
         this.statusStripInformation.Location = new System.Drawing.Point(8, 588);
         this.statusStripInformation.Name = "statusStripInformation";
         this.statusStripInformation.Size = new System.Drawing.Size(903, 22);
         this.statusStripInformation.SizingGrip = false;
         this.statusStripInformation.TabIndex = 22;
         this.statusStripInformation.Text = "statusStrip1";
         this.statusStripInformation.Visible = true;
         // 
         // toolStripDropDownButton1
         // 
         this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripDropDownButton1.Image = global::Tallenex.Revit.SmartBrowser.Properties.Resources.information;
         this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
         this.toolStripDropDownButton1.Size = new System.Drawing.Size(29, 20);
         this.toolStripDropDownButton1.Text = "toolStripDropDownButton1";
         // 
         // toolStripStatusLabelMessage
         // 
         this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
         this.toolStripStatusLabelMessage.Size = new System.Drawing.Size(59, 17);
         this.toolStripStatusLabelMessage.Text = "Message: ";
         // 
         // toolStripStatusLabelInformation
         // 
         this.toolStripStatusLabelInformation.Name = "toolStripStatusLabelInformation";
         this.toolStripStatusLabelInformation.Size = new System.Drawing.Size(0, 17);
         // 
         // tableLayoutPanelOKCancel
         // 
         this.tableLayoutPanelOKCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.tableLayoutPanelOKCancel.AutoSize = true;
         this.tableLayoutPanelOKCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanelOKCancel.ColumnCount = 2;
         this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanelOKCancel.Controls.Add(this.buttonClose, 1, 0);
         this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOk, 0, 0);
         this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(735, 554);
         this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
         this.tableLayoutPanelOKCancel.RowCount = 1;
         this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
         this.tableLayoutPanelOKCancel.TabIndex = 2;
         // 
         // buttonClose
         // 
         this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.buttonClose.AutoSize = true;
         this.buttonClose.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.buttonClose.Location = new System.Drawing.Point(89, 3);
         this.buttonClose.MinimumSize = new System.Drawing.Size(80, 23);
         this.buttonClose.Name = "buttonClose";
         this.buttonClose.Size = new System.Drawing.Size(80, 23);
         this.buttonClose.TabIndex = 1;
         this.buttonClose.Text = "Close";
         this.buttonClose.UseVisualStyleBackColor = true;
         this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
         // 
         // buttonOk
         // 
         this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.buttonOk.AutoSize = true;
         this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.buttonOk.Location = new System.Drawing.Point(3, 3);
         this.buttonOk.MinimumSize = new System.Drawing.Size(80, 23);
         this.buttonOk.Name = "buttonOk";
         this.buttonOk.Size = new System.Drawing.Size(80, 23);
         this.buttonOk.TabIndex = 0;
         this.buttonOk.Text = "OK";
         this.buttonOk.UseVisualStyleBackColor = true;
         this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
         // 
         // bidBrowser
         // 
         this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
         this.bidBrowser.Location = new System.Drawing.Point(9, 9);
         this.tableLayoutPanelMain.SetColumnSpan(this.bidBrowser, 3);
         this.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanelOKCancel, 4, 0);
         this.bidBrowser.Margin = new System.Windows.Forms.Padding(0);
         this.bidBrowser.Name = "bidBrowser";
         this.bidBrowser.Size = new System.Drawing.Size(10, 10);
         this.bidBrowser.TabIndex = 0;
         // 
         // FormModifyFamilies
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(1070, 612);
         this.Location = new System.Drawing.Point(100, 100);
         this.MinimumSize = new System.Drawing.Size(950, 400);
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Controls.Add(this.tableLayoutPanelSuper);
         this.Name = "FormModifyFamilies";
         this.ShowIcon = false;
         this.Text = "Modify Families";
         this.Load += new System.EventHandler(this.FormModifyFamilies_Load);
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormModifyFamilies_FormClosing);
         this.Shown += new System.EventHandler(this.FormModifyFamilies_Shown);
         this.tableLayoutPanelSuper.ResumeLayout(false);
         this.tableLayoutPanelSuper.PerformLayout();
         this.statusStripInformation.ResumeLayout(false);
         this.statusStripInformation.PerformLayout();
         this.tableLayoutPanelOKCancel.ResumeLayout(false);
         this.tableLayoutPanelOKCancel.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
    }
}
