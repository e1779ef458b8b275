/*
 * Runs an element filtering dialog for the active Revit document. It seeds the form with the
 * document's file name, then loads saved settings from a file. If loading fails or yields no
 * filter, it falls back to default settings that filter on the Doors category. When elements are
 * already selected, their own filters replace the loaded ones. If the dialog closes with OK, the
 * Revit selection is replaced by the elements the form returns.
 */
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.FilteringFields.GetterRuleParameterTypes;
using Tallenex.Revit.LorroZo.Models.AppCommands;
using Tallenex.Revit.LorroZo.Utilities;
using agacv.Scan.SelectFieldsAndCats;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.ElementsFilter
{
    public class ElementsFilter
    {
        public static Result FilterElements(ExternalCommandData commandData)
        {
            List<string> remainCats = new List<string>();

            ElementFilterInfo filterInfo = new ElementFilterInfo();
            // Path.GetFileName keeps only the file name and drops the directory part of the
            // document path.
            filterInfo.Document = Path.GetFileName(commandData.Application.ActiveUIDocument.Document.PathName);

            List<ElementFilterInfo> filterInfos = new List<ElementFilterInfo>();
            filterInfos.Add(filterInfo);
            remainCats.Add("Document");

            FormElementFiltering frm = new FormElementFiltering(commandData.Application, null, filterInfos, remainCats, true, FormElementFiltering.ElementInfoTypeEnum.FromExtentions);
            string fileName = ApplicationData.GetFileName(GlobalConstants.File_FilterFile, false);
            bool needLoadDefault = false;
            // Any exception from LoadSettings is swallowed; it only switches the code to default
            // settings.
            try
            {
                frm.LoadSettings(fileName);
            }
            catch (Exception)
            {
                needLoadDefault = true;
            }
            // Defaults also apply when loading succeeded but the form's Filter is null or empty.
            if (needLoadDefault || frm.Filter == null || frm.Filter.Count() == 0)
            {
                agaChoosedCategories choosedCategories = agaChoosedCategories.DefaultValue;
                // The Doors category name is read from the document's own category settings, not
                // hard-coded.
                choosedCategories.dataFilters.Add(new ElementFilterInfo()
                {
                    Category = commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Doors].Name,
                });
                FormElementFiltering.ElementFilterFormSettings settings = new FormElementFiltering.ElementFilterFormSettings();
                settings.FilterSettings = choosedCategories;
                frm.Settings = settings;
            }
            // A preselection overrides whatever settings were loaded or defaulted above.
            if(commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                FormElementFiltering.ElementFilterFormSettings settings = frm.Settings;
                // The Any check keeps "Id" from being added twice across runs, so each per-element
                // filter can carry the element's Id.
                if (!settings.FilterSettings.FilteringFields.Any(g => g.FieldName == "Id"))
                {
                    settings.FilterSettings.FilteringFields.Add(new agaChoosedCategoryGroupingField("Id"));
                }
                List<ElementFilterInfo> changedDataFilters = new List<ElementFilterInfo>();
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    ElementInfoCS selectedElementInfo = new ElementInfoCS(element);
                    var newDataFilter = ElementFilter.GetElementFilterFromElementInfo(selectedElementInfo, settings.FilterSettings.FilteringFields.Select(f => f.FieldName));
                    changedDataFilters.Add(newDataFilter);
                }
                // Data filters are replaced, not appended; for example, three selected elements
                // give exactly three filters.
                settings.FilterSettings.dataFilters = changedDataFilters;
                settings.ExpandedTreePaths = null;
                frm.Settings = settings;
            }
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                // Clearing first makes the final selection exactly the form's result.
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                foreach(ElementInfoCS info in frm.SelectedElementsInfo)
                {
                    ElementId id = new ElementId(info.Id);
                    commandData.Application.ActiveUIDocument.Selection.Elements.Add(ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, id));
                }
            }
            // Cancelled is returned even after OK, so the selection change is the command's only
            // effect.
            return Result.Cancelled;
        }
    }
}
