/*
 * Shows Revit elements of the selected categories in an embedded element browser so they can be
 * reviewed and edited, and reports back how the dialog was closed. Each entry point follows the
 * same path: gather categories and preselected elements, check them against CategoryIds, choose a
 * parameter XML file name, give the browser a controller, initialise the browser, append the
 * category name to the caption, then either show the form modally or return so the caller can show
 * it modelessly. FormController and FormMultiConfigurationController are set by the caller
 * beforehand and, when present, replace the controllers built here. Window bounds live in static
 * fields, so each new instance reopens where the previous one closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Tallenex.Gui.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LE.Extentions.BID.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
	/// <summary>
	/// Dialog to browse and modify elements by category.
	/// </summary>
	public partial class InsertElements_00 : System.Windows.Forms.Form, F1Help, IExitCodes
	{

		/// <summary>
		/// SelectedCategoriesChanged searches the caption for the first occurrence of this text and
		/// treats everything after it as the category suffix.
		/// </summary>
		private string formCaptionSeparator = " - "; //used to keep the text of caption
		private ToolStripMenuItem menuItemUpdateRoomSpace;
		private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
		private string _initialDirectory = string.Empty;
		private string _initialFile = string.Empty;
		private bool collectAssemblyCategories = false;
		/// <summary>
		/// These four static values are shared by every instance of the form. They are written on
		/// each close and read on each load, and an X of 0 means that no position has been saved
		/// yet.
		/// </summary>
		private static int locationX = 0;
    private static int locationY = 0;
    private static int height = 0;
    private static int width = 0;
    /// <summary>
    /// Set by SetCommandData and by every show method. CloseDataRefresh uses it to push the grid's
    /// elements into the Revit selection, so one of those calls must run before it.
    /// </summary>
    private Autodesk.Revit.UI.ExternalCommandData commandData = null;

    /// <summary>
    /// Passed by ref to the controller and to the browser, which may change it. It is forced to ""
    /// before use and then appended to the caption when it is not blank.
    /// </summary>
    private string selectedCategoriesName = null;
    public bool _createAdditionalMenuForDataReader;
		private bool _createUpdateRoomSpaceMenuItem;
		/// <summary>
		/// When null, CheckCategories accepts every category. Otherwise each category being shown
		/// must appear in this set, compared by integer id. The same set is passed to the browser's
		/// Init methods.
		/// </summary>
		public HashSet<int> CategoryIds = null;
		public bool insertion = true;
		/// <summary>
		/// When true, Adjust View minimises the form instead of closing it, so the dialog stays
		/// alive while the user works in the model.
		/// </summary>
		public bool MinimizeFormOnAdjustView = false;
		/// <summary>
		/// Checked on every activation, including each time focus comes back from the Revit window.
		/// </summary>
		public bool RefreshActiveViewAfterFormIsActivated = false;
		public string LibraryLocation = null;
		//to connect form with fopen controler with FormController properties
		public ElementInfoControlerModify2 FormController = null;
		/// <summary>
		/// When it already holds AllElements, ShowDialog shows its cached lists instead of the
		/// elements collected from the model. The openings entry points create one when it is null.
		/// </summary>
		public MultiConfigurationController2 FormMultiConfigurationController = null;
		/// <summary>
		/// this Defaul parameters is loaded with new configuration PPD-1698
		/// </summary>
		List<ParameterInfo> FormDefaultParameters = null;
		/// <summary>
		/// Only Adjust View and CloseDataRefresh change this value. Cancel and OK leave it as it
		/// was, so callers need DialogResult as well to tell those two apart.
		/// </summary>
		public FormExitCodes ExitCode = FormExitCodes.Ok;



		/// <summary>
		/// Read once, in the Shown handler, after Load has positioned the window.
		/// </summary>
		public bool RestoreState;

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);

			if (this.RefreshActiveViewAfterFormIsActivated)
			{
				// This re-selects the browser's elements in the project each time the form regains
				// focus, so the Revit selection follows the dialog while it is open.
				elementBrowser._bem.SelectElementsInProject(true);
			}
    }

    public InsertElements_00()
    {
      // The layout must exist before localisation and event wiring, because both reach into
      // controls created here.
      InitializeComponent();

      if (!this.DesignMode)
      {
        Localization.SetControlsText(this);
        // The browser sends the new category text as the sender, so the handler casts the sender
        // to string.
        elementBrowser.SelectedCategoriesChanged += new EventHandler(this.SelectedCategoriesChanged);
        elementBrowser.bidBrowser.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(cmGrid_Opening);
      }
    }

    /// <summary>
    /// this Defaul parameters is loaded with new configuration PPD-1698
    /// </summary>
    public InsertElements_00(List<ParameterInfo> defaultParameters) : this()
    {
      // A null or empty list leaves the field null, so GetAgregattedGroups does not pass any
      // default parameters on to the controller.
      if (defaultParameters != null && defaultParameters.Count > 0)
      {
        this.FormDefaultParameters = defaultParameters;
      }
    }

    void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    public InsertElements_00(bool createAdditionMenu) : this()
    {
      _createAdditionalMenuForDataReader = createAdditionMenu;
    }

    /// <summary>
    /// This chains through the bool constructor to the parameterless one, so InitializeComponent
    /// and the event wiring run exactly once.
    /// </summary>
    public InsertElements_00(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile) : this(createAdditionMenu)
    {
      _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
      _initialDirectory = initialDirectory;
      _initialFile = initialFile;
    }

    /// <summary>
    /// Rewrites the caption suffix from the category text in the sender. For the caption "Edit -
    /// Walls": the sender "Doors" gives "Edit - Doors", and an empty sender gives "Edit". For
    /// "Edit" with no separator, "Doors" gives "Edit - Doors", while an empty or null sender gives
    /// "Edit - ". A sender that is not a string throws at the cast and the catch leaves the caption
    /// unchanged.
    /// </summary>
    public void SelectedCategoriesChanged(object sender, EventArgs e)
    {
      try
      {
        string selectedCategories = (string)sender;
        int index = this.Text.IndexOf(formCaptionSeparator);
        if (index != -1)
        {
          if (!string.IsNullOrWhiteSpace(selectedCategories))
          {
            this.Text = this.Text.Substring(0, index) + formCaptionSeparator + selectedCategories;
          }
          else
          {
            this.Text = this.Text.Substring(0, index);
          }
        }
        else
        {
          this.Text = this.Text + formCaptionSeparator + selectedCategories;
        }

      }
      catch { /*do nothing*/ }
    }

    public void SetCommandData(ExternalCommandData commandData)
    {
      this.commandData = commandData;
    }
    /// <summary>
    /// Fills the browser's type list for the walls built-in category only, with an empty element
    /// list. The local set declared here, not the CategoryIds field, is the one handed to
    /// InitTypes.
    /// </summary>
    public DialogResult ShowDialog(ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
    {
      List<ElementInfoCS> elements = new List<ElementInfoCS>();
      List<Document> linkDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

      HashSet<int> CategoryIds;
      CategoryIds = new HashSet<int>() { (int)(BuiltInCategory.OST_Walls) };

      elementBrowser.InitTypes(commandData, linkDocuments, elements, CategoryIds);
      return this.ShowDialog();
    }
    /// <summary>
    /// Modal entry point driven by the current Revit selection. It returns Cancel when a category
    /// is rejected, when the controller finds no file name, or when the browser fails to
    /// initialise, and otherwise returns the dialog's own result.
    /// </summary>
    public DialogResult ShowDialog(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
    {
      List<ElementInfoCS> elements = new List<ElementInfoCS>();
      HashSet<ElementId> categories = new HashSet<ElementId>();
      var elementInMemmory = new HashSet<ElementInfoCS>();
      // Every selected element that has a category adds that category and becomes one of the
      // preselected entries. Elements without a category are dropped here and are not shown.
      foreach (var item in commandData.Application.ActiveUIDocument.Selection.Elements)
      {
        Element ele = item as Element;
        if (ele != null && ele.Category != null)
        {
          categories.Add(ele.Category.Id);
          elementInMemmory.Add(new ElementInfoCS(ele, true));
        }
      }
      List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);
      string CategorySelectedParameterXmlFile2 = string.Empty;
      if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
      {
        CategorySelectedParameterXmlFile2 = CategorySelectedParameterXmlFile;
      }

      // This check runs before any file is chosen. An empty selection yields no categories and
      // passes, which later leads to "sp_Default.xml" with an empty element list.
      if (!CheckCategories(categories))
      {
        Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
        return DialogResult.Cancel;
      }

      if (FormController == null)
      {
        // Without a controller, both branches overwrite the file name, so a name passed by the
        // caller is not used here. For example, a selection of walls named "Walls" gives
        // "sp_Walls.xml", and later "grouping_sp_Walls.xml" as the grouping key.
        if (categories.Count == 1)
        {
          // Only the first selected element with a category is read; with one category all of them
          // share the same category name.
          foreach (Element item in commandData.Application.ActiveUIDocument.Selection.Elements)
          {
            if (item == null || item.Category == null)
              continue;
            CategorySelectedParameterXmlFile2 = "sp_" + item.Category.Name + ".xml";
            selectedCategoriesName = item.Category.Name;
            break;
          }
        }
        else
        {
          CategorySelectedParameterXmlFile2 = "sp_Default.xml";
          this.selectedCategoriesName = "";
        }

      }
      else
      {
        // The controller is only asked for a file name when the caller passed none. A null answer
        // cancels the dialog and shows the controller's message when it supplies one.
        string errorMessageCategory = null;
        if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile2))
          CategorySelectedParameterXmlFile2 = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements,
                                                                                                      ref selectedCategoriesName, ref errorMessageCategory,
                                                                                                      commandData, CategoryIds);
        if (CategorySelectedParameterXmlFile2 == null)
        {
          if (errorMessageCategory != null)
          {
            Utilities.Utilities.ShowText(errorMessageCategory);
          }
          return DialogResult.Cancel;
        }
        else
        {
          if (this.FormController.DefaultConfiguration != null)
          {
            // The controller's default configuration is told which categories are being shown
            // before any elements are loaded.
            this.FormController.DefaultConfiguration.SetCategoryData(categories);
          }
        }
      }

      if (selectedCategoriesName == null)
        selectedCategoriesName = "";
      // The groups must be known before collecting, because InitalizeFieldsByGroups reads only the
      // fields that belong to them.
      var ag = GetAgregattedGroups(CategorySelectedParameterXmlFile2);
      ElementInfoControlerModify2 fopen;
      if (this.FormController == null)
      {
        fopen = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      else
      {
        fopen = this.FormController;
        fopen.Init("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      fopen.GetFilter(out var ef, out var efSelected);
      // Every instance of each category is read from every document, so 2 categories across 3
      // documents means 6 collector passes. The preselected elements are already wrapped above, so
      // here they get a second wrapper in the full list.
      foreach (ElementId cat in categories)
      {
        foreach (Document document in allDocuments)
        {
          var collector = new FilteredElementCollector(document);
          foreach (Element element in collector.OfCategoryId(cat).WhereElementIsNotElementType())
          {
            ElementInfoCS einfo = new ElementInfoCS(element, false);
            einfo.InitalizeFieldsByGroups(element, allDocuments, false, ag);

            // An element counts as editable only when its document's path name equals the active
            // document's path name. Anything else is marked read-only.
            if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
              einfo.ReadOnly = true;

            elements.Add(einfo);
          }
        }
      }

      // When the multi-configuration controller holds cached elements, the list collected above is
      // replaced and the cached selection is used in place of the Revit selection.
      if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.AllElements != null)
      {
        elements = this.FormMultiConfigurationController.AllElements;
        elementInMemmory = this.FormMultiConfigurationController.SelectedElements;
      }
      DialogResult result = ShowDialog2(commandData, allDocuments, elements, elementInMemmory, CategorySelectedParameterXmlFile2);
      return result;
    }

    /// <summary>
    /// Returns true when CategoryIds is null or the category set is empty. Otherwise it returns
    /// false at the first category missing from CategoryIds. For example, with allowed ids {A, B}
    /// and shown categories {A, C}, it fails on C.
    /// </summary>
    private bool CheckCategories(HashSet<ElementId> categories)
    {
      if (this.CategoryIds == null) return true;

      foreach (ElementId cat in categories)
      {
        bool ckCat = false;
        foreach (int indicatCategoryId in this.CategoryIds)
        {
          if (indicatCategoryId == cat.IntegerValue)
          {
            ckCat = true;
            break;
          }
        }
        if (!ckCat) return false;
      }
      return true;
    }


    /// <summary>
    /// Loads the prepared elements into the browser and shows the form modally. The single-argument
    /// Init runs before the controller is assigned, and the full Init runs after. If the full Init
    /// fails, the progress window is hidden and Cancel is returned without showing the form.
    /// </summary>
    public DialogResult ShowDialog2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
    {
      Progress.Show("Processing Data");
      Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(categorySelectedParametersXmlFile);

      if (this.FormController == null)
      {
        // Without a caller-supplied controller, a new one is keyed by the same "grouping_" plus
        // file name convention that GetAgregattedGroups uses.
        elementBrowser.controler = new Tallenex.Revit.LE.Extentions.Common.Controls.ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);

      }
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }



      if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, false))
      {
        if (Progress.IsShown) Progress.Hide();
        return DialogResult.Cancel;
      }
      // The name is appended rather than replacing an existing suffix, so each successful call on
      // the same instance adds another " - name" to the caption.
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();

      // Both controllers receive the browser only after its Init has succeeded. A controller that
      // does not implement the interface is simply skipped.
      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }
      return this.ShowDialog();

    }


    /// <summary>
    /// Openings ToolForm
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="elementsDictionary"></param>
    /// <param name="elementSpaceDictionary"></param>
    /// <param name="InterferenceRunManager"></param>
    /// <param name="CategorySelectedParameterXmlFile"></param>
    public void ShowDialog(ExternalCommandData commandData, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager, string CategorySelectedParameterXmlFile = "")
    {
      // Entry point for interference data, where each dictionary key comes with a list of related
      // elements. It ends after wiring the controllers and does not call ShowDialog or Show
      // itself. Each early exit returns nothing, so the caller cannot tell a rejected run from a
      // successful one.
      List<ElementInfoCS> elements = new List<ElementInfoCS>();
      HashSet<ElementId> categories = new HashSet<ElementId>();
      var elementInMemmory = new HashSet<ElementInfoCS>();

      // Each key and each of its related elements becomes both a listed element and a preselected
      // one. An exception on one related element skips only that element, while an exception on a
      // key skips that key and the rest of its group.
      foreach (var item in elementsDictionary)
      {
        try
        {
          if (item.Key != null && item.Key.Category != null && item.Key.Category.Id != null)
          {
            categories.Add(item.Key.Category.Id);
            var eInfCS = new ElementInfoCS(item.Key, true);
            elementInMemmory.Add(eInfCS);
            elements.Add(eInfCS);
            if (item.Value != null && item.Value.Count > 0)
            {
              foreach (var element in item.Value)
              {
                try
                {
                  if (element != null && element.Category != null && element.Category.Id != null)
                  {
                    categories.Add(element.Category.Id);
                    var eInfCSS = new ElementInfoCS(element, true);
                    elementInMemmory.Add(eInfCSS);
                    elements.Add(eInfCSS);
                  }
                }
                catch { }

              }
            }
          }
        }
        catch { }


      }


      List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

      string CategorySelectedParameterXmlFile2 = string.Empty;
      if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
      {
        CategorySelectedParameterXmlFile2 = CategorySelectedParameterXmlFile;
      }

      if (!CheckCategories(categories))
      {
        Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
        return;
      }
      // Unlike ShowDialog, "sp_Default.xml" is used here only when the caller passed no file name,
      // so a passed name survives a selection with several categories.
      if (FormController == null)
      {
        // The category name here comes from the dictionary keys, not from the current Revit
        // selection.
        if (categories.Count == 1)
        {
          foreach (var item in elementsDictionary)
          {
            if (item.Key == null || item.Key.Category == null) continue;
            CategorySelectedParameterXmlFile2 = "sp_" + item.Key.Category.Name + ".xml";
            this.selectedCategoriesName = item.Key.Category.Name;
            break;
          }

        }
        else if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile2))
        {
          CategorySelectedParameterXmlFile2 = "sp_Default.xml";
          this.selectedCategoriesName = "";
        }

      }
      else
      {
        // The categories come from the dictionary, but the controller is given the active Revit
        // selection as its elements.
        string errorMessageCategory = null;
        if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile2))
          CategorySelectedParameterXmlFile2 = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements,
                                                                                                      ref selectedCategoriesName, ref errorMessageCategory,
                                                                                                      commandData, CategoryIds);
        if (CategorySelectedParameterXmlFile2 == null)
        {
          if (errorMessageCategory != null)
          {
            Utilities.Utilities.ShowText(errorMessageCategory);
          }
          return;
        }
        else
        {
          if (this.FormController.DefaultConfiguration != null)
          {
            this.FormController.DefaultConfiguration.SetCategoryData(categories);
          }
        }
      }

      if (selectedCategoriesName == null)
        selectedCategoriesName = "";


      //list of elements are loaded in controller and not recalculated
      GetAgregattedGroups(CategorySelectedParameterXmlFile2, true);
      // The groups were already computed with getAllGroups set to true, which also re-initialised
      // FormController, and that result is not kept.
      ElementInfoControlerModify2 fopen;
      if (this.FormController == null)
      {
        fopen = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      else
      {
        fopen = this.FormController;
        fopen.Init("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      fopen.GetFilter(out var ef, out var efSelected);





      Progress.Show("Processing Data");
      Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(CategorySelectedParameterXmlFile2);

      if (this.FormController == null)
      {
        elementBrowser.controler = new Tallenex.Revit.LE.Extentions.Common.Controls.ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);

      }
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }



      // This Init overload also receives the dictionary, the element-to-space map and the
      // interference manager. When it returns false, the progress window is closed and nothing
      // else happens.
      if (!elementBrowser.Init(commandData, elementsDictionary, allDocuments, elements, elementInMemmory, CategoryIds, true, ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager))
      {
        if (Progress.IsShown) Progress.Hide();
        return;
      }
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();
      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }

    }

    /// <summary>
    /// Openings variant that takes rows from a DataTable. Its default controller is
    /// Modify2BidCntroller rather than the element controller, and the browser is filled through
    /// InitOpenings.
    /// </summary>
    public DialogResult ShowDialogOPENINGS(ExternalCommandData commandData, System.Data.DataTable dtEPP, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
    {
      Tallenex.Gui.Forms.Progress.Show("Processing Data");
      Tallenex.Gui.Forms.Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(categorySelectedParametersXmlFile);

      if (this.FormController == null)
      {
        elementBrowser.controler = new Modify2BidCntroller();
      }
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }



      if (!elementBrowser.InitOpenings(commandData, allDocuments, elements, selectedElements, CategoryIds, dtEPP, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, false))
      {
        if (Progress.IsShown) Progress.Hide();
        return DialogResult.Cancel;
      }
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();

      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      // When no multi-configuration controller exists, one is created under a fixed key and a sort
      // and filter handler is subscribed to the browser's row filter event. Because the new
      // controller is stored in the field, a later call on this instance takes the first branch
      // and does not subscribe a second handler.
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }
      else
      {
        this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
        var x = new SortFilterControllerOpenings("BEMC01\\_SFS");
        elementBrowser.bidBrowser.SetRowFilterEvent += x.SetRowFilter;
      }

      return this.ShowDialog();

    }

    /// <summary>
    /// this funciton will build the form based on Opeinings in MEP146 task PPD-1544
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="dTuples"></param>
    /// <param name="allDocuments"></param>
    /// <param name="elements"></param>
    /// <param name="selectedElements"></param>
    /// <param name="categorySelectedParametersXmlFile"></param>
    /// <param name="SelectedLinkedDocumentInformationData"></param>
    /// <param name="allOpenings"></param>
    /// <returns></returns>
    public DialogResult ShowDialogOPENINGS2(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
    {
      // Same sequence as ShowDialogOPENINGS, but the rows arrive as element and DataRow pairs, and
      // the list of all openings is passed to InitOpenings2.
      Tallenex.Gui.Forms.Progress.Show("Processing Data");
      Tallenex.Gui.Forms.Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(categorySelectedParametersXmlFile);

      if (this.FormController == null)
        elementBrowser.controler = new Modify2BidCntroller();
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }



      if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings))
      {
        if (Progress.IsShown) Progress.Hide();
        return DialogResult.Cancel;
      }
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();

      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }
      else
      {
        this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
        var x = new SortFilterControllerOpenings("BEMC01\\_SFS");
        elementBrowser.bidBrowser.SetRowFilterEvent += x.SetRowFilter;
      }

      return this.ShowDialog();

    }


    /// <summary>
    /// Prepares the same form as ShowDialogOPENINGS2 but does not show it. It returns true when the
    /// browser initialised, so the caller can show it modelessly. The default controller here is
    /// Modify2CommonCommandsForInterference.
    /// </summary>
    public bool ShowDialogOPENINGS2MODLESS(ExternalCommandData commandData, List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings)
    {
      Tallenex.Gui.Forms.Progress.Show("Processing Data");
      Tallenex.Gui.Forms.Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(categorySelectedParametersXmlFile);

      if (this.FormController == null)
        elementBrowser.controler = new Modify2CommonCommandsForInterference();
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }



      if (!elementBrowser.InitOpenings2(commandData, allDocuments, elements, selectedElements, CategoryIds, dTuples, ref selectedCategoriesName, SelectedLinkedDocumentInformationData, allOpenings))
      {
        if (Progress.IsShown) Progress.Hide();
        return false;
      }
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();

      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }
      else
      {
        this.FormMultiConfigurationController = new MultiConfigurationController2("BEMC01");
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
        var x = new SortFilterControllerOpenings("BEMC01\\_SFS");
        elementBrowser.bidBrowser.SetRowFilterEvent += x.SetRowFilter;
      }

      return true;

    }



    /// <summary>
    /// Combines the group names chosen in the controller's filter into flags, starting from Common.
    /// For example, groups ["Host", "Costs"] give Common | Host | Cost. With getAllGroups true, one
    /// group entry is enough to add every flag, but zero entries add none. Names are matched
    /// case-sensitively. As a side effect, FormController is re-initialised and receives the
    /// default parameters.
    /// </summary>
    public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
    {
      ElementInfoControlerModify2 fopen = null;
      if (this.FormController == null)
      {
        fopen = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);

      }
      else
      {
        fopen = this.FormController;
        fopen.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }


      if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0) //PPD-1698
      {
        fopen.FormDefaultParameters = this.FormDefaultParameters;
      }
      fopen.GetFilter(out var ef, out var efSelected);
      var ag = ElementInfoCS.ElementFieldGroups.Common;
      try
      {
        if (efSelected != null)
        {
          foreach (string g in efSelected.Groups)
          {
            if (g == "Architectural" || getAllGroups)
              ag = ag | ElementInfoCS.ElementFieldGroups.Architectural;
            if (g == "Common")
              ag = ag | ElementInfoCS.ElementFieldGroups.Common;
            if (g == "Host" || getAllGroups)
              ag = ag | ElementInfoCS.ElementFieldGroups.Host;
            if (g == "Mechanical" || getAllGroups)
              ag = ag | ElementInfoCS.ElementFieldGroups.Mechanical;
            if (g == "Costs" || getAllGroups)
              ag = ag | ElementInfoCS.ElementFieldGroups.Cost;
            if (g == "Assembly" || getAllGroups)
              ag = ag | ElementInfoCS.ElementFieldGroups.Assembly;
          }
          // With no groups but some selected fields, the groups derived from those fields replace
          // the running value, including the Common flag set above. With both lists empty, the
          // result stays Common alone.
          if (efSelected.Groups.Count == 0 && efSelected.Fields.Count != 0)
          {
            ag = GroupUtils.GetAgregattedGroupsFromFields(efSelected, ef);
          }
        }
      }
      catch { /*do nothing*/ }
      return ag;
    }

    /// <summary>
    /// When false, the button is made visible but disabled. When true, the button is disposed. When
    /// the button is null, nothing happens in either case.
    /// </summary>
    public void DissablePickCategoriesButton(bool destrouButton = false)
    {
      if (elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
      {
        elementBrowser.bidBrowser.GenericButton1.Visible = true;
        elementBrowser.bidBrowser.GenericButton1.Enabled = false;
      }
      else if (elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
      {
        try
        {
          elementBrowser.bidBrowser.GenericButton1.Dispose();
        }
        catch { /*do nothing*/ }
      }
    }
    /// <summary>
    /// Runs after Load, so the browser restores its own state once the window already has its saved
    /// position.
    /// </summary>
    private void MODIFY2_TEST_Shown(object sender, EventArgs e)
    {
      if (RestoreState)
      {
        elementBrowser.RestoreFormState();
      }
    }


    private void MODIFY2_TEST_Load(object sender, EventArgs e)
    {
      SetPosition();


      // The window is forced back to normal, so the form never opens minimised.
      this.WindowState = FormWindowState.Normal;
      if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.SortFilterController != null)
      {
        this.FormMultiConfigurationController.SetSortFilter();
      }
    }

    /// <summary>
    /// An X of 0 counts as no saved position. A window last closed at the left screen edge
    /// therefore reopens at (100, 100) with the layout's default size instead of its saved size.
    /// </summary>
    private void SetPosition()
    {
      if (locationX != 0)
      {
        this.Location = new System.Drawing.Point(locationX, locationY);
        this.Size = new Size(width, height);
      }
      else
      {
        this.Location = new System.Drawing.Point(100, 100);
      }
    }

    private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Saved on every close, including Cancel and Adjust View. When the form is minimised the
      // bounds it had before minimising are saved.
      System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;
      locationX = bounds.X;
      locationY = bounds.Y;
      height = bounds.Height;
      width = bounds.Width;
    }

    /// <summary>
    /// The browser is notified before the result is set and the form closed. ExitCode is not
    /// changed here.
    /// </summary>
    private void buttonCancel_Click(object sender, EventArgs e)
    {
      elementBrowser.ButtonCancelClicked();
      DialogResult = DialogResult.Cancel;
      Close();
    }
    /// <summary>
    /// Both paths set ExitCode to AdjustView. When minimising, the form stays open, so the code is
    /// still AdjustView on a later close unless something else changes it.
    /// </summary>
    private void buttonAdjustView_Click(object sender, EventArgs e)
    {
      ExitCode = FormExitCodes.AdjustView;

      if (!MinimizeFormOnAdjustView)
      {
        Close();
      }
      else
      {
        this.WindowState = FormWindowState.Minimized;
      }
    }
    /// <summary>
    /// Reports OK only through DialogResult. ExitCode keeps its earlier value, which is normally
    /// Ok.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      var eis = elementBrowser.selectedElements;
      foreach (ElementInfoCS eInfo in eis)
      {
        var ein2 = new ElementInfoCS(eInfo.Element, true);
      }

      DialogResult = DialogResult.OK;
      Close();
    }




    /// <summary>
    /// Closes the form with ExitCode set to RefreshData so the caller can reload. When the grid is
    /// empty, it first selects a tree node and pushes that node's elements to the Revit selection.
    /// It also marks the multi-configuration controller for reload with the browser's current
    /// elements. Any exception is logged and the form stays open, with ExitCode unchanged.
    /// </summary>
    public void CloseDataRefresh()
    {
      try
      {
        if (this.elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
        {
          // This requires at least one root node that has at least one child, otherwise the index
          // throws and the catch below handles it.
          this.elementBrowser.bidBrowser.treeView.SelectedNode = this.elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
          var eles = this.elementBrowser.GetGridViewElements();
          SelectionUtils.SelectElements(this.commandData.Application.ActiveUIDocument, eles);
        }
        if (this.FormMultiConfigurationController != null)
        {
          // The browser's full element list is stored before the selection is rebuilt, so the next
          // show uses these elements instead of collecting them from the model again.
          this.FormMultiConfigurationController.IsLoaded = false; //will trigger reload
          this.FormMultiConfigurationController.AllElements = this.elementBrowser.GetAllElements();
          this.FormMultiConfigurationController.InitSelectedElements();
        }
        ExitCode = FormExitCodes.RefreshData;
        Close();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" CloseDataRefresh()  ", ex);
        return;
      }

    }

    /// <summary>
    /// Wired to HelpRequested, so pressing F1 anywhere on the form opens the help.
    /// </summary>
    public void OpenHelp(object sender, HelpEventArgs hlpevent)
    {
      ConfigAppDomain.ShowHelp();
    }




    /// <summary>
    /// Modeless counterpart of ShowDialog, with the same category checks, file choice and element
    /// collection. Unlike ShowDialog, it does not take its lists from
    /// FormMultiConfigurationController. It returns false on every path where ShowDialog would
    /// return Cancel.
    /// </summary>
    public bool ShowDialogModless(ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
    {
      List<ElementInfoCS> elements = new List<ElementInfoCS>();
      HashSet<ElementId> categories = new HashSet<ElementId>();
      var elementInMemmory = new HashSet<ElementInfoCS>();
      foreach (var item in commandData.Application.ActiveUIDocument.Selection.Elements)
      {
        Element ele = item as Element;
        if (ele != null && ele.Category != null)
        {
          categories.Add(ele.Category.Id);
          elementInMemmory.Add(new ElementInfoCS(ele, true));
        }
      }
      List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

      string CategorySelectedParameterXmlFile2 = string.Empty;
      if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
      {
        CategorySelectedParameterXmlFile2 = CategorySelectedParameterXmlFile;
      }

      if (!CheckCategories(categories))
      {
        Utilities.Utilities.ShowText(Localization.GetString("messageCategoriesNotSupported"));
        return false;
      }

      if (FormController == null)
      {
        if (categories.Count == 1)
        {
          foreach (Element item in commandData.Application.ActiveUIDocument.Selection.Elements)
          {
            if (item == null || item.Category == null)
              continue;
            CategorySelectedParameterXmlFile2 = "sp_" + item.Category.Name + ".xml";
            selectedCategoriesName = item.Category.Name;
            break;
          }
        }
        else
        {
          CategorySelectedParameterXmlFile2 = "sp_Default.xml";
          this.selectedCategoriesName = "";
        }

      }
      else
      {
        string errorMessageCategory = null;
        if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile2))
          CategorySelectedParameterXmlFile2 = this.FormController.GetCategorySelectedParameterXmlFile(categories, commandData.Application.ActiveUIDocument.Selection.Elements,
                                                                                                      ref selectedCategoriesName, ref errorMessageCategory,
                                                                                                      commandData, CategoryIds);
        if (CategorySelectedParameterXmlFile2 == null)
        {
          if (errorMessageCategory != null)
          {
            Utilities.Utilities.ShowText(errorMessageCategory);
          }
          return false;
        }
        else
        {
          if (this.FormController.DefaultConfiguration != null)
          {
            this.FormController.DefaultConfiguration.SetCategoryData(categories);
          }
        }
      }

      if (selectedCategoriesName == null)
        selectedCategoriesName = "";

      var ag = GetAgregattedGroups(CategorySelectedParameterXmlFile2);
      ElementInfoControlerModify2 fopen;
      if (this.FormController == null)
      {
        fopen = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      else
      {
        fopen = this.FormController;
        fopen.Init("grouping_" + CategorySelectedParameterXmlFile2, CategorySelectedParameterXmlFile2);
      }
      fopen.GetFilter(out var ef, out var efSelected);
      foreach (ElementId cat in categories)
      {
        foreach (Document document in allDocuments)
        {
          var collector = new FilteredElementCollector(document);
          foreach (Element element in collector.OfCategoryId(cat).WhereElementIsNotElementType())
          {
            ElementInfoCS einfo = new ElementInfoCS(element, false);
            einfo.InitalizeFieldsByGroups(element, allDocuments, false, ag);

            if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
              einfo.ReadOnly = true;

            elements.Add(einfo);
          }
        }
      }
      return ShowDialog2Modless(commandData, allDocuments, elements, elementInMemmory, CategorySelectedParameterXmlFile2);
    }

    /// <summary>
    /// Mirrors ShowDialog2 but passes true as the last Init argument where ShowDialog2 passes
    /// false. It returns true without showing the form, leaving that to the caller.
    /// </summary>
    public bool ShowDialog2Modless(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
    {
      Progress.Show("Processing Data");
      Progress.ProgressMargue();
      this.commandData = commandData;
      elementBrowser.Init(categorySelectedParametersXmlFile);
      if (this.FormController == null)
      {
        elementBrowser.controler = new Tallenex.Revit.LE.Extentions.Common.Controls.ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }
      else
      {
        elementBrowser.controler = this.FormController;
        var f = (elementBrowser.controler as ElementInfoControlerModify2);
        if (f != null)
          f.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
      }

      if (!elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true))
      {
        if (Progress.IsShown) Progress.Hide();
        return false;
      }
      if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
      {
        this.Text = this.Text + formCaptionSeparator + selectedCategoriesName;
      }
      if (Progress.IsShown) Progress.Hide();

      var ccont = (elementBrowser.controler as IModifyElementsController2);
      if (ccont != null)
      {
        ccont.InitController(ref elementBrowser);
      }
      if (this.FormMultiConfigurationController != null)
      {
        this.FormMultiConfigurationController.InitController(ref elementBrowser);
      }
      return true;
    }

  }
}
