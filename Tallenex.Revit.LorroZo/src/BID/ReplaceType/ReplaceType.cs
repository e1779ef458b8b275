/*
 * Replaces the family type of the selected family instances. ReplaceTypeForSelection gathers the
 * current selection, or prompts for one pick when nothing is selected. ReplaceElements then builds
 * a CategoryBrowserForm, and InitalizeReplaceElementForm configures it from the category of the
 * first instance. For windows and doors, the form is wired to CategoryBrowserController callbacks
 * that perform the replacement. For any other category, ReplaceElements itself changes the type
 * ids after the dialog returns OK. Each exit path hides the progress window before returning.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LorroZo.Forms;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.BID.ReplaceType
{
    public class ReplaceType
    {
        /// <summary>
        /// Metoda podmiana typu indywidualnych elementów przekazanych jako selekcja.
        /// </summary>
        /// <param name="commandData">Dane polecenia</param>
        public static Autodesk.Revit.UI.Result ReplaceTypeForSelection(ExternalCommandData commandData)
        {
            // Pobranie wybranych wcześniej elementów
            List<FamilyInstance> famInstances = new List<FamilyInstance>();
            // Every selected element must be a family instance that can take a type. The first one
            // that fails aborts the whole command with Cancelled, so selecting two doors and a
            // wall shows a warning and changes nothing.
            foreach (var elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem is FamilyInstance)
                {
                    FamilyInstance famInstance = elem as FamilyInstance;
                    if (famInstance.CanHaveTypeAssigned())
                    {
                        famInstances.Add(famInstance);
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", System.Windows.Forms.MessageBoxIcon.Warning);
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                }
                else
                {
                    MessageBoxUtilities.ShowMessage("messageSelectOnlyFamilyInstances", System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            // Brak zaznaczenia - wybór elementu w modelu
            if (famInstances.Count == 0)
            {
                // This prompt runs only when the selection yielded nothing. The
                // FamilyInstanceFilter limits picks to family instances, which is what makes the
                // `as` cast below meaningful.
                Element element = SelectionUtils.PromptUserToSelectInModel(commandData, ObjectType.Element, new FamilyInstanceFilter(), Tallenex.Mui.Localization.GetString("messageSelectFamilyInstance"), true);
                // A null result means nothing was picked, so the list stays empty and the command
                // ends as Cancelled.
                if (element != null)
                {
                    famInstances.Add(element as FamilyInstance);
                }
            }

            // Otwarcie formularza do zmiany
            if (famInstances.Count > 0)
            {
                return ReplaceElements(famInstances, commandData);
            }

            return Autodesk.Revit.UI.Result.Cancelled;


        }
        private static Autodesk.Revit.UI.Result ReplaceElements(List<FamilyInstance> famInstances, ExternalCommandData commandData)
        {
            // The progress window covers the time spent building and configuring the form.
            Tallenex.Gui.Forms.Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            Tallenex.Gui.Forms.Progress.SetComment(Mui.Localization.GetString("globalCaptionProceedingData"));

            CategoryBrowserForm catBrowserForm = new CategoryBrowserForm(null);
            // The result is true for windows and doors. In those cases the controller callbacks do
            // the replacement, so the type-change loop below runs only for other categories.
            bool showTypesOnly = InitalizeReplaceElementForm(famInstances, commandData, catBrowserForm);
            if (showTypesOnly == false)
            {
                // Only the generic path gets this caption; the window and door paths set their own
                // captions through SetFormCaption.
                catBrowserForm.Text = Mui.Localization.GetString("menuItemReplaceElements");
            }

            
            // Wyświetlenie najpierw na 1) Okno (jeżeli wszystkie wybrane elementy to okna) 2) Drzwi (jeżeli wszystkie wybrane elementy to drzwi) 3) Wszystkie elementy
            if (Tallenex.Gui.Forms.Progress.IsShown)
            {
                // Progress is hidden before the modal dialog opens, so it does not sit above the
                // form.
                Tallenex.Gui.Forms.Progress.Hide();
            }

            // Any dialog result other than OK returns Cancelled, and no instance is changed.
            if (catBrowserForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // OK with no chosen type falls through to Succeeded without changing anything.
                    if (catBrowserForm.SelectedElementId != null)
                    {
                        if (showTypesOnly == false)
                        {
                            Tallenex.Gui.Forms.Progress.Show(Mui.Localization.GetString("globalCaptionProceedingData"), true);
                            foreach (Element el in famInstances)
                            {
                                // Checks every instance before any type is changed; stops at the
                                // first instance that cannot take the chosen type.
                                if (!el.IsValidType(catBrowserForm.SelectedElementId))
                                {
                                    if (Tallenex.Gui.Forms.Progress.IsShown)
                                    {
                                        Tallenex.Gui.Forms.Progress.Hide();
                                    }
                                    MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", System.Windows.Forms.MessageBoxIcon.Warning);
                                    return Autodesk.Revit.UI.Result.Cancelled;
                                }
                            }
                            // This second pass runs only after every instance has passed
                            // IsValidType, so an unsuitable type never leaves just some of the
                            // instances changed.
                            foreach (Element el in famInstances)
                            {
                                el.ChangeTypeId(catBrowserForm.SelectedElementId);
                            }
                            if (Tallenex.Gui.Forms.Progress.IsShown)
                            {
                                Tallenex.Gui.Forms.Progress.Hide();
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception from validation or ChangeTypeId ends with Failed. Instances
                    // already changed earlier in the loop are not reverted here.
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                    {
                        Tallenex.Gui.Forms.Progress.Hide();
                    }
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // Succeeded is also returned for the window and door paths, where this method
                // makes no change of its own after OK.
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            return Autodesk.Revit.UI.Result.Cancelled;
        }
        /// <summary>
        /// Metoda zwraca informację czy nalezy wyświetlać wszytkie wybrane elementy (false) czy tylko typy wybranych elementów (true)
        /// </summary>
        /// <param name="famInstances"></param>
        /// <param name="commandData"></param>
        private static bool InitalizeReplaceElementForm(List<FamilyInstance> famInstances, ExternalCommandData commandData, CategoryBrowserForm catBrowserForm)
        {
            // Only the first instance's category picks the branch. For example, a selection
            // listing a door first and then a window takes the door path for both.
            bool showTypesOnly = false;

            if (famInstances[0].Category.Id.IntegerValue == Convert.ToInt32(BuiltInCategory.OST_Windows))
            {
                showTypesOnly = true;
                // The controller and the form both receive the selection as integer element ids.
                List<int> famInstancesIds = EPUtils.GetElementIds(famInstances);
                ElementId categoryIdOfChangedTypeElement = new ElementId(BuiltInCategory.OST_Windows);
                // A new, empty Form is passed as the owner argument to both the controller and the
                // category browser.
                System.Windows.Forms.Form dummyFormOwner = new System.Windows.Forms.Form();
                // jeżeli wszystkie okna to skylighty to zmień im zestawy parametrów w dialogu aby dziedzycyły te z zestawu Skylight. 
                if (CategoryBrowserController.isAllSelectedSkylights(famInstancesIds, commandData) == true)
                {
                    // stworzenie kontrolera i przekazanie mu elementów do zamiany typu
                    CategoryBrowserController cbc = new CategoryBrowserController();
                    // The controller is initialised before its methods are registered as
                    // callbacks. The form's OK button then calls replaceWithSkylightCall, which
                    // does the replacement.
                    cbc.Initialize(commandData, categoryIdOfChangedTypeElement, famInstancesIds, dummyFormOwner);
                    catBrowserForm.buttonOkCallBack(cbc.replaceWithSkylightCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cbc.cbKeepOldDimensionsCheckedChanged);

                    catBrowserForm.Initialize(commandData, categoryIdOfChangedTypeElement, famInstancesIds, dummyFormOwner, cbc);

                    int skylightParameterValue = 4;
                    // Only window-category families whose integer built-in parameter equals
                    // skylightParameterValue are listed; the else branch excludes exactly this
                    // same set.
                    catBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(categoryIdOfChangedTypeElement, (BuiltInParameter)(-1012843), StorageType.Integer, skylightParameterValue); //wyswietlenie tylko rodzin o danej kategorii  
                }
                // jeżeli wszystkie te okna nie są skylightami to pozwól zamienić je na skylight
                // jeżeli wśród wybranych jest przynajmniej jedno okno to zamień je wszystkie na wszystkie okna (skylighty odfiltruje wcześniej)
                else
                {
                    // stworzenie kontrolera i przekazanie mu elementów do zamiany typu
                    CategoryBrowserController cbc = new CategoryBrowserController();
                    cbc.Initialize(commandData, categoryIdOfChangedTypeElement, famInstancesIds, dummyFormOwner);
                    // For windows that are not all skylights, OK calls replaceWithWindowCall, and
                    // the type-name configuration button is shown.
                    catBrowserForm.buttonOkCallBack(cbc.replaceWithWindowCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cbc.cbKeepOldDimensionsCheckedChanged);

                    catBrowserForm.Initialize(commandData, categoryIdOfChangedTypeElement, famInstancesIds, dummyFormOwner, cbc);
                    catBrowserForm.buttonTypeNameConfigurationVisible(true);

                    int skylightParameterValue = 4;
                    catBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(categoryIdOfChangedTypeElement, (BuiltInParameter)(-1012843), StorageType.Integer, skylightParameterValue); // Wykluczenie rodzin skylight, czyli tych co mają ten odpowiedni parametr
                }
                catBrowserForm.SetFormCaption(Mui.Localization.GetString("menuItemReplaceWindow"));
            }
            else if (famInstances[0].Category.Id.IntegerValue == Convert.ToInt32(BuiltInCategory.OST_Doors))
            {
                showTypesOnly = true;
                List<int> famInstancesIds = EPUtils.GetElementIds(famInstances);
                System.Windows.Forms.Form dummyFormOwner = new System.Windows.Forms.Form();
                // stworzenie kontrolera i przekazanie mu elementów do zamiany typu
                CategoryBrowserController cbc = new CategoryBrowserController();
                // The door path uses the first instance's category id directly rather than a fixed
                // built-in category.
                cbc.Initialize(commandData, famInstances[0].Category.Id, famInstancesIds, dummyFormOwner);
                catBrowserForm.buttonOkCallBack(cbc.replaceWithDoorCall);
                catBrowserForm.cbKeepOldDimensionsCallBack(cbc.cbKeepOldDimensionsCheckedChanged);

                catBrowserForm.Initialize(commandData, famInstances[0].Category.Id, famInstancesIds, dummyFormOwner, cbc);

                // Of the three branches, only the door path shows the keep-old-dimensions check
                // box; the generic branch hides it.
                catBrowserForm.ShowKeepOldDimensionsCheckBox(true);
                catBrowserForm.buttonTypeNameConfigurationVisible(true);
                catBrowserForm.SetFormCaption(Mui.Localization.GetString("menuItemReplaceDoor"));
            }
            else
            {
                //nie wyświetlaj opcji hosta, nie wyświetlaj checkboxa KeepSomeDimensions
                showTypesOnly = false;
                // The generic path hides the check box and the edit-family-set button, shows Close
                // and OK, and uses InitializeForTypeChange without a controller.
                catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                catBrowserForm.buttonEditFamilySetVisible(false);
                catBrowserForm.buttonCloseVisible(true);
                catBrowserForm.buttonOkVisible(true);

                catBrowserForm.InitializeForTypeChange(commandData, famInstances[0].Category.Id, null);

            }
            return showTypesOnly;
        }

    }
}
