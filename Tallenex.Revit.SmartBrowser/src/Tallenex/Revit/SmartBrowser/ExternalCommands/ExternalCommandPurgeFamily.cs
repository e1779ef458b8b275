/*
 * Runs a family-cleaning command. A document that is not a family document gets an information
 * message and a Failed result. Otherwise a settings dialog is shown, and on OK its CleanSettings
 * are passed to FamilyCleaner.CleanFamily.
 */
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SMCommon = Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain;

using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
   public class ExternalCommandPurgeFamily
    {
        public static Result AGAExecute(ExternalCommandData commandData,ref string message, ElementSet elements)
        {
            Document doc= commandData.Application.ActiveUIDocument.Document;

            // The cleaning only applies to family documents, so the check runs before any dialog
            // appears.
            if (!doc.IsFamilyDocument)
            {
                MessageBox.Show(Localization.GetString("message002"),
                SMCommon.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Autodesk.Revit.UI.Result.Failed;
            }

            Forms.CleanSettingsForm dialog = new Forms.CleanSettingsForm();
            // ShowDialog blocks until the user closes the form, so DialogResult is final when it
            // is read below.
            dialog.ShowDialog();

            if (dialog.DialogResult == DialogResult.OK)
            {
                if (dialog != null)
                {
                    FamilyCleaner familyCleaner = new FamilyCleaner();

                    familyCleaner.CleanFamily(commandData, null, "", dialog.CleanSettings, false);
                }
                // Succeeded is returned whenever the user confirms, because the result of
                // CleanFamily is not checked.
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            else
                return Autodesk.Revit.UI.Result.Failed;
        
        }
    }
}
