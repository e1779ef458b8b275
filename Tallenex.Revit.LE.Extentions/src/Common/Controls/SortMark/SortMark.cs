/*
 * Runs the sort-mark numbering workflow for one category in the active Revit document. It gathers
 * every element of the category, builds a configuration for the named parameter and checks that
 * the sort-mark parameter exists. It then shows a modal form that lists configuration files copied
 * into the application data folder. Only when the user confirms does it number the target elements
 * with the configuration picked in the form. Every call that ends without the user confirming
 * returns false and changes no element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.MultiConfig;
using Tallenex.Gui.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark
{
  public  class SortMark
  {
    public static bool Sort(Autodesk.Revit.UI.ExternalCommandData commandData, Autodesk.Revit.DB.Category category, 
      string parameterName,
       ref List<Autodesk.Revit.DB.Element> sortElements, string defaultConfigurationPath
      , bool setFormLocationByMouse = false, bool setSortByLines = true)
    {
      // Convenience overload that runs the full workflow and throws the sorted list away, keeping
      // only the success flag and the possibly replaced sortElements.
      List<Autodesk.Revit.DB.Element> sortedElements;
      return Sort(commandData, category, parameterName, ref sortElements,out sortedElements, defaultConfigurationPath , setFormLocationByMouse, setSortByLines);
    }

    public static bool Sort(Autodesk.Revit.UI.ExternalCommandData commandData, Autodesk.Revit.DB.Category category,
      string parameterName,
       ref List<Autodesk.Revit.DB.Element> sortElements,out List<Autodesk.Revit.DB.Element> sortedElements, string defaultConfigurationPath, 
       bool setFormLocationByMouse=false,bool setSortByLines = true)
    {

      // Assigned first so the out parameter holds an empty list on every early false return.
      sortedElements = new List<Autodesk.Revit.DB.Element>();
      // Elements are always read from the active UI document, so elements from other documents are
      // never considered here.
      List<Autodesk.Revit.DB.Element> elements = SortMarkCommon.GetElementsByCategory(commandData.Application.ActiveUIDocument.Document, category);
      if (elements.Count == 0)
      {
        Interaction.MsgBox("Elements not found.");
        return false;
      }
      
      SMConfig elementsConfig = null;

      // Used later to decide which configuration files are copied before the form opens.
      var builtInCategory = ElementInfoCS.GetBuiltInCategory(category);

      if (elementsConfig == null)
        elementsConfig = new SMConfig(category, parameterName);

      // Sub-numbering and enums are switched on only for structural framing and structural
      // columns; every other category gets both switched off, whatever the configuration held.
      if (category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming
        || category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns)
      {
        elementsConfig.EnableSubNumbering = true;
        elementsConfig.EnableEnums = true;
      }
      else
      {
        elementsConfig.EnableSubNumbering = false;
        elementsConfig.EnableEnums = false;
      }

      SMParameters parameters = SMParameterAnalizer.CollectParameters(elementsConfig, elements);

      // Sort-by-lines and the removal of parameters not found on the elements are applied before
      // the sort-mark check, so the check sees the cleaned configuration.
      elementsConfig.SetSortByLines(setSortByLines);
      elementsConfig.FixAndRemoveNonAvailableParams(parameters);


      if (elementsConfig.PredefinedParameters.ParameterSortMark.Exists == false)
      {
        Interaction.MsgBox("SortMark parameter '" 
          + elementsConfig.PredefinedParameters.ParameterSortMark.InternalName + "' does not exists!");
        return false;
      }

      // A null selection means all elements of the category; because sortElements is ref, the
      // caller gets this full list back.
      if (sortElements == null)
        sortElements = elements;
      
      elementsConfig.SetData(commandData);
      // The flag tells the form whether the selection covers the whole category, judged only by
      // comparing counts: 40 selected out of 40 found gives true, 12 out of 40 gives false.
      FormSortMark activeForm = new FormSortMark(parameters
        , ref elementsConfig,sortElements.Count==elements.Count, sortElements.Count);

      activeForm.SetFormLocationByMouse = setFormLocationByMouse;


      activeForm._commandData = commandData;
      activeForm.EnableSubNumbering = elementsConfig.EnableSubNumbering;
      activeForm.EnableEnums = elementsConfig.EnableEnums;
      activeForm.PredefinedParameters = elementsConfig.PredefinedParameters;

      activeForm.setSortByLines = setSortByLines;
      SMConfigFilesPreloader configurationFilePreloader = new SMConfigFilesPreloader(defaultConfigurationPath, ApplicationData.GetApplicationDataAndToolFolder());
      configurationFilePreloader.LoadNeededFilesToDestination(builtInCategory);
      SMConfigRepository configurationRepository =
        new SMConfigRepository(configurationFilePreloader.DestinationDirectory,category,parameterName);
      // The presenter is not referenced again after construction; its constructor is what ties the
      // form to the repository.
      SMMultiConfigPresenter configurationsWorkspacePresenter = new SMMultiConfigPresenter(activeForm, configurationRepository);

      activeForm.ShowDialog();

      if (activeForm.DialogResult==DialogResult.OK)
      {
        // From here on the configuration chosen in the form replaces the one built above, so
        // SetData is called again on the new object before numbering.
        elementsConfig = activeForm.SelectedConfiguration.Item;
        activeForm.Close();
        elementsConfig.SetData(commandData);

        Tallenex.Revit.LE.Extentions.Utilities.ProgressUtilities.Show(Tallenex.Mui.Localization.GetString("messgeUpdatingProject"));
        // Only sortElements are numbered, not all elements of the category; the result fills the
        // out list returned to the caller.
        SMNumbering.SortMarkElements(sortElements,elementsConfig, out sortedElements);
        Tallenex.Gui.Forms.Progress.Hide();

        return true;
      }
      return false;

    }

  }
}
