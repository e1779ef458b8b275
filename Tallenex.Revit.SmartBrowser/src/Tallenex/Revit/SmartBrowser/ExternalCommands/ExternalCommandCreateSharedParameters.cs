/*
 * Runs the shared-parameter creation dialog inside one Revit transaction. In a project, the user
 * first picks categories through ModifyElementsCategories; a false prompt result or an empty
 * selection ends with Cancelled before any transaction opens. In a family document the picker is
 * skipped and the form gets a null category list. OK from the dialog commits the transaction and
 * returns Succeeded, while any other result or an exception rolls it back and returns Cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Common;

using Tallenex.Revit.SmartBrowser.SharedParameterCreationManager;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandCreateSharedParameters
    {
        internal static Result AGAExecute(ExternalCommandData commandData,ref string message,ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Document activeDoc = commandData.Application.ActiveUIDocument.Document;
            List<Category> divCatsList = null;
            if (!activeDoc.IsFamilyDocument)
            {
                ModifyElementsCategories div = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                div.categoryIds = null;
                div.multiSelect = true;
                div.retrieveCategoriesWichOnlyAllowParameterBinding = true;
                div.DoNotCheckForElementsInModel = true;
                bool promptResult = div.PromptSelectCategoryWithCategoryGroupingTabs();
                if (promptResult)
                {
                    divCatsList = div.selectedCategories;
                }
            }

            if ((activeDoc.IsFamilyDocument == true) || ((divCatsList != null) && (divCatsList.Count > 0)))
            {
                // The transaction is started before the form opens and is named after the
                // component's display name, so changes made while the form is open are committed
                // or rolled back together.
                Transaction transactionVariableModify = new Transaction(doc);
                transactionVariableModify.Start(CurrentComponent.Component.DisplayName);
                try
                {
                    SharedParameterCreationManagerForm fmRep = new SharedParameterCreationManagerForm(commandData);
                    fmRep.CategoriesForParameterCreation = divCatsList;
                    DialogResult result = fmRep.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // Commit and RollBack are called only while the status is still Started,
                        // since the Revit API throws when either is called on a transaction that
                        // is not started.
                        if (transactionVariableModify.GetStatus() == TransactionStatus.Started)
                        {
                            transactionVariableModify.Commit();
                        }
                        return Result.Succeeded;
                    }
                    else
                    {
                        if (transactionVariableModify.GetStatus() == TransactionStatus.Started)
                        {
                            transactionVariableModify.RollBack();
                        }
                        return Result.Cancelled;
                    }
                                
                }
                catch (Exception ex)
                {
                    if (transactionVariableModify.GetStatus() == TransactionStatus.Started)
                    {
                        transactionVariableModify.RollBack();
                    }
                    // Errors are shown to the user here and reported to Revit as Cancelled, not
                    // Failed, so message is left unchanged.
                    System.Windows.Forms.MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return Result.Cancelled;
                }

            }
            else
            {
                return Result.Cancelled;
            }
        }
    }
}
