/*
 * Windows Forms dialog that hosts an ElementBrowserModify2 grid for viewing and editing Revit
 * elements, with OK, Cancel and Adjust View buttons placed inside the browser's own button row.
 * Most entry points (the ShowDialog overloads, the OPENINGS variants and the modeless ones) follow
 * the same path: gather elements and their categories, pick a parameter XML file, put a controller
 * on the browser, run the browser's Init, append the category name to the caption, and then either
 * show the form modally or return true so the caller can show it modelessly. If the caller sets
 * FormController or FormMultiConfigurationController before these calls, those objects are used
 * instead of the controllers the form would otherwise create. Window position, size and splitter
 * distance are held in static fields, saved when the form closes and applied again on the next
 * Load.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.BID.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Common.Common;
using Tallenex.Revit.LorroZo.Common.Enums;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Common.Openings;
using Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable;
using System.Data;
using Tallenex.Revit.LorroZo.Common.Openings.Controllers;
using Tallenex.Revit.LorroZo.Migrate2013.Schedules;
using Tallenex.Migrate2013.LorroZo.ComparerClasses;
using ElementFilter = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter;

#endregion

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    /// <summary>
    /// F1 presses reach OpenHelp through the HelpRequested subscription made in
    /// InitializeComponent, and a modal caller reads ExitCode to learn how the dialog was left.
    /// </summary>
    public class MODIFY2_TEST : System.Windows.Forms.Form, F1Help, IExitCodes
    {
        /// <summary>
        /// Designer container released in Dispose; InitializeComponent never assigns it, so it
        /// stays null and Dispose goes straight to the base class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Button buttonAdjustView;
        public System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.Button buttonOK;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        /// <summary>
        /// Public so controllers can reach the grid, and passed by ref to every InitController
        /// call, so those calls may replace the instance this field holds; read the field again
        /// after them rather than keeping a local copy.
        /// </summary>
        public ElementBrowserModify2 elementBrowser;

        /// <summary>
        /// Text placed between the base caption and the category name; SelectedCategoriesChanged
        /// looks for its first occurrence to decide whether a name is already appended and must be
        /// replaced.
        /// </summary>
        private string formCaptionSeparator = " - ";

        private System.Windows.Forms.ToolStripMenuItem menuItemUpdateRoomSpace;
        private System.Windows.Forms.ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;

        public string _initialDirectory = string.Empty;
        public string _initialFile = string.Empty;

        bool collectAssemblyCategories = false;
        /// <summary>
        /// The static position fields are shared by every instance in the process:
        /// MODIFY2_TEST_FormClosing writes them and SetPosition reads them on the next Load, and a
        /// locationX of 0 counts as "nothing saved yet".
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;
        private static int splitterDistance;
        /// <summary>
        /// Set by SetCommandData and again by each ShowDialog variant that initializes the browser,
        /// so it holds whichever command data was passed last.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Filled through out parameters from GetCategorySelectedParameterXmlFile and the browser
        /// Init calls, and appended to the caption; the local of the same name in
        /// SelectedCategoriesChanged does not touch this field.
        /// </summary>
        private string selectedCategoriesName = null;
        public bool _createAdditionalMenuForDataReader = false;
        private bool _createUpdateRoomSpaceMenuItem = false;
        /// <summary>
        /// Allowed category ids; null lets CheckCategories accept any category, otherwise every
        /// collected category must appear here. Also handed to the controller and to the browser
        /// Init calls.
        /// </summary>
        public HashSet<int> CategoryIds = null;
        public bool insertion = true;
        /// <summary>
        /// Only used for a modal form: when true, Adjust View minimizes the dialog instead of
        /// closing it.
        /// </summary>
        public bool MinimizeFormOnAdjustView = false;
        /// <summary>
        /// When true, OnActivated asks the browser manager to select its elements in the project
        /// every time the form gains focus.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated = false;
        /// <summary>
        /// Kept equal to elementBrowser.LoadOptions by SetLoadOptions; CloseDataRefresh reads the
        /// browser's copy, not this one.
        /// </summary>
        private Modify2LoadOptions LoadOptions;

        public string LibraryLocation;

        /// <summary>
        /// Optional controller from the caller. When null, each entry point builds its own
        /// ElementInfoControlerModify2 (or an openings controller); when set, it gets Init with the
        /// chosen file and it supplies the parameter file name.
        /// </summary>
        public ElementInfoControlerModify2 FormController = null;

        /// <summary>
        /// Optional multi-configuration controller. If set before a ShowDialog call, it is
        /// initialized on the browser; the ShowDialog overload that reads the selection also takes
        /// its AllElements and SelectedElements in place of the collected lists when AllElements is
        /// not null. The openings entry points create one when none is set.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController = null;

        /// <summary>
        /// Parameters given to the constructor; GetAgregattedGroups copies them to the controller
        /// only when the list is non-empty.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;

        public string BidLibraryLocation;

        /// <summary>
        /// Set to AdjustView by the Adjust View button on a modal form, because that close
        /// otherwise looks like a Cancel to the caller.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// When true, the Shown handler restores the browser's saved form state once the form is
        /// visible.
        /// </summary>
        public bool RestoreState = false;

        /// <summary>
        /// When true, the Load handler skips restoring the position and reapplying the sort filter.
        /// </summary>
        public bool AdjustViewMode = false;

        /// <summary>
        /// Callback stored by ShowDialogOPENINGS2MODLESS and run with true by
        /// RefreshCutOpeningStructuralData before the tree is rebuilt.
        /// </summary>
        private Action<bool> RefreshChangesCutOpening;

        /// <summary>
        /// When true, ShowDialog2 and ShowDialog2Modless load schedulable fields for the selected
        /// categories into the browser after it is initialized.
        /// </summary>
        public bool CheckForScheduleColumns;

        /// <summary>
        /// Releases the designer container when disposing explicitly, then lets the base Form
        /// dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: tableLayoutPanelSuper fills the form with the browser, and
        /// tableLayoutPanel1, which holds the three buttons, is inserted into the browser's own
        /// button panel at column 4, row 0, so the buttons share that row. That panel is
        /// RightToLeft, so column 0 (Cancel) is drawn rightmost, followed by OK and then Adjust
        /// View to its left. Layout is suspended while controls are added, to avoid relayout on
        /// each change.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // elementBrowser
            // 
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.Location = new System.Drawing.Point(9, 9);
            this.elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanel1, 4, 0);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(10, 10);
            this.elementBrowser.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(84, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(84, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.elementBrowser, 0, 0);
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(10, 10);
            this.tableLayoutPanelSuper.TabIndex = 10;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // MODIFY2_TEST
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(914, 377);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "MODIFY2_TEST";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MODIFY2_TEST";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
            this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelSuper.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// All other constructors chain here, so localization and event wiring run before any of
        /// their own settings are applied.
        /// </summary>
        public MODIFY2_TEST()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                // Localizes every control on the form first; the button texts are then set again
                // explicitly from their own resource keys.
                Localization.SetControlsText(this);
                Localization.SetControlText(this.elementBrowser.bidBrowser);
                this.buttonAdjustView.Text = Localization.GetString("buttonAdjustView");
                this.buttonCancel.Text = Localization.GetString("buttonCancel");
                this.buttonOK.Text = Localization.GetString("buttonOK");
                // The browser reports a category change with the new category name as the sender;
                // the handler rewrites the caption.
                this.elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
                this.elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;
            }
        }

        /// <summary>
        /// Runs the base handling first so normal activation events still fire, then reselects the
        /// browser's elements if the flag asks for it.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (RefreshActiveViewAfterFormIsActivated)
            {
                this.elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        /// <summary>
        /// A null or empty list leaves FormDefaultParameters null, so GetAgregattedGroups keeps the
        /// controller's own defaults.
        /// </summary>
        public MODIFY2_TEST(List<ParameterInfo> defaultParameters)
            : this()
        {
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                this.FormDefaultParameters = defaultParameters;
            }
        }

        void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Records whether an extra menu is wanted for the data reader; the default constructor has
        /// already built and localized the form.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu)
            : this()
        {
            this._createAdditionalMenuForDataReader = createAdditionMenu;
        }

        /// <summary>
        /// Chains through the single-bool constructor to the default one, then stores the
        /// room/space menu flag and the initial directory and file.
        /// </summary>
        public MODIFY2_TEST(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile)
            : this(createAdditionMenu)
        {
            this._createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            this._initialDirectory = initialDirectory;
            this._initialFile = initialFile;
        }


        /// <summary>
        /// Keeps the caption in the form "base - category". Examples: with Text "Modify - Doors",
        /// sender "Walls" gives "Modify - Walls" and a blank sender gives "Modify"; with Text
        /// "Modify", sender "Walls" gives "Modify - Walls".
        /// </summary>
        public void SelectedCategoriesChanged(object sender, System.EventArgs e)
        {
            try
            {
                #region Selected categories changed
                // The sender is the name string itself; a sender of any other type throws
                // InvalidCastException, which the empty catch swallows, leaving the caption
                // unchanged.
                string selectedCategoriesName = (string)sender;
                // IndexOf returns the first occurrence, so if the base caption itself contains the
                // separator, everything after that first occurrence is treated as the old category
                // name.
                int index = this.Text.IndexOf(this.formCaptionSeparator);
                if (index != -1)
                {
                    if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
                    {
                        this.Text = this.Text.Substring(0, index) + this.formCaptionSeparator + selectedCategoriesName;
                    }
                    else
                    {
                        this.Text = this.Text.Substring(0, index);
                    }
                }
                else
                {
                    // No name has been appended yet, so the separator and the name are added; this
                    // branch does not check for a blank name.
                    this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
                }
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the command data without initializing anything; the ShowDialog variants also set
        /// this field themselves.
        /// </summary>
        public void SetCommandData(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        ///<summary>
        ///TRANSMISSIONS
        ///</summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
            // Starts the browser with an empty element list and a category set containing only
            // walls, hands the documents to InitTypes, and shows the dialog modally.
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
            HashSet<int> categories = new HashSet<int>() { (int) BuiltInCategory.OST_Walls };
            this.elementBrowser.InitTypes(commandData, allDocuments, elements, categories);
            return this.ShowDialog();
        }

        /// <summary>
        /// Default entry point, driven by the current Revit selection. Selected elements become the
        /// selection set, their categories decide the parameter file, every non-type element of
        /// those categories in the project and its links is loaded, and ShowDialog2 shows the form
        /// modally. It returns Cancel without showing anything if a category is not allowed or no
        /// parameter file can be found.
        /// </summary>
        public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            // Get categories of the selected elements
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            // Elements without a category are skipped, so they add no category and are not marked
            // as selected.
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    ElementInfoCS eics = new ElementInfoCS(element, true);
                    selectedElements.Add(eics);
                }
            }


            // Get all documents (project and links)
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }

            // An empty selection gives an empty category set, which CheckCategories accepts, so
            // the dialog still opens.
            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }

            // get categories configurations
            if (this.FormController == null)
            {
                // With no file passed in and exactly one category, the parameter file is named after
                // the first selected element's category, e.g. "Doors" gives "sp_Doors.xml". With
                // none or several categories, "sp_Default.xml" is used and selectedCategoriesName
                // is cleared.
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile) && categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string error = null;
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    // Only asked when no file was passed in; the controller also returns the
                    // category name and any error text through out parameters.
                    categorySelectedParameterXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, out this.selectedCategoriesName, out error, commandData, CategoryIds);
                }
                // A null file name means the controller refused the selection; its error, if any,
                // is shown before the dialog is cancelled.
                if (categorySelectedParameterXmlFile == null)
                {
                    if (error != null)
                    {
                        Utilities.Utilities.ShowText(error);
                    }
                    return DialogResult.Cancel;
                }
                // Gives the controller's default configuration the category set before grouping
                // and filters are read.
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // get group fields
            if (this.selectedCategoriesName == null)
            {
                // Normalizes to an empty string so the later caption checks never see null.
                this.selectedCategoriesName = "";
            }

            // Works out which ElementInfoCS field groups each element must load, based on the
            // selected filter of this parameter file.
            ElementInfoCS.ElementFieldGroups agregattedGroups = this.GetAgregattedGroups(categorySelectedParameterXmlFile);

            ElementInfoControlerModify2 modify2Controller = null;

            if (FormController == null)
            {
                // The controller is named by prefixing the parameter file name, e.g.
                // "sp_Doors.xml" gives the grouping name "grouping_sp_Doors.xml".
                modify2Controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                modify2Controller = FormController;
                modify2Controller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            modify2Controller.GetFilter(out elementFilter, out elementFilterSelected);

            // Loops over every category and every document, so the cost grows with categories
            // times documents; each element's fields are filled only for the aggregated groups to
            // limit the work.
            foreach (ElementId cid in categories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    foreach (Element element in collector.OfCategoryId(cid).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(element, false);
                        elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroups);
                        // Elements from any document whose PathName differs from the active
                        // document, such as a linked model, are marked read-only so they cannot be
                        // edited through the grid.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }
                        elements.Add(elementInfo);
                    }
                }
            }

            // A multi-configuration controller that already holds element lists takes priority,
            // replacing both the collected elements and the selection.
            if (FormMultiConfigurationController != null && FormMultiConfigurationController.AllElements != null)
            {
                elements = FormMultiConfigurationController.AllElements;
                selectedElements = FormMultiConfigurationController.SelectedElements;
            }

            // Registers the categories with the browser before ShowDialog2 runs the browser Init.
            this.elementBrowser.SetSelectedCategories(allDocuments, categories);
            return ShowDialog2(commandData, allDocuments, elements, selectedElements, categorySelectedParameterXmlFile);
        }

        /// <summary>
        /// Returns true when every category's integer id appears in CategoryIds, or when
        /// CategoryIds is null. Example: CategoryIds {5, 7} with categories {5} gives true; with
        /// categories {5, 9} the loop stops at 9 and returns false. An empty category set returns
        /// true.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (CategoryIds == null)
            {
                return true;
            }
            foreach (ElementId cat in categories)
            {
                bool contais = false;
                foreach (int catId in CategoryIds)
                {
                    if (catId == cat.IntegerValue)
                    {
                        contais = true;
                        break;
                    }
                }
                if (!contais)
                {
                    return false;
                }
            }
            return true;
        }

        ///<summary>
        ///SPACE
        ///</summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
        {
            // Get categories of the supplied elements
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            // SPACE entry point. Elements come from elementsDictionary instead of the selection:
            // each key and each of its value elements is marked as selected and added to the
            // element list. The browser is then initialized with the dictionary, the
            // element-to-space map and the interference manager. The form is prepared but not
            // shown here; showing it is left to the caller.
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            // Each key gets its own try/catch, and so does each child, so a failing element is
            // skipped without stopping the rest.
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                try
                {
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        categories.Add(kvp.Key.Category.Id);
                        ElementInfoCS eics = new ElementInfoCS(kvp.Key, true);
                        selectedElements.Add(eics);
                        elements.Add(eics);

                        // Child elements add their categories too, so the category check and the
                        // parameter file cover everything the dictionary holds.
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element e in kvp.Value)
                            {
                                try
                                {
                                    if (e != null && e.Category != null && e.Category.Id != null)
                                    {
                                        categories.Add(e.Category.Id);
                                        ElementInfoCS childInfo = new ElementInfoCS(e, true);
                                        selectedElements.Add(childInfo);
                                        elements.Add(childInfo);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

            }

            // Get all documents (project and links)
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            // get categories configurations
            if (FormController == null)
            {
                // With exactly one category, the file name comes from the first element of the
                // Revit selection, not from the dictionary, and it replaces any file passed in;
                // with an empty selection the loop body never runs and the passed value is kept.
                if (categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string error = null;
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, out this.selectedCategoriesName, out error, commandData, CategoryIds);
                }
                if (categorySelectedParameterXmlFile == null)
                {
                    if (error != null)
                    {
                        Utilities.Utilities.ShowText(error);
                    }
                    return;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // get group fields
            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            this.GetAgregattedGroups(categorySelectedParameterXmlFile, true);

            ElementInfoControlerModify2 modify2Controller = null;

            if (FormController == null)
            {
                modify2Controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                modify2Controller = FormController;
                modify2Controller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            modify2Controller.GetFilter(out elementFilter, out elementFilterSelected);

            // Progress is shown before the browser is initialized and hidden on both the failure
            // path and the success path.
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;
            // The browser is first set up with the parameter file name alone; its full Init with
            // the data follows once a controller has been assigned.
            this.elementBrowser.Init(categorySelectedParameterXmlFile);

            // The browser gets a fresh controller for this file unless FormController is set, in
            // which case that controller is re-initialized with the same grouping and file names.
            if (FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
                }
            }
            // The browser's Init overwrites selectedCategoriesName through its out parameter; if
            // Init returns false, the method hides progress and returns with the form not set up.
            if (this.elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, out this.selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return;
            }

            // Appends rather than replaces, so calling an entry point twice on the same instance
            // adds a second separator and name.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                // Controllers that implement IModifyElementsController2 attach themselves to the
                // initialized browser; this must happen after Init so they see the loaded data.
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
            }
        }


        ///<summary>
        ///MEC CLASH
        ///</summary>
        public void ShowDialog(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, LorroZo.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile, DataTable ElementRelations, DataTable AditionalInfo)
        {
            // Get categories of the supplied elements
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            // MEC CLASH entry point. Same path as the SPACE overload, but it takes the
            // interference manager type from the WithTable namespace and also passes the
            // ElementRelations and AditionalInfo tables to the browser Init.
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (KeyValuePair<Element, List<Element>> kvp in elementsDictionary)
            {
                try
                {
                    if (kvp.Key != null && kvp.Key.Category != null && kvp.Key.Category.Id != null)
                    {
                        categories.Add(kvp.Key.Category.Id);
                        ElementInfoCS eics = new ElementInfoCS(kvp.Key, true);
                        selectedElements.Add(eics);
                        elements.Add(eics);

                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element e in kvp.Value)
                            {
                                try
                                {
                                    if (e != null && e.Category != null && e.Category.Id != null)
                                    {
                                        categories.Add(e.Category.Id);
                                        ElementInfoCS childInfo = new ElementInfoCS(e, true);
                                        selectedElements.Add(childInfo);
                                        elements.Add(childInfo);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

            }

            // Get all documents (project and links)
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return;
            }

            // get categories configurations
            if (FormController == null)
            {
                if (categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string error = null;
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, out this.selectedCategoriesName, out error, commandData, CategoryIds);
                }
                if (categorySelectedParameterXmlFile == null)
                {
                    if (error != null)
                    {
                        Utilities.Utilities.ShowText(error);
                    }
                    return;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // get group fields
            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            this.GetAgregattedGroups(categorySelectedParameterXmlFile, true);

            ElementInfoControlerModify2 modify2Controller = null;

            if (FormController == null)
            {
                modify2Controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                modify2Controller = FormController;
                modify2Controller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            modify2Controller.GetFilter(out elementFilter, out elementFilterSelected);

            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;
            this.elementBrowser.Init(categorySelectedParameterXmlFile);

            if (FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
                }
            }

            // Extra overload of the browser Init that also receives the relation and
            // additional-information tables; a false return aborts with the form not set up.
            if (this.elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, selectedElements, CategoryIds, true, out this.selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager, ElementRelations, AditionalInfo) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
            }
        }

        /// <summary>
        /// OPENINGS
        /// </summary>
        public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData, DataTable dtEPP, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            // OPENINGS entry point. The caller supplies documents, elements, selection and
            // parameter file, so no category check or element collection happens here; the browser
            // is filled from the dtEPP table and the form is shown modally.
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                // Without FormController the browser gets a Modify2BidCntroller, not the
                // element-info controller used by the other entry points.
                this.elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // The last argument is false here as in the other openings calls; a false return
            // cancels before the form is shown.
            if (this.elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, out this.selectedCategoriesName, SelectedLinkedDocumentInformationData, false) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
                else
                {
                    // With no multi-configuration controller supplied, one is created with the key
                    // "BEMC01" and kept in the field, so a later call on this instance takes the
                    // branch above.
                    FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                    // The sort/filter controller uses a sub-key under the same configuration key,
                    // and is kept alive by its subscription to the browser's row filter event.
                    SortFilterControllerOpenings sortFilterController = new SortFilterControllerOpenings("BEMC01\\_SFS");
                    this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterController.SetRowFilter);
                }
            }

            // Modal show; the result tells the caller whether the user confirmed.
            return this.ShowDialog();
        }

        /// <summary>
        /// Modal openings entry point fed by element/data-row tuples and a list of openings; it
        /// follows the same path as ShowDialogOPENINGS but calls InitOpenings2 with null relation
        /// and additional-information tables.
        /// </summary>
        public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                this.elementBrowser.controler = new Modify2BidCntroller();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // InitOpenings2 is given null for ElementRelations and AditionalInfo, which the
            // modeless variant fills.
            if (this.elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, out this.selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, null, null, false) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
                else
                {
                    FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                    SortFilterControllerOpenings sortFilterController = new SortFilterControllerOpenings("BEMC01\\_SFS");
                    this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterController.SetRowFilter);
                }
            }

            return this.ShowDialog();
        }

        /// <summary>
        /// OPENINGS
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings, DataTable ElementRelations, DataTable AditionalInfo, Action<bool> RefreshChanges)
        {

            // MODLESS openings entry point: stores the caller's refresh callback, prepares the
            // browser with tuples, openings and relation tables, and returns true without showing
            // the form, so the caller can show it modelessly. The callback runs later through
            // RefreshCutOpeningStructuralData.
            RefreshChangesCutOpening = RefreshChanges;

            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                // Without FormController the browser gets a Modify2CommonCommandsForInterference
                // controller.
                this.elementBrowser.controler = new Modify2CommonCommandsForInterference();
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // Unlike the modal openings call, this one passes the relation and
            // additional-information tables through.
            if (this.elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, out this.selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings, ElementRelations, AditionalInfo, false) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                // Set before the multi-configuration controller is initialized on the browser, so
                // that initialization already sees the modeless flag.
                elementBrowser.bidBrowser.initTransaction4Modless = true;

                if (this.FormMultiConfigurationController != null)
                {
                    // An existing ShowOpeningHostControl is given the refresh callback before it
                    // is initialized, so its changes can rebuild this form's tree.
                    if (FormMultiConfigurationController is ShowOpeningHostControl)
                    {
                        ((ShowOpeningHostControl)FormMultiConfigurationController).refreshCallback = RefreshCutOpeningStructuralData;
                    }
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                    SortFilterControllerOpenings sortFilterController = new SortFilterControllerOpenings("BEMC01\\_SFS");
                    this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterController.SetRowFilter);
                }
                else
                {
                    // Without a supplied controller, a CutOpeningStructMultiConfController is
                    // created, wired to the refresh callback and stored in
                    // FormMultiConfigurationController.
                    CutOpeningStructMultiConfController CutOpeningStructMultiConfController = new CutOpeningStructMultiConfController("BEMC01");
                    CutOpeningStructMultiConfController.refreshCallback = RefreshCutOpeningStructuralData;
                    FormMultiConfigurationController = CutOpeningStructMultiConfController;
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                    SortFilterControllerOpenings sortFilterController = new SortFilterControllerOpenings("BEMC01\\_SFS");
                    this.elementBrowser.bidBrowser.SetRowFilterEvent += new BidBrowserModify2.ListOfObjectsEventHandler(sortFilterController.SetRowFilter);
                }
                if (elementBrowser._bem != null)
                {
                    // The grid selection handler is attached only when the browser manager exists,
                    // because the handler works through it.
                    this.elementBrowser.BidBrowser.dataGridView.SelectionChanged += new System.EventHandler(dataGridView_SelectionChanged);
                }
            }

            // True means the form is ready; false, returned above, means the browser Init refused
            // the data.
            return true;
        }

        /// <summary>
        /// Follows grid selection in the model when the dynamic section box is checked and the
        /// browser manager has finished loading and deleting. Any exception is swallowed, so a
        /// failure here never reaches the user.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.elementBrowser._bem != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked && this.elementBrowser._bem._deleteCompleted && this.elementBrowser._bem._isLoaded)
                {
                    List<Element> selection = this.elementBrowser.GetSelectedElements();

                    // Selections made while the tree view has focus are ignored here, and the
                    // loaded/deleted flags are checked again after the selection is read.
                    if (selection != null && selection.Count > 0 && !this.elementBrowser.BidBrowser.TreeView.Focused && this.elementBrowser._bem._deleteCompleted && this.elementBrowser._bem._isLoaded)
                    {

                        Element element = selection[0];
                        Document document = this.elementBrowser.commandData.Application.ActiveUIDocument.Document;
                        // For a linked first element, an extra linked highlight runs before the
                        // normal selection handling; only the first selected element and row are
                        // looked at.
                        if (ElementInfoCS.IsElementLinked(element, document))
                        {
                            try
                            {
                                // The row's OpeningInfo cell holds the ids of the opening, the
                                // link instance and the form instance; any failure in this block
                                // skips only the linked highlight.
                                OpeningInfo info = this.elementBrowser.GetSelectedRows()[0].Cells["OpeningInfo"].Value as OpeningInfo;
                                if (info != null)
                                {
                                    //OPENING
                                    Element opening = ElementInfoCS.GetElement(document, info.openingUID);
                                    //GET LINKED INSTANCE
                                    Instance linkedInstance = ElementInfoCS.GetElement(document, info.linkedInstancesUID) as Instance;
                                    string linkInstanceUID = null;
                                    if (linkedInstance != null)
                                    {
                                        linkInstanceUID = linkedInstance.UniqueId;
                                    }
                                    //GET LINKED DOCUMENT
                                    LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(this.elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, linkInstanceUID);
                                    // When the link's document is found, the form instance id is
                                    // looked up there; otherwise the lookup stays in the active
                                    // document.
                                    if (ldi != null)
                                    {
                                        document = ldi.document;
                                    }
                                    //GET LINKED ROUND FORM
                                    FamilyInstance formInstance = ElementInfoCS.GetElement(document, info.formOpeningFromUID) as FamilyInstance;
                                    // The form instance location is read in the linked model's
                                    // coordinates and mapped through the link instance transform
                                    // into host coordinates; a null link instance throws here and
                                    // the catch skips the linked highlight.
                                    XYZ point = MyGeometry.GetLocationPointPoint(formInstance);
                                    XYZ pointTransformed = linkedInstance.GetTransform().OfPoint(point);

                                    Element linkedElement = null;

                                    try
                                    {
                                        // The host element comes from the first related row's
                                        // "AGAElementHid" column; if there is no row or the cast
                                        // fails, linkedElement stays null and the highlight runs
                                        // without it.
                                        ElementInfoCS hostInfo = (ElementInfoCS)this.elementBrowser.BidBrowser.GetRelatedRows(info.openingUID, this.elementBrowser.BidBrowser._dataTable)[0]["AGAElementHid"];
                                        linkedElement = hostInfo.Element;
                                    }
                                    catch
                                    {
                                    }
                                    this.elementBrowser._bem._bidBrowser_ElementAfterSelectCutOpeningLinked(element, linkedElement, pointTransformed, null);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Runs for every valid selection, linked or not, including after the
                        // linked block has failed.
                        this.elementBrowser._bem._bidBrowser_ElementAfterSelect(selection);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Callback signature used by the openings controllers: runs the stored refresh action with
        /// true, then rebuilds the browser tree. Errors are swallowed and the result is always
        /// true.
        /// </summary>
        public bool RefreshCutOpeningStructuralData(string fileName)
        {
            try
            {
                if (RefreshChangesCutOpening != null)
                {
                    RefreshChangesCutOpening.Invoke(true);
                }
                this.elementBrowser.bidBrowser.UpdateTree();
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Turns the selected filter's group names into ElementFieldGroups flags, starting from
        /// Common. Example: Groups ["Host", "Costs"] gives Common | Host | Cost. With getAllGroups
        /// true, any non-empty group list gives all six flags. It also re-initializes
        /// FormController, when set, with this file as a side effect.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 modify2Controller = null;

            if (FormController == null)
            {
                modify2Controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                modify2Controller = FormController;
                modify2Controller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            // Default parameters reach the controller before GetFilter, so the filter they produce
            // can include them.
            if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
            {
                modify2Controller.FormDefaultParameters = this.FormDefaultParameters;
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            modify2Controller.GetFilter(out elementFilter, out elementFilterSelected);
            // Common is the starting value, so it is always part of the result unless the
            // field-based fallback below replaces the whole value.
            ElementInfoCS.ElementFieldGroups agregattedGroups = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                if (elementFilterSelected != null)
                {
                    foreach (string group in elementFilterSelected.Groups)
                    {
                        // getAllGroups only acts inside the loop, so an empty Groups list returns
                        // Common alone even when getAllGroups is true.
                        if (group == "Architectural" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Architectural;
                        }
                        if (group == "Common")
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Common;
                        }
                        if (group == "Host" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Host;
                        }
                        if (group == "Mechanical" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
                        }
                        if (group == "Costs" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Cost;
                        }
                        if (group == "Assembly" || getAllGroups)
                        {
                            agregattedGroups = agregattedGroups | ElementInfoCS.ElementFieldGroups.Assembly;
                        }
                    }
                    // With no groups but some fields, the groups are derived from the fields, and
                    // that result replaces the accumulated value instead of being combined with
                    // it.
                    if (elementFilterSelected.Groups.Count == 0 && elementFilterSelected.Fields.Count != 0)
                    {
                        agregattedGroups = GroupUtils.GetAgregattedGroupsFromFields(elementFilterSelected, elementFilter);
                    }
                }
            }
            catch
            {
            }
            // On an exception the flags gathered so far are returned, which is at least Common.
            return agregattedGroups;
        }

        ///<summary>
        ///Dissable The PickCategories Button
        ///</summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            // With destrouButton false the button stays visible but disabled; with true it is
            // disposed, and exceptions from Dispose are ignored; if the button is null, nothing
            // happens.
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else
            {
                if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
                {
                    try
                    {
                        this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// State is restored in Shown rather than Load so the controls are already laid out and
        /// visible.
        /// </summary>
        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (this.RestoreState)
            {
                this.elementBrowser.RestoreFormState();
            }
        }

        /// <summary>
        /// AdjustViewMode skips the saved position and the sort filter, so a form reopened for view
        /// adjustment does not reset them.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, System.EventArgs e)
        {
            if (!AdjustViewMode)
            {
                this.SetPosition();
                this.WindowState = FormWindowState.Normal;

                if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
        }

        /// <summary>
        /// Example: a form closed at (250, 80) with size 900×400 reopens there with the saved
        /// splitter distance; before any close, locationX is 0 and the form opens at (100, 100)
        /// with its designer size. A form closed exactly at X = 0 is treated the same as no saved
        /// position.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
                try
                {
                    // The splitter can reject a distance that does not fit the new size; the
                    // failure is ignored and the default stays.
                    this.elementBrowser.bidBrowser.splitContainer1.SplitterDistance = splitterDistance;
                }
                catch
                {
                }
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When minimized, Bounds describes the minimized window, so RestoreBounds is stored
            // instead to reopen at the normal size and place.
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
            try
            {
                splitterDistance = this.elementBrowser.bidBrowser.splitContainer1.SplitterDistance;
            }
            catch
            {
            }
            // The dynamic section box choice is remembered for the session only when the user
            // confirmed with OK.
            if (this.elementBrowser != null && this.elementBrowser._bem != null && this.elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.DialogResult == DialogResult.OK)
            {
                ElementBrowserModify2.dynamicCheckboxCheckedSessionVar = this.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked;
            }

            //Set Dependence
            try
            {
                // Stores the tree dependence setting for the session whenever its checkbox exists,
                // whatever the dialog result.
                if (this.elementBrowser != null && this.elementBrowser.bidBrowser != null && this.elementBrowser.bidBrowser.CheckBoxInverseTreeDependence != null)
                {
                    this.elementBrowser.bidBrowser.SetClashDepenedenceSessionValue();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets the browser handle the cancel before the result is set and the form closes.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.elementBrowser.ButtonCancelClicked();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Modeless forms stay open and only reload data. Modal forms set ExitCode so the caller
        /// can adjust the view and reopen; closing this way leaves DialogResult unset, so
        /// ShowDialog returns Cancel.
        /// </summary>
        public void buttonAdjustView_Click(object sender, System.EventArgs e)
        {
            if (!this.Modal)
            {
                this.elementBrowser.RefreshDataHEAVY(false);
            }
            else
            {
                this.ExitCode = FormExitCodes.AdjustView;
                if (MinimizeFormOnAdjustView)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// OK does no work of its own; closing with DialogResult.OK lets FormClosing save the
        /// session values that depend on OK.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Reloads the browser data after a close: partial loads refresh from the sort filter,
        /// other load modes reload the configuration, and then the saved sort filter is applied
        /// again. Exceptions are logged, not rethrown.
        /// </summary>
        public void CloseDataRefresh()
        {
            try
            {
                if (elementBrowser.LoadOptions == Modify2LoadOptions.Partial)
                {
                    this.elementBrowser.RefreshAllDataFromSortFilter();
                }
                else
                {
                    this.elementBrowser.RefreshConfiguration();
                }
                if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" CloseDataRefresh()  ", e);
            }
        }

        /// <summary>
        /// Ignores the help event arguments and opens the same application help every time.
        /// </summary>
        public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            Tallenex.Revit.LorroZo.Utilities.ConfigAppDomain.ShowHelp();
        }



        /// <summary>
        /// MODLESS
        /// </summary>
        public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {
            // Get categories of the selected elements
            List<ElementInfoCS> elements = new List<ElementInfoCS>();
            // Modeless version of the selection-driven ShowDialog: it checks categories, picks a
            // parameter file, collects every matching element in all documents and ends in
            // ShowDialog2Modless, returning false where the modal version returns Cancel.
            HashSet<ElementId> categories = new HashSet<ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element != null && element.Category != null)
                {
                    categories.Add(element.Category.Id);
                    ElementInfoCS eics = new ElementInfoCS(element, true);
                    selectedElements.Add(eics);
                }
            }


            // Get all documents (project and links)
            List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string categorySelectedParameterXmlFile = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                categorySelectedParameterXmlFile = CategorySelectedParameterXmlFile;
            }

            if (!CheckCategories(categories))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }

            // get categories configurations
            if (this.FormController == null)
            {
                // Without FormController, a passed file is used only when the selection falls into
                // exactly one category and is empty; with several categories "sp_Default.xml" is
                // always used, whatever was passed in.
                if (categories.Count == 1)
                {
                    foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        categorySelectedParameterXmlFile = "sp_" + element.Category.Name + ".xml";
                        this.selectedCategoriesName = element.Category.Name;
                        break;
                    }
                }
                else
                {
                    categorySelectedParameterXmlFile = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string error = null;
                if (string.IsNullOrEmpty(categorySelectedParameterXmlFile))
                {
                    categorySelectedParameterXmlFile = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements, out this.selectedCategoriesName, out error, commandData, CategoryIds);
                }
                if (categorySelectedParameterXmlFile == null)
                {
                    if (error != null)
                    {
                        Utilities.Utilities.ShowText(error);
                    }
                    return false;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(categories);
                }
            }

            // get group fields
            if (this.selectedCategoriesName == null)
            {
                this.selectedCategoriesName = "";
            }

            ElementInfoCS.ElementFieldGroups agregattedGroups = this.GetAgregattedGroups(categorySelectedParameterXmlFile);

            ElementInfoControlerModify2 modify2Controller = null;

            if (FormController == null)
            {
                modify2Controller = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                modify2Controller = FormController;
                modify2Controller.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            modify2Controller.GetFilter(out elementFilter, out elementFilterSelected);

            foreach (ElementId cid in categories)
            {
                foreach (Document document in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    foreach (Element element in collector.OfCategoryId(cid).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementInfo = new ElementInfoCS(element, false);
                        elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, agregattedGroups);
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }
                        elements.Add(elementInfo);
                    }
                }
            }

            this.elementBrowser.SetSelectedCategories(allDocuments, categories);
            // Unlike the modal version, any element lists held by the multi-configuration
            // controller are not swapped in before the browser is initialized.
            return ShowDialog2Modless(commandData, allDocuments, elements, selectedElements, categorySelectedParameterXmlFile);
        }




        ///<summary>
        ///LoadOptions
        ///</summary>
        public void SetLoadOptions(Modify2LoadOptions loadOptions)
        {
            // Keeps the form and the browser in step; CloseDataRefresh reads the browser's copy.
            this.LoadOptions = loadOptions;
            this.elementBrowser.LoadOptions = loadOptions;
        }

        /// <summary>
        /// Shared second half of the modal selection path: shows progress, gives the browser the
        /// library location and a controller, runs Init with the prepared lists, sets the caption,
        /// attaches the controllers, loads schedulable fields when asked, and then shows the form
        /// modally. A failed Init returns Cancel without showing it.
        /// </summary>
        public DialogResult ShowDialog2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            this.elementBrowser.Init(categorySelectedParametersXmlFile);
            this.elementBrowser.BidLibraryLocation = this.BidLibraryLocation;
            if (FormController == null)
            {
                // This controller constructor takes a third argument, passed as null, unlike the
                // two-argument form used elsewhere.
                this.elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }
            
            // The last argument is false here and true in ShowDialog2Modless; a false result hides
            // progress and cancels.
            if (this.elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds,true, out this.selectedCategoriesName, false) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            // The global default category name is never appended, so a default configuration keeps
            // the plain caption.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName) && selectedCategoriesName != GlobalConstantsBid.Default_Global)
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;

            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
            }

            if (CheckForScheduleColumns && elementBrowser.SelectedCategories != null)
            {
                // With several categories, the fields are asked for with InvalidElementId instead
                // of a single category's id; with one category, that category's id is used.
                if (elementBrowser.SelectedCategories.Count > 1)
                {
                    elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                }
                else
                {
                    elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, elementBrowser.SelectedCategories.First().Id);
                }
            }
            return this.ShowDialog();
        }

        /// <summary>
        /// Same steps as ShowDialog2 without the library location or the default-name caption
        /// check, passing true as the last Init argument and returning true instead of showing the
        /// form, so the caller can open it modelessly.
        /// </summary>
        public bool ShowDialog2Modless(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Progress.Show("Processing Data", true);
            Progress.ProgressMargue();

            this.commandData = commandData;

            this.elementBrowser.Init(categorySelectedParametersXmlFile);

            if (FormController == null)
            {
                this.elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                this.elementBrowser.controler = FormController;
                ElementInfoControlerModify2 eicontroller = this.elementBrowser.controler as ElementInfoControlerModify2;
                if (eicontroller != null)
                {
                    eicontroller.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // A false result hides progress and returns false, so the caller knows not to show the
            // form.
            if (this.elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, out this.selectedCategoriesName, true) == false)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = this.Text + this.formCaptionSeparator + selectedCategoriesName;
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            {
                IModifyElementsController2 mec2 = this.elementBrowser.controler as IModifyElementsController2;
                if (mec2 != null)
                {
                    mec2.InitController(ref this.elementBrowser);
                }

                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.InitController(ref this.elementBrowser, true);
                }
            }

            if (CheckForScheduleColumns && elementBrowser.SelectedCategories != null)
            {
                if (elementBrowser.SelectedCategories.Count > 1)
                {
                    elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                }
                else
                {
                    elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(commandData.Application.ActiveUIDocument.Document, elementBrowser.SelectedCategories.First().Id);
                }
            }
            // The form is ready and not yet shown; showing it modelessly is left to the caller.
            return true;
        }

        /// <summary>
        /// Adds or removes the schedule cell colouring, then repaints the grid so the change shows
        /// at once. Errors are ignored.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
            try
            {
                if (isChecked)
                {
                    this.elementBrowser.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.elementBrowser.DataGridView_CellFormattingSchedule);
                }
                else
                {
                    // Delegate removal matches by target and method, so this new delegate removes
                    // the one added earlier; calling with true twice subscribes it twice.
                    this.elementBrowser.CellFormatting -= new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.elementBrowser.DataGridView_CellFormattingSchedule);
                }
                // Refresh repaints the grid, which raises CellFormatting again so the colouring
                // change shows without reloading data.
                this.elementBrowser.bidBrowser.DataGridView.Refresh();
            }
            catch
            {
            }
        }
    }
}
