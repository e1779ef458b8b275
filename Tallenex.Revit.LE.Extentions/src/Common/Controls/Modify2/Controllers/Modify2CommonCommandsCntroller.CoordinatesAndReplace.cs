/*
 * Runs the element browser's context-menu commands: elevation and coordinate recalculation,
 * structural framing location marks, window, door and curtain-wall replacement, and matching the
 * browser's selection to the Revit selection. Each click handler passes a lambda to
 * TaskExecutor.ExecuteTaskModalOrModless, and that lambda calls a ClickTask method holding the
 * real work. The three parameter-writing workers share one sequence. They read category, parameter
 * and elements from the data grid, open a modeless transaction, write values, register the
 * parameter with the browser and refresh it, then commit in a finally block. The replace commands
 * wire a CategoryBrowserController into a CategoryBrowserForm and show it modally.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;

using Tallenex.Revit.LE.Extentions.Utilities;

using System.Windows;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Localization = Tallenex.Mui.Localization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, Interfaces.IModifyElementsController2
    {
        /// <summary>
        /// The handler itself does no Revit work; the executor invokes
        /// menuItemCalculateElevationsProjectBottom_ClickTask. Every other click handler in this
        /// class follows the same pairing.
        /// </summary>
        private  void menuItemCalculateElevationsProjectBottom_Click(object sender, EventArgs e)
        {
     ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
         () => { menuItemCalculateElevationsProjectBottom_ClickTask(sender, e); });
        }
        private  void menuItemCalculateElevationsProjectBottom_ClickTask(object sender, EventArgs e)
        {
            // The code strings "PB", "T" and "B" used by the three elevation commands go unchanged
            // through RecalculateElevations to CalculateElevations.CalculateElevationss, which
            // decides what each one means.
            RecalculateElevations("PB");
        }
        /// <summary>
        /// Writes elevations into a Length parameter chosen in the grid. The code argument is only
        /// forwarded. The method is public virtual, so derived controllers can replace the whole
        /// sequence.
        /// </summary>
        public virtual void RecalculateElevations(string code)
        {
            string parameterName = null;
            List<Element> selectedElements = null;
            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool isShared = false;
            Category category = null;
            // Fills isShared, category, parameterName and selectedElements from the grid, limited
            // to ParameterType.Length. When it returns false, nothing else happens and no
            // transaction is started.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isShared, ref category, ref parameterName, ref selectedElements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, ParameterType.Length, true))
            {
                try
                {
                    // The transaction is opened before any early exit. The finally block therefore
                    // commits it on every path, including the blank-name return below and any
                    // exception swallowed by the empty catch.
                    StartTransactionForModeless(Localization.GetString("menuItemCalculateElevations"));
                    if (isShared)
                    {
                        // For a shared selection, the grid's parameter name is replaced by one
                        // looked up for the category with an empty string and
                        // ParameterType.Length. A null or blank result stops the command at the
                        // next check.
                        parameterName = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, category, "", ParameterType.Length);
                    }
                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        return;
                    }

                    // The two ifs run in order, so they can chain. If the grid gave no elements
                    // but the browser has exactly one selected element of the category, the first
                    // step yields one element and the second widens it to the whole category. Two
                    // or more elements are kept as they are.
                    if (selectedElements.Count == 0)
                    {
                        selectedElements = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                    }
                    // A single chosen element is treated as a request for every element of the
                    // category. Selecting one door row, for example, recalculates all doors the
                    // browser holds.
                    if (selectedElements.Count == 1)
                    {
                        selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                    }
                    // All value computation and parameter writing for elevations happens inside
                    // CalculateElevationss, within the open transaction.
                    Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands.CalculateElevations.CalculateElevationss(code, selectedElements, parameterName, _commandData);


                     
                    // After writing, the parameter is added to the browser's full parameter list
                    // if it is missing and to its selected parameters. Then only that parameter's
                    // data is refreshed, so the new values appear in the grid.
                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, selectedElements);
                    _elementBrowser.AddToSelectedParameters(parameterName);

                    _elementBrowser.RefreshDataLIGHT(parameterName);
                }
                catch { }
                finally
                {
                    // Runs even after an exception was swallowed, so any values written before the
                    // failure are committed. No message reaches the user.
                    CommitModelessTransaction();
                }
            }
    
        }

        /// <summary>
        /// The shared-top and shared-bottom elevation commands differ from the project-bottom one
        /// only in the code string they pass.
        /// </summary>
        private  void menuItemCalculateElevationsSharedTop_Click(object sender, EventArgs e)
        {
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
                () => { menuItemCalculateElevationsSharedTop_ClickTask(sender, e); });
        }
        private  void menuItemCalculateElevationsSharedTop_ClickTask(object sender, EventArgs e)
        {

            RecalculateElevations("T");
        }
        private  void menuItemCalculateElevationsSharedBottom_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemCalculateElevationsSharedBottom_ClickTask(sender, e); });
        }

        private  void menuItemCalculateElevationsSharedBottom_ClickTask(object sender, EventArgs e)
        {

            RecalculateElevations("B");
        }
        private  void menuItemCalculateCoordinatesSharedByStartPoint_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemCalculateCoordinatesSharedByStartPoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesSharedByStartPoint_ClickTask(object sender, EventArgs e)
        {

            // The six coordinate commands each pass one CurveCalculationtype value (shared or
            // project, start, middle or end point) to the same CalculateCoordinates worker.
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedStartPoint);
        }
        private  void menuItemCalculateCoordinatesSharedByMiddlePoint_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedMiddlePoint);
        }
        private  void menuItemCalculateCoordinatesSharedByEndPoint_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemCalculateCoordinatesSharedByEndPoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesSharedByEndPoint_ClickTask(object sender, EventArgs e)
        {

            // Shared-coordinate variant using the end point; the calculation itself lives in
            // CalculateCoordinates.CalculateCoordinatess.
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedEndPoint);
        }
        private  void menuItemCalculateCoordinatesProjectByStartPoint_Click(object sender, EventArgs e)
        {
    ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
        () => { menuItemCalculateCoordinatesProjectByStartPoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesProjectByStartPoint_ClickTask(object sender, EventArgs e)
        {

            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectStartPoint);
        }
        private  void menuItemCalculateCoordinatesProjectByMiddlePoint_Click(object sender, EventArgs e)
        {
   ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
       () => { menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask(object sender, EventArgs e)
        {

            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectMiddlePoint);
        }
        private  void menuItemCalculateCoordinatesProjectByEndPoint_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemCalculateCoordinatesProjectByEndPoint_ClickTask(sender, e); });
        }
        private  void menuItemCalculateCoordinatesProjectByEndPoint_ClickTask(object sender, EventArgs e)
        {

            // Project-coordinate variant using the end point.
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectEndPoint);
        }
        private  void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemSetFramingLocationMarkStart_ClickTask(sender, e); });
        }
        private  void menuItemSetFramingLocationMarkStart_ClickTask(object sender, EventArgs e)
        {

            // The three location-mark commands differ only in the LocationMarkType passed to
            // SetFramingLocationMarkClick.
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.StartLocationMark);
        }
        private  void menuItemSetFramingLocationMark_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemSetFramingLocationMark_ClickTask(sender, e); });
        }
        private  void menuItemSetFramingLocationMark_ClickTask(object sender, EventArgs e)
        {

            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.LocationMark);
        }
        private  void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e)
        {
      ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
          () => { menuItemSetFramingLocationMarkEnd_ClickTask(sender, e); });
        }
        private  void menuItemSetFramingLocationMarkEnd_ClickTask(object sender, EventArgs e)
        {

            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.EndLocationMark);
        }

        /// <summary>
        /// Follows the same sequence as RecalculateElevations, but the grid is filtered by
        /// StorageType.String and the shared lookup asks for a Text parameter. The writing is
        /// delegated to StructuralFramingGrids.SetLocationMarks.
        /// </summary>
        private  void SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType locationMarkType)
        {
            string parameterName = null;
            List<Element> selectedElements = null;
            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool isShared = false;
            Category category = null;
            // Unlike the elevation path, no extra boolean flag is passed here, so the grid helper
            // uses its own default for that argument.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isShared, ref category, ref parameterName, ref selectedElements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {

                try
                {
                    // Same transaction rule as above: once this line runs, the finally block
                    // commits whether the body returns early, throws or completes.
                    StartTransactionForModeless(Localization.GetString("menuItemSetFramingLocationMark"));
                    if (isShared)
                    {
                        parameterName = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, category, "", ParameterType.Text);
                    }
                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        return;
                    }

                    // Same widening as in RecalculateElevations: zero elements fall back to the
                    // browser's selection for the category, and exactly one expands to the whole
                    // category.
                    if (selectedElements.Count == 0)
                    {
                        selectedElements = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                    }
                    if (selectedElements.Count == 1)
                    {
                        selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                    }
                    // A new StructuralFramingGrids is built for each call from the current command
                    // data. It is not kept between clicks.
                    StructuralFramingGrids structuralFramingGrids = new StructuralFramingGrids(_commandData);
                    structuralFramingGrids.SetLocationMarks(selectedElements, parameterName, locationMarkType);
                  

                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, selectedElements);
                    _elementBrowser.AddToSelectedParameters(parameterName);

                    _elementBrowser.RefreshDataLIGHT(parameterName);
                }
                catch { }
                finally
                {
                    CommitModelessTransaction();
                }
            }
        }
        /// <summary>
        /// Writes a coordinate string into a Text parameter on each element. pointType selects
        /// which curve point and which coordinate system CalculateCoordinatess uses. The method
        /// shares its name with the CalculateCoordinates type, so the local declaration below
        /// refers to the type.
        /// </summary>
        private void CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType)
        {
            string parameterName = null;
            List<Element> selectedElements = null;
            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool isShared = false;
            Category category = null;
            // The grid is filtered by StorageType.String. When the helper returns false, no
            // transaction is opened.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isShared, ref category, ref parameterName, ref selectedElements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {

                try
                {
                    StartTransactionForModeless(Localization.GetString("menuItemCalculateCoordinates"));
                    if (isShared)
                    {
                        // For shared selections, the parameter name comes from the Text-parameter
                        // lookup for the category, replacing the grid's choice.
                        parameterName = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, category, "", ParameterType.Text);
                    }
                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        return;
                    }

                    // Same two-step widening of the element list as in the other workers.
                    if (selectedElements.Count == 0)
                    {
                        selectedElements = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                    }
                    if (selectedElements.Count == 1)
                    {
                        selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                    }

                    // One calculator is built with (_commandData, true) and reused for every
                    // element in the loop.
                    CalculateCoordinates calculateCoordinates = new CalculateCoordinates(_commandData, true);
                    foreach (Element element in selectedElements)
                    {
                        // The parameter is looked up by name on each element. Elements without it,
                        // or whose parameter is not Text, are skipped, so in a mixed list only the
                        // matching elements are written. For example, if two of five elements lack
                        // the parameter, three values are set.
                        Parameter parameter = element.get_Parameter(parameterName);
                        if (parameter == null || parameter.Definition.ParameterType != ParameterType.Text)
                        {
                            continue;
                        }
                        string value = calculateCoordinates.CalculateCoordinatess(element, pointType);
                        // The string from CalculateCoordinatess is stored as-is, inside the open
                        // transaction.
                        parameter.Set(value);
                    }
                        // An empty dictionary is passed to CreateSharedParametersNew together with
                        // the evbeVikSharedFile path, an empty string and the flags false, true,
                        // false. This call runs after the values are written and before the
                        // transaction commits.
                        Dictionary<string, Tallenex.Revit.LE.Extentions.Utilities.SharedParameters.Definition> hashDefinitions = new Dictionary<string, Utilities.SharedParameters.Definition>();
                    Tallenex.Revit.LE.Extentions.Utilities.SharedParameters.CreateSharedParametersNew(_commandData.Application.ActiveUIDocument.Document, Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.evbeVikSharedFile, "", hashDefinitions, false, true, false);

                    // The parameter is registered with the browser and refreshed so the written
                    // coordinates show in the grid.
                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, selectedElements);
                    _elementBrowser.AddToSelectedParameters(parameterName);

                    _elementBrowser.RefreshDataLIGHT(parameterName);
                }
                    catch { }
                finally
                {
                    // Commits whatever was written, including partial results if the loop threw
                    // part-way.
                    CommitModelessTransaction();
                }
            }

        }

        private  void ReplaceWindowClick(object sender, EventArgs e)
        {
            // The replace-window dialog is opened from the task, under whichever mode the executor
            // chooses.
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
                () => { ReplaceWindowClickTask(sender, e); });
        }
        private  void ReplaceWindowClickTask(object sender, EventArgs e)
        {
            // The browser selection is turned into integer ids. The target category is always
            // OST_Windows, whatever categories the selected elements have.
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<int> selectedElementsIDs = EPUtils.GetElementIds(selectedElements);
            ElementId selectedCategroryId = new ElementId(BuiltInCategory.OST_Windows);

            // An empty Form is created and passed to both the controller and the browser form. It
            // is not shown here.
            Form form = new Form();

            CategoryBrowserForm categoryBrowserForm = new CategoryBrowserForm(null);
            // When every selected element counts as a skylight, OK is wired to
            // replaceWithSkylightCall and the family list is limited by
            // IncludeOnlyCategoryFamilyHavingBuiltinParameter. Otherwise OK is wired to
            // replaceWithWindowCall and the same HOST_ID_PARAM, Integer and 4 arguments go to the
            // Exclude variant. The two branches filter the list in opposite ways.
            if (CategoryBrowserController.isAllSelectedSkylights(selectedElementsIDs, _elementBrowser.commandData))
            {
                CategoryBrowserController categoryBrowserController = new CategoryBrowserController();
                // The controller is initialized before being handed to the form's Initialize, and
                // the callbacks are attached before that Initialize call.
                categoryBrowserController.Initialize(_elementBrowser.commandData, selectedCategroryId, selectedElementsIDs, form);
                categoryBrowserForm.buttonOkCallBack(categoryBrowserController.replaceWithSkylightCall);
                categoryBrowserForm.cbKeepOldDimensionsCallBack(categoryBrowserController.cbKeepOldDimensionsCheckedChanged);

                categoryBrowserForm.Initialize(_elementBrowser.commandData, selectedCategroryId, selectedElementsIDs, form, categoryBrowserController);
                int elementOnlyCategoryID = 4;
                categoryBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(selectedCategroryId, BuiltInParameter.HOST_ID_PARAM, StorageType.Integer, elementOnlyCategoryID);
            }
            else
            {
                CategoryBrowserController categoryBrowserController = new CategoryBrowserController();
                categoryBrowserController.Initialize(_elementBrowser.commandData, selectedCategroryId, selectedElementsIDs, form);
                categoryBrowserForm.buttonOkCallBack(categoryBrowserController.replaceWithWindowCall);
                categoryBrowserForm.cbKeepOldDimensionsCallBack(categoryBrowserController.cbKeepOldDimensionsCheckedChanged);

                categoryBrowserForm.Initialize(_elementBrowser.commandData, selectedCategroryId, selectedElementsIDs, form, categoryBrowserController);
                // Only the window branch shows the type-name configuration button; the skylight
                // branch leaves it in its default state.
                categoryBrowserForm.buttonTypeNameConfigurationVisible(true);

                int elementOnlyCategoryID = 4;
                categoryBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(selectedCategroryId, BuiltInParameter.HOST_ID_PARAM, StorageType.Integer, elementOnlyCategoryID);
            }
            categoryBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            // Blocks until the dialog closes. Any replacement is done by the callback wired to the
            // OK button.
            categoryBrowserForm.ShowDialog();
        }
        /// <summary>
        /// Decides whether replace-window applies. Any non-null element from a document other than
        /// the active UI document gives false. If the first element is a window, the answer is
        /// false only when skylights and windows are mixed, and true otherwise. Without a leading
        /// window, it is true only when every element is a window. An empty list gives false.
        /// </summary>
        public bool SetReplaceWindowVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int numberOfSelectedDoors = 0;
            int countelementsSubset = selectedElements.Count;

            //check if in the same document
            foreach (Element item in selectedElements)
            {
                // Null entries are skipped by this document check.
                if (item != null && DocumentManager.IsActiveUIDocument(commandData.Application, item.Document) == false)
                {
                    return false;
                }
            }
            if (selectedElements.Count > 0 && selectedElements[0].Category != null && selectedElements[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {

                List<int> selectedElementsIDs = EPUtils.GetElementIds(selectedElements);
                // The skylight checks use the controller's _commandData field, not the commandData
                // argument.
                if (CategoryBrowserController.isAtLeastOneSkylightAndOneWindow(selectedElementsIDs, _commandData))
                {
                    return false;
                }
                if (CategoryBrowserController.isAllSelectedSkylights(selectedElementsIDs, _commandData))
                {
                    return true;
                }
                return true;
            }

            // The counter is named for doors but counts OST_Windows elements. Any element without
            // a category ends the check with false.
            foreach (Element item in selectedElements)
            {
                if (item.Category == null)
                {
                    return false;
                }
                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    numberOfSelectedDoors++;
                }
            }
            // Requiring a non-zero count keeps an empty list from matching, since 0 == 0 would
            // otherwise return true.
            if (numberOfSelectedDoors == selectedElements.Count && numberOfSelectedDoors != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when every element is in the active UI document, has a category and is
        /// a door. For example, three doors give 3 == 3 and true. Two doors plus one element with
        /// no category return false at that element. An empty list gives false.
        /// </summary>
        public bool SetReplaceDoorVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int countElementsSelected = selectedElements.Count;
            int numberOfSelectedDoors = 0;
            //check if in the same document
            foreach (Element item in selectedElements)
            {

                // Unlike the window check, this line does not test for null before reading
                // item.Document.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, item.Document))
                {
                    return false;
                }

                if (item.Category == null)
                {
                    return false;
                }

                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    numberOfSelectedDoors++;
                }
            }
            if (numberOfSelectedDoors == selectedElements.Count && numberOfSelectedDoors != 0)
            {
                return true;
            }

            return false;
        }

        private  void ReplaceDoorClick(object sender, EventArgs e)
        {
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
                () => { ReplaceDoorClickTask(sender, e); });
        }
        /// <summary>
        /// Elements without a Location are removed before the ids are collected, so only those with
        /// a Location reach the controller and dialog.
        /// </summary>
        private  void ReplaceDoorClickTask(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            selectedElements.RemoveAll(x => x.Location == null);
            List<int> selectedElementsIDs = EPUtils.GetElementIds(selectedElements);
            ElementId selectedCategroryId = new ElementId(BuiltInCategory.OST_Doors);

            Form form = new Form();

            CategoryBrowserForm categoryBrowserForm = new CategoryBrowserForm(null);
            CategoryBrowserController categoryBrowserController = new CategoryBrowserController();
            // This path uses the controller's _commandData, while the window path uses
            // _elementBrowser.commandData.
            categoryBrowserController.Initialize(_commandData, selectedCategroryId, selectedElementsIDs, form);
            categoryBrowserForm.buttonOkCallBack(categoryBrowserController.replaceWithDoorCall);
            categoryBrowserForm.cbKeepOldDimensionsCallBack(categoryBrowserController.cbKeepOldDimensionsCheckedChanged);
            categoryBrowserForm.Initialize(_commandData, selectedCategroryId, selectedElementsIDs, form, categoryBrowserController);
            // The door dialog shows both the keep-old-dimensions check box and the type-name
            // configuration button.
            categoryBrowserForm.ShowKeepOldDimensionsCheckBox(true);
            categoryBrowserForm.buttonTypeNameConfigurationVisible(true);
            categoryBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            categoryBrowserForm.ShowDialog();
        }

        private  void ReplaceCurtainWallClick(object sender, EventArgs e)
        {
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(
                () => { ReplaceCurtainWallClickTask(sender, e); });
        }
        /// <summary>
        /// Replaces curtain-wall selections with windows. The target category is OST_Windows and OK
        /// is wired to replaceCurtainWallWithWindowCall.
        /// </summary>
        private  void ReplaceCurtainWallClickTask(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<int> selectedElementsIDs = EPUtils.GetElementIds(selectedElements);
            ElementId selectedCategroryId = new ElementId(BuiltInCategory.OST_Windows);
            Form form = new Form();
            CategoryBrowserForm categoryBrowserForm = new CategoryBrowserForm(null);
            CategoryBrowserController categoryBrowserController = new CategoryBrowserController();
            categoryBrowserController.Initialize(_commandData, selectedCategroryId, selectedElementsIDs, form);
            categoryBrowserForm.buttonOkCallBack(categoryBrowserController.replaceCurtainWallWithWindowCall);
            categoryBrowserForm.cbKeepOldDimensionsCallBack(categoryBrowserController.cbKeepOldDimensionsCheckedChanged);
            categoryBrowserForm.Initialize(_commandData, selectedCategroryId, selectedElementsIDs, form, categoryBrowserController);

            int elementOnlyCategoryID = 4;
            // Uses the same Exclude filter as the non-skylight window branch, with HOST_ID_PARAM,
            // Integer and 4.
            categoryBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(selectedCategroryId, BuiltInParameter.HOST_ID_PARAM, StorageType.Integer, elementOnlyCategoryID);
            categoryBrowserForm.ShowKeepOldDimensionsCheckBox(true);
            categoryBrowserForm.buttonTypeNameConfigurationVisible(true);
            categoryBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceCurtainWallWithWindow"));
            categoryBrowserForm.ShowDialog();
        }

        #region Selection
        /// <summary>
        /// Rebuilds the browser selection from a Revit element set, or from the current Revit
        /// selection when the argument is null or empty. The grid is then redrawn from the tree's
        /// first root node and the tree-select handler runs again.
        /// </summary>
        public void FilterSelectedElements(Autodesk.Revit.UI.Selection.SelElementSet es = null)
        {

                      TreeNode treeNode = null;
            // Reading Nodes[0] on an empty tree throws. The catch leaves treeNode null and the
            // method returns without changing anything.
            try
            {
                treeNode = _elementBrowser.bidBrowser.treeView.Nodes[0];
            }
            catch
            {
            }
            if (treeNode is null)
                return;

                        List<ElementInfoCS> allElementsAsElementInfoCS = _elementBrowser._allElements;
            // The browser selection is cleared before the set is checked. An empty set at the next
            // return therefore leaves the browser with nothing selected.
            _elementBrowser.selectedElements = new HashSet<ElementInfoCS>();

            if (es is null || es.Size == 0)
            {
                // Falls back to the Revit selection, reduced to categories the browser holds.
                es = GetSelectedElementsOfBrowserCategories();
            }

            if (es.Size == 0)
                return;

            foreach (Element element in es)
            {
                ElementInfoCS ei = new ElementInfoCS(element, true);
                // Each Revit element is wrapped and compared with every browser entry using
                // Equals(ei, false). Only an exact single match is added. Zero matches, or two
                // entries that both compare equal, leave the element unselected.
                List<ElementInfoCS> coincedentes = allElementsAsElementInfoCS.Where(item => item.Equals(ei, false)).ToList();
                if (coincedentes.Count == 1)
                {
                    ElementInfoCS   eii = coincedentes.FirstOrDefault();
                    _elementBrowser.selectedElements.Add(eii);
                }
            }

          // The grid is rebuilt in a fixed order: fetch a temporary table, fill it from the root
          // node's rows, show it, then rerun the tree-select handler with null arguments.
          DataTable tmpTable = _elementBrowser.bidBrowser.GetTmpTable();
            _elementBrowser.bidBrowser.ViewGridRows(tmpTable, treeNode);
            _elementBrowser.bidBrowser.ShowTmpTable(tmpTable);
            _elementBrowser.bidBrowser_TreeAfterSelect(null,null);
        }
        /// <summary>
        /// Takes the active document's selection set and removes every element whose category id is
        /// not a key in the browser's category dictionary. The filtered set is returned.
        /// </summary>
        public Autodesk.Revit.UI.Selection.SelElementSet GetSelectedElementsOfBrowserCategories()
        {
            Autodesk.Revit.UI.Selection.SelElementSet es = _elementBrowser.commandData.Application.ActiveUIDocument.Selection.Elements;
            System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Category> hashCategories = _elementBrowser.GetAllElementsCategories();
            //filter
            bool isRemoved = true;
            // After each removal the loop breaks out and rescans from the start, so the set is
            // never changed while it is still being enumerated. For example, with a selection of
            // wall, door and window and a browser holding only doors, pass one removes the wall,
            // pass two removes the window, and pass three removes nothing and ends the loop.
            while (isRemoved)
            {
                isRemoved = false;
                foreach (Element elem in es)
                {
                    bool isContaining = false;
                    // This linear scan over the dictionary gives the same result as testing
                    // whether the category id is a key.
                    foreach (KeyValuePair<int, Autodesk.Revit.DB.Category> pair in hashCategories)
                    {
                        if (pair.Key == elem.Category.Id.IntegerValue)
                        {
                            isContaining = true;
                            break;
                        }
                    }
                    if (!isContaining)
                    {
                        es.Remove(elem);
                        isRemoved = true;
                        break;
                    }
                }
            }
            // The returned set may be empty. FilterSelectedElements treats an empty set as nothing
            // to select.
            return es;
        }
        #endregion
    }
}
