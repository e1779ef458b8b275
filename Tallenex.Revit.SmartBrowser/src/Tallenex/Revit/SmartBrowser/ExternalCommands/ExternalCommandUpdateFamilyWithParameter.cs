/*
 * Batch-updates Revit family files in a folder the user picks. After the user confirms the backup
 * prompt, every .rfa file under the chosen folder and its subfolders is gathered. The user then
 * chooses whether backup files should be deleted, and UpdateFamilyManager is constructed with the
 * command data, the file set, that choice and the folder. Declining the first prompt still returns
 * Succeeded; a cancelled dialog, an empty folder or a listing error returns Cancelled.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class ExternalCommandUpdateFamilyWithParameter
    {
        /// <summary>
        /// Update family format with parameteres
        /// </summary>
        /// <param name="commandData">Command data</param>
        /// <param name="message">Result message</param>
        /// <param name="elements">Revit elements</param>
        /// <returns>Result</returns>
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (MessageBox.Show(Localization.GetString("messageMakeBuckUp"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                HashSet<string> files = new HashSet<string>();
                // This local named Directory hides System.IO.Directory, which is why the listing
                // call below is written fully qualified.
                string Directory = string.Empty;
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.ShowDialog();
                // The dialog result is not checked; an empty selected path is what marks a cancel
                // here.
                if (string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                    return Result.Cancelled;
                else
                {
                    Directory = folderBrowserDialog.SelectedPath;
                    try
                    {
                        // Listing errors, such as an inaccessible folder, are caught below and
                        // shown to the user.
                        var retrivedFiles = System.IO.Directory.GetFiles(Directory, "*" + ".rfa", System.IO.SearchOption.AllDirectories);
                        foreach (var fl in retrivedFiles)
                        {
                            files.Add(fl);
                        }
                        if (retrivedFiles.Count() == 0)
                        {
                            MessageBox.Show(Localization.GetString("messageSelectAnotherFolder"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return Result.Cancelled;
                    }
                    if (files.Count > 0)
                    {
                        // Answering Yes to the delete prompt sets the flag passed to
                        // UpdateFamilyManager; No keeps it false.
                        var deleteRuleOneLevelUp = false;
                        if (MessageBox.Show(Localization.GetString("messageDeleteBuckUpFiles"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            deleteRuleOneLevelUp = true;
                        new UpdateFamilyManager(commandData, files, deleteRuleOneLevelUp, Directory);
                    }
                }
            }
            return Result.Succeeded;
        }
    }
}
