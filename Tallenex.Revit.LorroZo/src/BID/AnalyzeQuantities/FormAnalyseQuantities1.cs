/*
 * Hosts an element browser for quantity analysis of the active Revit document in a modal dialog.
 * The three-argument constructor chains to the parameterless one, stores the command data and
 * document, and loads the browser's parameter XML. Before showing, the caller may set
 * FormMultiConfigurationController, ShowSelectCategories and CheckForScheduleColumns, which the
 * list ShowDialog overload and the Load handler read. Load restores the window from static fields
 * that FormClosing overwrites. The Cancel-named button returns DialogResult.OK, while Adjust View
 * only sets ExitCode before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Migrate2013.Schedules;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Category = Autodesk.Revit.DB.Category;
using Form = System.Windows.Forms.Form;

namespace Tallenex.Revit.LorroZo.BID.AnalyzeQuantities
{
    /// <summary>
    /// Browser dialog for quantity analysis. Callers read ExitCode after it closes to tell an
    /// Adjust View request from a plain close.
    /// </summary>
    public class FormAnalyseQuantities1 : Form, IBidBrowserForm, F1Help, IExitCodes
    {
        #region variables

        /// <summary>
        /// Static, so the last position and size carry over to every later instance in the same
        /// process.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;
        private readonly AnalyseQuantities1 _caller;
        /// <summary>
        /// The parameterless constructor leaves this null, so the list ShowDialog overload needs an
        /// instance made by the three-argument constructor.
        /// </summary>
        private readonly ExternalCommandData _commandData;
        private readonly Document _dbDocument;
        /// <summary>
        /// Only buttonAdjustView_Click assigns this, and no close path resets it, so a reused
        /// instance keeps an earlier AdjustView.
        /// </summary>
        public ExitCodes ExitCode;
        /// <summary>
        /// Passed to the row filter by SetRowFilter; it turns true on the first tree selection
        /// after ShowDialog(true).
        /// </summary>
        public bool ClearSelect;
        /// <summary>
        /// Read at Load, in CloseDataRefresh and in the list ShowDialog overload; each use first
        /// checks for null.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Read only at Load, and only when FormMultiConfigurationController is set.
        /// </summary>
        public bool ShowSelectCategories;
        /// <summary>
        /// When true, the list ShowDialog overload loads schedulable fields after the browser and
        /// controllers are initialised.
        /// </summary>
        public bool CheckForScheduleColumns;

        private IContainer components;
        public ElementBrowserAQ1 elementBrowser;
        private TableLayoutPanel tableLayoutPanel4;
        private Button buttonCancel;
        private Button buttonOK;
        private Button buttonAdjustView;
        private TableLayoutPanel tableLayoutPanelOKCancel;

        #endregion

        #region constructors

        /// <summary>
        /// Localisation, help and title wiring are skipped in the designer; InitializeComponent
        /// runs first so elementBrowser exists before handlers are attached to it.
        /// </summary>
        public FormAnalyseQuantities1()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                HelpRequested += OpenHelp;
                buttonCancel.Text = Localization.GetString("buttonOK");
                buttonAdjustView.Text = Localization.GetString("buttonAdjustView");
                // The browser passes the category name as the sender, and
                // SelectedCategoriesChanged uses it for the title.
                elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
            }
        }

        /// <summary>
        /// The sender is the category name, not a control. A non-string sender is swallowed and the
        /// title stays unchanged.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                var categoryName = (string) sender;
                // A null sender casts to a null string and takes the else branch, e.g. an empty
                // selection resets the title to the localised form name alone.
                if (!string.IsNullOrWhiteSpace(categoryName))
                {
                    Text = Localization.GetString(Name) + " - " + categoryName;
                }
                else
                {
                    Text = Localization.GetString(Name);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The parameterless constructor runs first, so localisation and event wiring are already
        /// in place when the browser is initialised here.
        /// </summary>
        public FormAnalyseQuantities1(ExternalCommandData commandData, AnalyseQuantities1 caller,
                                      string selectedParametersXmlFile)
            : this()
        {
            _caller = caller;
            _commandData = commandData;
            _dbDocument = _commandData.Application.ActiveUIDocument.Document;
            elementBrowser.Init(selectedParametersXmlFile);
        }

        #endregion

        #region methods

        /// <summary>
        /// The handler unsubscribes itself, so SetUiData runs only on the first tree selection
        /// after showing. ClearSelect stays false until then.
        /// </summary>
        public DialogResult ShowDialog(bool setUiData)
        {
            if (setUiData)
            {
                // The browser's UI data is collected now and only reapplied later in
                // bidBrowser_TreeAfterSelect.
                elementBrowser.bidBrowser.CollectUiData();
                ClearSelect = false;
                elementBrowser.bidBrowser.TreeAfterSelect += bidBrowser_TreeAfterSelect;
            }
            // Calls the base parameterless ShowDialog, so the browser is not reinitialised and no
            // progress window is shown.
            return ShowDialog();
        }

        private void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            // Unsubscribing before SetUiData keeps the handler from running again, even if
            // SetUiData raises TreeAfterSelect itself.
            elementBrowser.bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
            elementBrowser.bidBrowser.SetUiData();
            ClearSelect = true;
        }

        /// <summary>
        /// Closes with DialogResult.OK and leaves ExitCode unchanged.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // DialogResult is not set, so closing a modal form this way makes ShowDialog return
            // Cancel; callers must check ExitCode to tell it apart.
            ExitCode = ExitCodes.AdjustView;
            Close();
        }

        public void SetRowFilter(TreeNode node)
        {
            // ClearSelect is false until the first tree selection after ShowDialog(true), so
            // filters set before then use false.
            Utilities.Utilities.SetRowFilter(elementBrowser, node, ClearSelect);
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        private void FormAnalyseQuantities1_Load(object sender, EventArgs e)
        {
            // Position is applied at Load, before the form is shown, so a restored size replaces
            // the designer's ClientSize.
            SetPosition();
            // Without a configuration controller, GenericButton1 keeps its designer visibility.
            if (FormMultiConfigurationController != null)
            {
                // The net effect is that GenericButton1 is visible exactly when
                // ShowSelectCategories is true.
                elementBrowser.bidBrowser.GenericButton1.Visible = false;
                if (ShowSelectCategories)
                {
                    elementBrowser.bidBrowser.GenericButton1.Visible = true;
                }
                if (FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
        }

        private void SetPosition()
        {
            // An X of 0 counts as no saved position, so a form last closed at X 0 opens at 100,100
            // with its default size.
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        private void FormAnalyseQuantities1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved on every close, including Adjust View and Cancel, so the next instance in the
            // process opens at this place and size.
            locationX = Location.X;
            locationY = Location.Y;
            height = Height;
            width = Width;
        }

        /// <summary>
        /// The configuration is refreshed first and the saved sort and filter are reapplied on top
        /// of it.
        /// </summary>
        public void CloseDataRefresh()
        {
            elementBrowser.RefreshConfiguration();
            if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
            {
                FormMultiConfigurationController.SetSortFilter();
            }
        }

        public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements,
                                       HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
                                       ElementInfoControler controller)
        {
            // The marquee progress covers browser initialisation and is hidden only once the
            // controllers are set up.
            Progress.Show("Processing Data", true);
            // Shows a marquee rather than a measured bar because initialisation gives no count of
            // steps.
            Progress.ProgressMargue();
            // With no controller supplied, a default one is keyed by the XML file name with a
            // "groupingap_" prefix.
            elementBrowser.controler = controller ?? 
        new ElementInfoControlerModify2("groupingap_" + categorySelectedParametersXmlFile,
                                                    categorySelectedParametersXmlFile, (List<ParameterInfo>) null); 
            // On failure the dialog is never shown, so Load and FormClosing do not run and the
            // saved position stays as it was.
            if (!elementBrowser.Init(_commandData, allDocuments, elements, selectedElements))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            // Only controllers that implement IModifyElementsController2 are initialised against
            // the browser; others are used as set.
            var modifyController = elementBrowser.controler as IModifyElementsController2;
            if (modifyController != null)
            {
                // A ref argument must match the parameter type exactly, so the ElementBrowserAQ1
                // field goes through a local. Any reassignment by the callee stays in that local.
                ElementBrowserModify2 browser = elementBrowser;
                modifyController.InitController(ref browser);
            }
            if (FormMultiConfigurationController != null)
            {
                ElementBrowserModify2 newButtonController = elementBrowser;
                if (newButtonController != null)
                {
                    FormMultiConfigurationController.InitController(ref newButtonController, true);
                }
            }
            // The progress window closes before the schedule field lookup, so that query runs
            // without it.
            if (Progress.IsShown)
            {
                Progress.Hide();
            }
            // Skipped when no categories are selected in the browser, leaving _schedulableFields
            // untouched.
            if (CheckForScheduleColumns && elementBrowser.SelectedCategories != null)
            {
                // Several categories query with InvalidElementId instead of one category id.
                if (elementBrowser.SelectedCategories.Count > 1)
                {
                    // For example two selected categories give a count of 2, so the fields come
                    // from the invalid id rather than either category's id.
                    elementBrowser._schedulableFields =
                        ScheduleManager.GetCategorySchedulableFields(
                            _commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                }
                else
                {
                    elementBrowser._schedulableFields =
                        ScheduleManager.GetCategorySchedulableFields(
                            _commandData.Application.ActiveUIDocument.Document,
                            elementBrowser.SelectedCategories.First().Id);
                }
            }

            // Calls the base ShowDialog, bypassing ShowDialog(bool), so no UI data is collected or
            // reapplied on this path.
            return base.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true; base.Dispose always runs after
            // it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region designer

        /// <summary>
        /// The three buttons are added to tableLayoutPanel4 and then to tableLayoutPanelOKCancel. A
        /// control has one parent, so they end up in the OK/Cancel panel inside the browser's
        /// button row, column 4.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanelOKCancel = new TableLayoutPanel();
            elementBrowser = new ElementBrowserAQ1();
            tableLayoutPanel4 = new TableLayoutPanel();
            buttonCancel = new Button();
            buttonOK = new Button();
            buttonAdjustView = new Button();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanelOKCancel.SuspendLayout();
            SuspendLayout();
            // 
            // elementBrowser
            // 
            elementBrowser.Dock = DockStyle.Fill;
            elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(tableLayoutPanelOKCancel, 4, 0);
            elementBrowser.Location = new System.Drawing.Point(9, 9);
            elementBrowser.Margin = new Padding(0);
            elementBrowser.Name = "elementBrowser";
            elementBrowser.Size = new System.Drawing.Size(824, 376);
            elementBrowser.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            tableLayoutPanel4.AutoSize = true;
            tableLayoutPanel4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel4.ColumnCount = 3;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.Controls.Add(buttonCancel, 2, 0);
            tableLayoutPanel4.Controls.Add(buttonOK, 1, 0);
            tableLayoutPanel4.Controls.Add(buttonAdjustView, 0, 0);
            tableLayoutPanel4.Location = new System.Drawing.Point(572, 353);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new System.Drawing.Size(258, 29);
            tableLayoutPanel4.TabIndex = 5;
            // 
            // tableLayoutPanelOKCancel
            // 
            tableLayoutPanelOKCancel.Anchor = AnchorStyles.Right;
            tableLayoutPanelOKCancel.AutoSize = true;
            tableLayoutPanelOKCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelOKCancel.ColumnCount = 3;
            tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOKCancel.Controls.Add(buttonAdjustView, 0, 0);
            tableLayoutPanelOKCancel.Controls.Add(buttonCancel, 2, 0);
            tableLayoutPanelOKCancel.Controls.Add(buttonOK, 1, 0);
            tableLayoutPanelOKCancel.Location = new System.Drawing.Point(626, 383);
            tableLayoutPanelOKCancel.Name = "tableLayoutPanel4";
            tableLayoutPanelOKCancel.RowCount = 1;
            tableLayoutPanelOKCancel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelOKCancel.Size = new System.Drawing.Size(170, 29);
            tableLayoutPanelOKCancel.TabIndex = 4;
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.Location = new System.Drawing.Point(175, 3);
            buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(80, 23);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOK.Location = new System.Drawing.Point(89, 3);
            buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(80, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Visible = false;
            // 
            // buttonAdjustView
            // 
            buttonAdjustView.AutoSize = true;
            buttonAdjustView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonAdjustView.Location = new System.Drawing.Point(3, 3);
            buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
            buttonAdjustView.Name = "buttonAdjustView";
            buttonAdjustView.Size = new System.Drawing.Size(80, 23);
            buttonAdjustView.TabIndex = 0;
            buttonAdjustView.Text = "Adjust View";
            buttonAdjustView.UseVisualStyleBackColor = true;
            buttonAdjustView.Click += buttonAdjustView_Click;
            // 
            // FormAnalyseQuantities1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(842, 394);
            Controls.Add(tableLayoutPanel4);
            Controls.Add(elementBrowser);
            Name = "FormAnalyseQuantities1";
            ShowIcon = false;
            Text = "Analyse Quantities 1";
            FormClosing += FormAnalyseQuantities1_FormClosing;
            Load += FormAnalyseQuantities1_Load;
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanelOKCancel.ResumeLayout(false);
            tableLayoutPanelOKCancel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Undefined is the default until a button sets a code.
        /// </summary>
        public enum ExitCodes
        {
            Undefined = 0,
            RefreshData = 1,
            /// <summary>
            /// Within this class only AdjustView is ever assigned, by buttonAdjustView_Click.
            /// </summary>
            AdjustView = 2
        }
    }
}
