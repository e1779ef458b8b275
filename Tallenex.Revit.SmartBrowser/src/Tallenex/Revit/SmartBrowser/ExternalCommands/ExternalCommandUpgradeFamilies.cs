/*
 * Upgrades every Revit family file under a user-chosen folder after a series of prompts. The user
 * confirms a backup, picks a folder and chooses whether backup files are deleted. The files are
 * found recursively, and the folder is passed to FamilyVersionUpgrade both as the file source and
 * as the backup location. Each refusal or failed check ends the method with Result.Cancelled.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandUpgradeFamilies
    {
		internal static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			DialogResult dialogResult = MessageBox.Show(Localization.GetString("messageMakeBuckUp"), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (dialogResult == DialogResult.Yes)
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

				DialogResult result = folderBrowserDialog.ShowDialog();

				if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
				{
					string folderToCreateBackupFiles = string.Empty;

					folderToCreateBackupFiles = folderBrowserDialog.SelectedPath;

					string selectedFolder = folderBrowserDialog.SelectedPath;

					// The write check runs on the selected folder before any files are listed.
					if (ApplicationData.CheckWritePermissionsInApplicationDataFolder(selectedFolder))
					{
						// The search includes all subfolders, so nested families are upgraded as
						// well.
						string[] files = Directory.GetFiles(selectedFolder, "*.rfa", SearchOption.AllDirectories);

						if (files != null && files.Count() > 0)
						{
							bool removeBackup = false;

							if (MessageBox.Show(Localization.GetString("messageDeleteBuckUpFiles"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
							{
								removeBackup = true;
							}

							// The instance is not kept; the call receives the command data, the
							// file list, the delete choice and the selected folder as the backup
							// location.
							new Tallenex.Revit.SmartBrowser.ParameterUtils.FamilyVersionUpgrade(commandData, files, removeBackup, folderToCreateBackupFiles);
						}
						else
						{
							MessageBox.Show(string.Format(Localization.GetString("messageSelectAnotherFolderForReading"), selectedFolder), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

							return Result.Cancelled;
						}
					}
					else
					{
						MessageBox.Show(string.Format(Localization.GetString("messageNoPermissionsForSave"), selectedFolder), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

						return Result.Cancelled;
					}
				}
				else
				{
					return Result.Cancelled;
				}
			}

			// Reached both when the user declines the backup prompt and after the upgrade is
			// started, so the method returns Cancelled in both cases.
			return Result.Cancelled;
		}
    }
}
