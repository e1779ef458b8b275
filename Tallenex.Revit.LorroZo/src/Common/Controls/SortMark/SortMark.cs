/*
 * Runs sort-mark numbering for one Revit category. It collects the category's elements, builds a
 * configuration, shows the SortMark dialog and, on OK, writes the numbering to the elements. The
 * short overload discards the sorted list and forwards to the full one. The configuration built
 * here drives parameter analysis and the dialog. The configuration selected in the dialog then
 * replaces it for numbering. Saved configurations come from files that SMConfigFilesPreloader
 * copies into the application data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Forms;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.MultiConfig;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark
{
    public class SortMark
    {
        /// <summary>
        /// The caller's sortElements may still be replaced with every element of the category when
        /// it is passed as null.
        /// </summary>
        public static bool Sort(ExternalCommandData commandData, Category category, string parameterName, ref List<Element> sortElements, string defaultConfigurationPath,
            bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            List<Element> sortedElements = null;
            return Sort(commandData, category, parameterName, ref sortElements, out sortedElements, defaultConfigurationPath, setFormLocationByMouse, setSortByLines);
        }

        /// <summary>
        /// Shows a message and returns false when the category has no elements or the sort-mark
        /// parameter is missing. Also returns false when the dialog is not closed with OK. Returns
        /// true only after numbering has run. sortedElements is empty unless numbering ran.
        /// </summary>
        public static bool Sort(ExternalCommandData commandData, Category category, string parameterName, ref List<Element> sortElements, out List<Element> sortedElements, string defaultConfigurationPath,
            bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            sortedElements = new List<Element>();

            List<Element> allElementsOfCategory = SortMarkCommon.GetElementsByCategory(commandData.Application.ActiveUIDocument.Document, category);
            if (allElementsOfCategory.Count == 0)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("Elements not found.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
                return false;
            }

            SMConfig smConfig = null;
            BuiltInCategory builtInCategory = ElementInfoCS.GetBuiltInCategory(category);

            if (smConfig == null)
            {
                smConfig = new SMConfig(category, parameterName);
            }

            // Sub-numbering and enums are turned on only for structural framing and structural
            // columns; every other category has both turned off.
            bool isStructuralFramingOrColumn = (category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns);

            if (isStructuralFramingOrColumn)
            {
                smConfig.EnableSubNumbering = true;
                smConfig.EnableEnums = true;
            }
            else
            {
                smConfig.EnableSubNumbering = false;
                smConfig.EnableEnums = false;
            }

            // Parameters are collected from all elements of the category, not only from
            // sortElements.
            SMParameters parameters = SMParameterAnalizer.CollectParameters(smConfig, allElementsOfCategory);
            smConfig.SetSortByLines(setSortByLines);
            smConfig.FixAndRemoveNonAvailableParams(parameters);

            if (!smConfig.PredefinedParameters.ParameterSortMark.Exists)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("SortMark parameter '" + smConfig.PredefinedParameters.ParameterSortMark.InternalName + "' does not exists!", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
                return false;
            }

            // A null list means the whole category. The dialog learns whether the sort covers the
            // full category by comparing counts: 40 of 40 elements gives true, 12 of 40 gives
            // false.
            if (sortElements == null)
            {
                sortElements = allElementsOfCategory;
            }

            smConfig.SetData(commandData);

            FormSortMark formSortMark = new FormSortMark(parameters, ref smConfig, (sortElements.Count == allElementsOfCategory.Count), sortElements.Count);
            formSortMark.SetFormLocationByMouse = setFormLocationByMouse;
            formSortMark._commandData = commandData;
            formSortMark.EnableSubNumbering = smConfig.EnableSubNumbering;
            formSortMark.EnableEnums = smConfig.EnableEnums;
            formSortMark.PredefinedParameters = smConfig.PredefinedParameters;
            formSortMark.setSortByLines = setSortByLines;

            SMConfigFilesPreloader configFilesPreloader = new SMConfigFilesPreloader(defaultConfigurationPath, Tallenex.Revit.LorroZo.Utilities.ApplicationData.GetApplicationDataAndToolFolder());
            configFilesPreloader.LoadNeededFilesToDestination(builtInCategory);

            SMConfigRepository smConfigRepository = new SMConfigRepository(configFilesPreloader.DestinationDirectory, category, parameterName);

            // The presenter is created before ShowDialog so it exists while the dialog runs.
            SMMultiConfigPresenter pres = new SMMultiConfigPresenter(formSortMark, smConfigRepository);

            formSortMark.ShowDialog();

            if (formSortMark.DialogResult != System.Windows.Forms.DialogResult.OK) return false;

            // The configuration chosen in the dialog is a different object, so SetData is applied
            // to it again before numbering.
            smConfig = formSortMark.SelectedConfiguration.Item;
            formSortMark.Close();
            smConfig.SetData(commandData);

            // The progress window stays shown while SortMarkElements runs and is hidden
            // afterwards.
            Tallenex.Revit.LorroZo.Utilities.ProgressUtilities.Show(Tallenex.Mui.Localization.GetString("messgeUpdatingProject"));
            SMNumbering.SortMarkElements(sortElements, smConfig, out sortedElements);
            Tallenex.Gui.Forms.Progress.Hide();
            return true;
        }
    }
}
