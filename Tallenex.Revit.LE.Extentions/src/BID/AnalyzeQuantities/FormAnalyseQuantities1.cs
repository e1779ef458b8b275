/*
 * Hosts the quantity analysis dialog around an element browser and an optional multi-configuration
 * controller. The caller builds it with command data, which fixes the active document, then opens
 * it through one of the ShowDialog overloads. The list overload installs the element controller
 * and loads elements behind a progress window, and can fetch schedulable fields before going
 * modal. The bool overload restores browser UI state on the first tree selection. The closing
 * handler stores position and size in static fields that the Load handler reads back, so each
 * later instance in the process reuses the last window placement, and ExitCode tells the caller
 * how the dialog ended.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Xml.Linq;
using Tallenex.Mui;
using Tallenex.Gui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Migrate2013.Schedules;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities
{
    public partial class FormAnalyseQuantities1 : System.Windows.Forms.Form, IBidBrowserForm, F1Help, IExitCodes
    {
        /// <summary>
        /// Static, so the last bounds are shared by all instances. A locationX of 0 counts as
        /// nothing saved in SetPosition.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        #region Variables
        private AnalyseQuantities1 _caller;
        private ExternalCommandData _commandData;
        private Document _dbDocument;
        /// <summary>
        /// Starts as Undefined on each new form. Only the Adjust View button sets it here, to
        /// AdjustView.
        /// </summary>
        public ExitCodes ExitCode;
        #endregion

        #region Enumerations

        public enum ExitCodes
        {
            Undefined = 0,
            RefreshData = 1,
            AdjustView = 2
          
        }
        #endregion

        /// <summary>
        /// False from ShowDialog(true) until the first tree selection. SetRowFilter passes it on to
        /// the shared row filter utility.
        /// </summary>
        public bool ClearSelect;
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Read in Load only when FormMultiConfigurationController is set, to decide whether
        /// GenericButton1 is shown again.
        /// </summary>
        public bool ShowSelectCategories;
        public bool CheckForScheduleColumns;

        public FormAnalyseQuantities1()
        {
            InitializeComponent();
           
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                this.HelpRequested += new HelpEventHandler(OpenHelp);
                buttonCancel.Text = Localization.GetString("buttonOK");
                buttonAdjustView.Text = Localization.GetString("buttonAdjustView");
                elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
            }
        }

        /// <summary>
        /// The sender carries the category text rather than a control. A non-empty string gives the
        /// localized form name followed by " - " and that text, and an empty or whitespace one
        /// gives the bare localized name. If sender is not a string, the cast throws, the catch
        /// swallows it and the title stays as it was.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, System.EventArgs e)
        {
            try
            {
                string str = (string)sender;
                if (!string.IsNullOrWhiteSpace(str))
                {
                    Text = Localization.GetString(Name) + " - " + str;
                }
                else
                {
                    Text = Localization.GetString(Name);
                }
            }
            catch
            {
            }           
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls and localization exist
        /// before the browser is initialised with the parameter file.
        /// </summary>
        public FormAnalyseQuantities1(ExternalCommandData commandData, AnalyseQuantities1 caller, string selectedParametersXmlFile)
            : this()
        {
            _caller = caller;
            _commandData = commandData;
            _dbDocument = _commandData.Application.ActiveUIDocument.Document;
            elementBrowser.Init(selectedParametersXmlFile);
        }

        /// <summary>
        /// With setUiData, the browser's UI data is collected now, and a one-shot handler applies
        /// it when the tree first selects a node. ClearSelect stays false until then.
        /// </summary>
        public DialogResult ShowDialog(bool setUiData)
        {
            if (setUiData)
            {
                elementBrowser.bidBrowser.CollectUiData();
                ClearSelect = false;
                elementBrowser.bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
            }
            return ShowDialog();
        }

        private void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            // Detaching first stops the handler from running on later selections. A new delegate
            // for the same method and instance matches the one added, so the removal works.
            elementBrowser.bidBrowser.TreeAfterSelect -= new EventHandler(bidBrowser_TreeAfterSelect);
            elementBrowser.bidBrowser.SetUiData();
            ClearSelect = true;
        }
        
        #region Events
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            ExitCode = ExitCodes.AdjustView;
            Close();
        }
        #endregion

        public void SetRowFilter(TreeNode node)
        {
            Utilities.Utilities.SetRowFilter(elementBrowser,node,ClearSelect);
        }

        #region F1 Help
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        #endregion F1 Help

        /// <summary>
        /// Position is applied before the configuration controls. GenericButton1 is hidden and
        /// shown again only when ShowSelectCategories is set.
        /// </summary>
        private void FormAnalyseQuantities1_Load(object sender, EventArgs e)
        {

            SetPosition();
           
            if (FormMultiConfigurationController != null)
            {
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

        /// <summary>
        /// Example: after a close at (300, 200) with size 842x394, the next form opens there with
        /// that size. If nothing was stored, or the stored X was 0, it opens at (100, 100) with the
        /// designer size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
                return;
            }
            Location = new System.Drawing.Point(100, 100);
        }

        /// <summary>
        /// Runs on every close, whichever button or exit code ended the dialog.
        /// </summary>
        private void FormAnalyseQuantities1_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = Height;
            width = Width;
        }

        /// <summary>
        /// Reloads the browser configuration, then reapplies the sort filter, but only when a
        /// controller with a sort filter exists.
        /// </summary>
        public void CloseDataRefresh()
        {

            elementBrowser.RefreshConfiguration();

            if(FormMultiConfigurationController !=null && FormMultiConfigurationController.SortFilterController != null)
            {
                 FormMultiConfigurationController.SetSortFilter();
            }
            
        }

        public DialogResult ShowDialog(List<Document> allDocuments,List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, ElementInfoControler controller)
        {
           
            // The progress window stays up while the data loads. It is hidden before the modal
            // dialog opens, and on the early Cancel return.
            Gui.Forms.Progress.Show("Processing Data", true);
            Gui.Forms.Progress.ProgressMargue();

            // Without a given controller, a new one is built from the parameter file name, with
            // "groupingap_" prefixed for its first argument.
            if (controller == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("groupingap_" + categorySelectedParametersXmlFile,
                   categorySelectedParametersXmlFile, null);
            }
            else
            {
                elementBrowser.controler = controller;
            }

            // If loading fails, the method hides the progress window and returns Cancel without
            // showing the dialog.
            if (!elementBrowser.Init(_commandData, allDocuments, elements, selectedElements))
            {
                if (Gui.Forms.Progress.IsShown)
                    Gui.Forms.Progress.Hide();
                return DialogResult.Cancel;
            }

            //edit controller  
            IModifyElementsController2 elController = elementBrowser.controler as IModifyElementsController2;
            // Only controllers that also implement IModifyElementsController2 receive the browser.
            // Other controllers are used as they are.
            if (elController != null)
            {
                ElementBrowserModify2 elB = elementBrowser;
                elController.InitController(ref elB);
            }

            if (FormMultiConfigurationController != null)
            {
                ElementBrowserModify2 elB = elementBrowser;
                if (elB != null)
                {
                    FormMultiConfigurationController.InitController(ref elB, true);
                }
            }

            // Reached only after a successful load, so the progress window is gone before the
            // schedule lookup and the modal dialog.
            if (Gui.Forms.Progress.IsShown)
                Gui.Forms.Progress.Hide();


            if (CheckForScheduleColumns)
            {
                if (this.elementBrowser.SelectedCategories != null)
                {
                    // With more than one category, or none, the schedulable fields are asked for
                    // with InvalidElementId. Exactly one category uses that category's id.
                    if (this.elementBrowser.SelectedCategories.Count != 1)
                    {
                        this.elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(_commandData.Application.ActiveUIDocument.Document, ElementId.InvalidElementId);
                    }
                    else
                    {
                        this.elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(_commandData.Application.ActiveUIDocument.Document, this.elementBrowser.SelectedCategories.First().Id);
                    }
                }
            }
            return ShowDialog();
        }
        
    }
}
