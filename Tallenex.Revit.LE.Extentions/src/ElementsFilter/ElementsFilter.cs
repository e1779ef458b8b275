/*
 * Runs a Revit command that opens an element-filtering dialog preset with the active document's
 * file name. The dialog's settings are loaded from a saved file, or fall back to a filter on the
 * document's door category when loading fails or yields no filter. If elements are already
 * selected, each one becomes a filter entry and Id is added to the filtering fields. When the
 * dialog closes with OK, the selection is replaced by the elements chosen in it, and the command
 * returns Succeeded in every case.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;


namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    public class ElementsFilter
    {

        /// <summary>
        ///  Form table within chosed fields - witch corresponds to parameters of the elements 
        /// </summary>
        public static Result FilterElements(ExternalCommandData commandData)
        {
            // Document is listed as a disabled field for the dialog, and the single data info
            // carries only the document's file name.
            List<string> disabledFields = new List<string>();

            // Mandatory settings
            ElementFilterInfo documentElementInfo = new ElementFilterInfo() { Document = Path.GetFileName(commandData.Application.ActiveUIDocument.Document.PathName) };
            List<ElementFilterInfo> documentInfos = new List<ElementFilterInfo>() { documentElementInfo };
            disabledFields.Add("Document");
            IEnumerable<ElementFilterInfo> dataInfos = documentInfos;
            FormElementFiltering selectionForm = new FormElementFiltering(commandData.Application, null, dataInfos, disabledFields, true, FormElementFiltering.ElementInfoTypeEnum.FromExtentions);

            // Load saved form settings
            string systemFileNameSettings = ApplicationData.GetFileName(GlobalConstants.File_FilterFile, false);
            // A failure while loading is swallowed and handled like having no saved filter.
            bool exseptionExists = false;
            try
            {
                selectionForm.LoadSettings(systemFileNameSettings);
            }
            catch
            {
                exseptionExists = true;
            }

            // The fallback applies when loading threw, or when Filter is null or has no entries.
            if (exseptionExists || selectionForm.Filter == null || selectionForm.Filter.Count() == 0)
            {
                agaChoosedCategories choosedCategoryFilter = agaChoosedCategories.DefaultValue;
                // The door category name is read from the document's own categories rather than
                // written as text.
                choosedCategoryFilter.dataFilters.Add(new ElementFilterInfo() { Category = commandData.Application.ActiveUIDocument.Document.Settings.Categories[Autodesk.Revit.DB.BuiltInCategory.OST_Doors].Name });
                FormElementFiltering.ElementFilterFormSettings setting = new FormElementFiltering.ElementFilterFormSettings();
                setting.FilterSettings = choosedCategoryFilter;
                selectionForm.Settings = setting;
            }

            // Select elements 
            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                FormElementFiltering.ElementFilterFormSettings setting = selectionForm.Settings;
                // Id is added to the filtering fields if it is not already there, so each selected
                // element's entry includes its id.
                if (!setting.FilterSettings.FilteringFields.Any(g => g.FieldName =="Id"))
                {
                    setting.FilterSettings.FilteringFields.Add(new agaChoosedCategoryGroupingField("Id"));
                }
                List<ElementFilterInfo> infos = new List<ElementFilterInfo>();
                foreach (Autodesk.Revit.DB.Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS elInfo = new Tallenex.Revit.LE.Extentions.Common.ElementInfoCS(elem);
                    // Each entry is built only from the current filtering field names, with Id
                    // among them.
                    ElementFilterInfo elementInfo = ElementFilter.GetElementFilterFromElementInfo(elInfo, setting.FilterSettings.FilteringFields.Select(f => f.FieldName));
                    infos.Add(elementInfo);
                }
                setting.FilterSettings.dataFilters = infos;
                setting.ExpandedTreePaths = null;
                // Assigning Settings back hands the changed settings to the form; the fallback
                // branch also goes through this setter.
                selectionForm.Settings = setting;
            }
            selectionForm.ShowDialog();
            if (selectionForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The selection is cleared first, so afterwards it holds exactly the elements
                // chosen in the dialog.
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                foreach (ElementInfoCS selectedInfo in selectionForm.SelectedElementsInfo)
                {
                    // Each chosen info's Id is turned into an ElementId and looked up in the
                    // active document.
                    ElementId elId = new ElementId(selectedInfo.Id);
                    commandData.Application.ActiveUIDocument.Selection.Elements.Add(ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, elId));
                }
            }

            // Succeeded is returned whether the dialog ended with OK or not; on any other result
            // the selection is left unchanged.
            return Result.Succeeded;
        }
    }
}
