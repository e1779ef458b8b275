/*
 * Runs the create-sub-category command, which works only in a family document. In a family
 * document it starts a transaction named after the current component, shows the sub-category
 * dialog, and commits the transaction when the dialog returns OK. Any other dialog result, or an
 * exception, rolls the transaction back. Any change the dialog makes to the document through the
 * command data falls inside that transaction. In any other document it shows a localized message
 * and fails without opening a transaction.
 */
using System;
using System.Text;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.SubCategoryManager;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandCreateSubCategory
    {
        internal static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document mainDocument = commandData.Application.ActiveUIDocument.Document;
            // Both variables hold the same active document. The transaction is built on one and
            // the family check reads the other.
            Document doc = commandData.Application.ActiveUIDocument.Document;
            if (doc.IsFamilyDocument)
            {
                Autodesk.Revit.DB.Transaction subCatTransaction = new Autodesk.Revit.DB.Transaction(mainDocument);


                subCatTransaction.Start(CurrentComponent.Component.DisplayName);
                try
                {

                    SubCategoryDataForm dataForm = new SubCategoryDataForm(commandData);
                    DialogResult dlgResult = dataForm.ShowDialog();
                    if (dlgResult == DialogResult.OK)
                    {
                        // Commit and RollBack are only valid while the transaction is Started.
                        // This check avoids an error if the dialog already ended the transaction
                        // itself.
                        if (subCatTransaction.GetStatus() == TransactionStatus.Started)
                        {
                            subCatTransaction.Commit();
                        }
                        return Result.Succeeded;
                    }
                    else
                    {
                        if (subCatTransaction.GetStatus() == TransactionStatus.Started)
                        {
                            subCatTransaction.RollBack();
                        }
                        // A cancelled or closed dialog is reported as Failed, and the
                        // transaction's changes are discarded.
                        return Result.Failed;
                    }


                }
                catch (Exception ex)
                {

                    // The transaction is rolled back before the message box opens, so nothing
                    // half-made stays in the family.
                    if (subCatTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subCatTransaction.RollBack();
                    }
                    MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return Result.Failed;

                }
            }

            else
            {
                MessageBox.Show(Localization.GetString("messageCreateSubOnlyInFamilyDoc"), ConfigAppDomain.GetComponentDisplayName(),
                                  MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                return Result.Failed;
            }
        }

        private static int imageSizeSquare = 625;
    }
}
