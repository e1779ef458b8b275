/*
 * Lets the user swap the type of selected family instances through a category browser dialog.
 * ReplaceTypeForSelection gathers instances from the current selection, or asks for one when
 * nothing is selected, and passes them to ReplaceElements. That method builds the dialog and has
 * InitalizeReplaceElementForm configure it by the category of the first instance. Windows and
 * doors get a controller whose callbacks are attached to the dialog. Every other category gets a
 * plain type-change setup, and only then does ReplaceElements validate and apply the chosen type
 * itself after OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.BID.ReplaceType
{
    public class ReplaceType
    {
        /// <summary>
        /// Built-in parameter passed, with the integer value 4, to the window family filters in
        /// InitalizeReplaceElementForm; the skylight and non-skylight branches use it in opposite
        /// ways.
        /// </summary>
        private const BuiltInParameter WindowTypeParameter = (BuiltInParameter)(-1012843);

        /// <summary>
        /// The first selected element that is not a family instance, or cannot take a type, returns
        /// Cancelled. The selection must be wholly valid before anything happens; otherwise the
        /// result is whatever ReplaceElements returns.
        /// </summary>
        public static Result ReplaceTypeForSelection(ExternalCommandData commandData)
        {
            List<FamilyInstance> listExistingFamInstances = new List<FamilyInstance>();

            foreach (Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem is FamilyInstance)
                {
                    FamilyInstance fi = elem as FamilyInstance;
                    if (fi.CanHaveTypeAssigned())
                    {
                        listExistingFamInstances.Add(fi);
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Warning);
                        return Result.Cancelled;
                    }
                }
                else
                {
                    MessageBoxUtilities.ShowMessage("messageSelectOnlyFamilyInstances", MessageBoxIcon.Warning);
                    return Result.Cancelled;
                }
            }
            // With an empty selection the user picks one family instance in the model, and it is
            // added without the CanHaveTypeAssigned check. If the pick yields null, the list stays
            // empty and the command ends as Cancelled.
            if (listExistingFamInstances.Count == 0)
            {
                Element elem = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new FamilyInstanceFilter(), Localization.GetString("messageSelectFamilyInstance"), true);
                if (elem != null)
                {
                    listExistingFamInstances.Add(elem as FamilyInstance);
                }
            }

            if (listExistingFamInstances.Count > 0)
            {
                return ReplaceElements(listExistingFamInstances, commandData);
            }
            return Autodesk.Revit.UI.Result.Cancelled;
        }

        /// <summary>
        /// Cancelled if the dialog is not confirmed or a plain-path instance rejects the type,
        /// Failed if applying throws. Succeeded otherwise, including an OK with no type chosen.
        /// </summary>
        private static Result ReplaceElements(List<FamilyInstance> famInstances, ExternalCommandData commandData)
        {
            Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            Progress.SetComment(Localization.GetString("globalCaptionProceedingData"));
            CategoryBrowserForm catBrowserForm = new CategoryBrowserForm(null);

            // True means the window or door setup ran and already set a caption; the generic
            // caption is used only for other categories.
            bool bFormInitialized = InitalizeReplaceElementForm(famInstances, commandData, catBrowserForm);
            if (!bFormInitialized)
                catBrowserForm.Text = Localization.GetString("menuItemReplaceElements");

            if (Progress.IsShown)
                Progress.Hide();
            if (catBrowserForm.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The type is applied here only on the plain type-change path. For windows and
                    // doors this block is skipped, and the callbacks registered on the dialog are
                    // the only handling set up.
                    if (catBrowserForm.SelectedElementId != null && bFormInitialized != true)
                    {
                        Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
                        foreach (FamilyInstance familyInstance in famInstances)
                        {
                            // Every instance is checked before any type is changed; the first
                            // instance that rejects the chosen type returns Cancelled.
                            if (!familyInstance.IsValidType(catBrowserForm.SelectedElementId))
                            {
                                if (Progress.IsShown)
                                    Progress.Hide();
                                MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Warning);
                                return Result.Cancelled;
                            }
                        }
                        // Runs only after every instance accepted the id. If ChangeTypeId throws
                        // partway, instances changed earlier in this loop are not reverted here
                        // and the catch returns Failed.
                        foreach (FamilyInstance familyInstance in famInstances)
                            familyInstance.ChangeTypeId(catBrowserForm.SelectedElementId);
                        if (Progress.IsShown)
                            Progress.Hide();
                    }
                }
                catch
                {
                    // Any exception while validating or changing types hides the progress window
                    // and yields Failed.
                    if (Progress.IsShown)
                        Progress.Hide();
                    return Result.Failed;
                }
                return Result.Succeeded;
            }
            return Result.Cancelled;
        }

        /// <summary>
        /// Only the first instance's category is read, so a mixed selection is treated as that
        /// category; the caller guarantees the list is not empty. Returns true when the window or
        /// door setup ran.
        /// </summary>
        private static bool InitalizeReplaceElementForm(List<FamilyInstance> famInstances, ExternalCommandData commandData, CategoryBrowserForm catBrowserForm)
        {
            bool isAssemblyFunctionality = false;
            if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                isAssemblyFunctionality = true;
                List<int> selectedIds = EPUtils.GetElementIds(famInstances);
                ElementId windowsId = new ElementId(BuiltInCategory.OST_Windows);
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                // When every selected window is a skylight, the browser lists only families whose
                // WindowTypeParameter holds 4, and OK runs the skylight callback. Otherwise those
                // same families are excluded, OK runs the window callback, and the type name
                // configuration button is shown.
                if (CategoryBrowserController.isAllSelectedSkylights(selectedIds, commandData))
                {
                    CategoryBrowserController controller = new CategoryBrowserController();
                    controller.Initialize(commandData, windowsId, selectedIds, form);
                    catBrowserForm.buttonOkCallBack(controller.replaceWithSkylightCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                    catBrowserForm.Initialize(commandData, windowsId, selectedIds, form, controller);
                    int CurtailDoorToken = 4;
                    catBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(windowsId, WindowTypeParameter, StorageType.Integer, CurtailDoorToken);
                }
                else
                {
                    CategoryBrowserController controller = new CategoryBrowserController();
                    controller.Initialize(commandData, windowsId, selectedIds, form);
                    catBrowserForm.buttonOkCallBack(controller.replaceWithWindowCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                    catBrowserForm.Initialize(commandData, windowsId, selectedIds, form, controller);
                    catBrowserForm.buttonTypeNameConfigurationVisible(true);
                    int CurtailDoorToken = 4;
                    catBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(windowsId, WindowTypeParameter, StorageType.Integer, CurtailDoorToken);
                }
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            }
            else if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                isAssemblyFunctionality = true;
                List<int> selectedIds = EPUtils.GetElementIds(famInstances);
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                CategoryBrowserController controller = new CategoryBrowserController();
                // Doors take the category id from the first instance rather than a fixed id.
                // Unlike windows, they also show the Keep Old Dimensions check box.
                controller.Initialize(commandData, famInstances[0].Category.Id, selectedIds, form);
                catBrowserForm.buttonOkCallBack(controller.replaceWithDoorCall);
                catBrowserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                catBrowserForm.Initialize(commandData, famInstances[0].Category.Id, selectedIds, form, controller);
                catBrowserForm.ShowKeepOldDimensionsCheckBox(true);
                catBrowserForm.buttonTypeNameConfigurationVisible(true);
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            }
            else
            {
                // Other categories get a type-change browser with Keep Old Dimensions and Edit
                // Family Set hidden and Close and OK shown; ReplaceElements then applies the
                // selected type itself.
                isAssemblyFunctionality = false;
                catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                catBrowserForm.buttonEditFamilySetVisible(false);
                catBrowserForm.buttonCloseVisible(true);
                catBrowserForm.buttonOkVisible(true);
                catBrowserForm.InitializeForTypeChange(commandData, famInstances[0].Category.Id, null);
            }
            return isAssemblyFunctionality;
        }
    }
}
