/*
 * Runs an install, repair, uninstall or rollback of a Revit add-on as one blocking call to Start,
 * reports progress through events on a 0 to 10000 scale, and leaves the outcome in Result and
 * ErrorMessage. Install gathers one file list from folders next to the running installer (program,
 * library, Revit add-in and a full copy of the setup folder), copies it, then patches .addin
 * manifests, registers libraries in Revit.ini files, writes an arguments file and registry
 * entries, and finally saves an InstallInfo record into the setup folder. Each step records what
 * it changed in the shared Info object. UnInstall reloads that record from disk and RollBack
 * reuses the one in memory; both walk it to delete files, prune empty folders and remove Revit.ini
 * entries and registry keys. The first failing step ends the sequence, and Pause and Cancel are
 * polled between items so the run can be suspended or stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using Tallenex.Mui;
using System.Threading;
using System.Security;
using Tallenex.RevitProducts;
using Microsoft.Win32;
using Tallenex.Logging;

namespace Tallenex.Products.Installer
{
    /// <summary>
    /// Runs one operation per Start call. The caller sets InstallType before calling Start, then
    /// reads Result, ErrorMessage and NotDeletedFiles once InstallCompleted fires.
    /// </summary>
    internal class AsyncInstaller
    {
        /// <summary>
        /// Status is a localized message. Percent is on a 0 to 10000 scale, so 2000 means 20
        /// percent and 10000 means done.
        /// </summary>
        public delegate void InstallProgressDelegate(string status, int percent);
        public delegate void InstallCompletedDelegate();

        /// <summary>
        /// Supplies everything the installer reads: configured folder names, target locations,
        /// product components, selected Revit products, language and installer arguments.
        /// </summary>
        private SetupController _controller;

        /// <summary>
        /// Raised directly without a null check, so a handler must be attached before Start runs
        /// Install, UnInstall or RollBack.
        /// </summary>
        public event InstallProgressDelegate InstallProgress;
        /// <summary>
        /// Fired once at the end of Start whatever the outcome, including when InstallType matches
        /// no case.
        /// </summary>
        public event InstallCompletedDelegate InstallCompleted;

        /// <summary>
        /// Chooses the operation Start runs. Undefined makes Start do nothing except fire
        /// InstallCompleted.
        /// </summary>
        public InstallType InstallType = InstallType.Undefined;
        /// <summary>
        /// Read only by CheckCancelation. Setting Pause makes the worker sleep in 300 ms steps
        /// until it is cleared. Setting Cancel makes the current step return Canceled at its next
        /// check.
        /// </summary>
        public bool Pause = false;
        public bool Cancel = false;
        /// <summary>
        /// Holds the outcome of the last Install or UnInstall; a RollBack run does not assign it.
        /// </summary>
        public InstallResult Result = InstallResult.Undefined;
        /// <summary>
        /// Localized text set by the step that fails, carrying the path, key or library involved
        /// and the exception message.
        /// </summary>
        public string ErrorMessage = null;
        /// <summary>
        /// Record of every change: copied files, used folders, library names, registry keys and
        /// target Revit products. Install fills it step by step and saves it last, UnInstall
        /// replaces it with the saved copy, and RollBack reads it as it stands.
        /// </summary>
        public InstallInfo Info = new InstallInfo();
        /// <summary>
        /// Files whose deletion failed but was tolerated; replaced by a fresh list at the start of
        /// every delete pass.
        /// </summary>
        public List<string> NotDeletedFiles = new List<string>();

        /// <summary>
        /// Scales every Thread.Sleep pause; at 1 the pauses last 0 to 10 ms.
        /// </summary>
        private int _delayMultiplier = 1;

        public AsyncInstaller(SetupController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Runs the chosen operation synchronously on the calling thread, so both events are raised
        /// on that thread too.
        /// </summary>
        public void Start()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Start().");

            // Install and Repair share one path. A repair copies every file again over the
            // existing ones and rewrites the same Revit.ini and registry entries.
            switch (InstallType)
            {
                case InstallType.Install:
                case InstallType.Repair:
                    // Result is reset before the call, so it reads Undefined while the operation
                    // runs rather than a previous run's value.
                    Result = InstallResult.Undefined;
                    Result = Install();
                    break;

                case InstallType.UnInstall:
                    Result = InstallResult.Undefined;
                    Result = UnInstall();
                    break;

                // RollBack undoes only what the current Info lists, so it has something to remove
                // only after an Install on this same instance has recorded changes.
                case InstallType.RollBack:
                    RollBack();
                    break;
            }

            if (InstallCompleted != null)
            {
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Start() fires event InstallCompleted.");
                InstallCompleted();
            }
        }

        /// <summary>
        /// Blocks while Pause is set, polling every 300 ms, then reports whether Cancel is set.
        /// Loops call it once per item, so a pause or cancel takes effect between items, never in
        /// the middle of a copy or delete.
        /// </summary>
        private bool CheckCancelation()
        {
            while (Pause)
            {
                Thread.Sleep(300);
            }
            return Cancel;
        }

        private InstallResult Install()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install().");

            // The idents of the Revit products chosen now are stored, so uninstall later removes
            // library entries from these same products even if the selection changes.
            Info.InstalledToRevitProducts = _controller.InstallToRevitProducts.GetProductIdents();

            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() install to revit idents: '" + Info.InstalledToRevitProducts?.ToString() + "'.");

            List<CopyFileInfo> filesToCopy = new List<CopyFileInfo>();

            // All source files come from folders next to the running installer assembly.
            string executionAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string executionAssemblyFolder = Path.GetDirectoryName(executionAssemblyPath);

            // The file list is built in four passes that share filesToCopy. Nothing is copied
            // until all passes finish, and a missing source folder simply contributes no files.
            InstallProgress(Localization.GetString("Progress_PreparingFileList"), 1000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() preparing file list: Program.");
            // Program files: installer folder plus FolderSourceProgram go to ProgramLocation, with
            // Component_<id> folder names translated to display names.
            PrepareFileListToCopy(
                executionAssemblyFolder,
                _controller.Configuration.FolderSourceProgram,
                _controller.ProgramLocation,
                "",
                new List<string>(),
                ref filesToCopy,
                true
            );

            InstallProgress(Localization.GetString("Progress_PreparingFileList"), 1666);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() preparing file list: Library.");
            // The library source root is kept because WriteLibraryLocationsToRevitIni later checks
            // which Component_<id> folders under it hold files.
            string sourceRootLibraryPath = Path.Combine(executionAssemblyFolder, _controller.Configuration.FolderSourceLibrary);
            PrepareFileListToCopy(
                sourceRootLibraryPath,
                "",
                _controller.LibraryLocation,
                "",
                new List<string>(),
                ref filesToCopy,
                true
            );

            InstallProgress(Localization.GetString("Progress_PreparingFileList"), 2000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() preparing file list: Addins.");
            // Add-in files go to the all-users add-in folder for the version of the first
            // configured Revit product. The returned list holds only these files, and it is
            // exactly what UpdateAddInManifestFiles rewrites later.
            string revitAddInLocation = InstalledRevitProductsAnalizer.GetRevitAddInFolder(UserScope.AllUsers, _controller.Configuration.RevitProducts[0].Version);
            List<CopyFileInfo> addInFiles = PrepareFileListToCopy(
                executionAssemblyFolder,
                _controller.Configuration.FolderSourceAddins,
                revitAddInLocation,
                "",
                new List<string>(),
                ref filesToCopy,
                true
            );

            InstallProgress(Localization.GetString("Progress_PreparingFileList"), 1333);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() preparing file list: Setup.");
            // Setup copy: the whole installer folder, at every depth and with no exclusions, goes
            // to ProgramLocation plus FolderTargetSetup without name translation, so it includes
            // the program, library and add-in source folders too. The target root recorded for
            // these files is ProgramLocation itself.
            PrepareFileListToCopy(
                executionAssemblyFolder,
                "",
                _controller.ProgramLocation,
                _controller.Configuration.FolderTargetSetup,
                new List<string>(),
                ref filesToCopy,
                false
            );

            InstallProgress(Localization.GetString("Progress_CopyingFiles"), 2000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() copying files.");
            // On Failed or Canceled, the files already copied are listed in Info.CopiedFiles,
            // which is what RollBack deletes.
            InstallResult copyResult = CopyFilesAndCreateFolders(
                filesToCopy
            );
            // Canceled is passed back unchanged, so Result can tell a cancel apart from a failure.
            if (copyResult != InstallResult.Completed) return copyResult;

            // Each remaining step returns at its first non-Completed result. Info is saved only
            // after all of them succeed, so a failed run saves no record of its own to disk.
            InstallProgress(Localization.GetString("Progress_UpdatingAddInFiles"), 7000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() updating AddIns manifest files.");
            InstallResult updateResult = UpdateAddInManifestFiles(
                addInFiles
            );
            if (updateResult != InstallResult.Completed) return updateResult;

            InstallProgress(Localization.GetString("Progress_AddingLibrariesToRevit"), 7500);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() adding library locations to Revit.ini files.");
            // Uses the source library path, not the target, to decide which components get a
            // Revit.ini entry.
            InstallResult writeLibraryResult = WriteLibraryLocationsToRevitIni(
                sourceRootLibraryPath
            );
            if (writeLibraryResult != InstallResult.Completed) return writeLibraryResult;

            InstallProgress(Localization.GetString("Progress_CreatingArgumentsTxtFile"), 8000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() creating arguments.txt file.");
            // The arguments file is added to CopiedFiles, so this step must run before Info.Save
            // for uninstall to remove the file.
            InstallResult createArgsResult = CreateArgumentsTxtFile(
                _controller.ProgramLocation
                );
            if (createArgsResult != InstallResult.Completed) return createArgsResult;

            InstallProgress(Localization.GetString("Progress_WritingToRegistry"), 8500);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() writing product information to registry.");
            InstallResult registryResult = WriteProductRegistryInformation();
            if (registryResult != InstallResult.Completed) return registryResult;

            InstallProgress(Localization.GetString("Progress_WritingToRegistry"), 8750);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() writing uninstall information to registry.");
            // Both registry steps add their key paths to Info before writing, so a key that was
            // only partly written is still listed for removal.
            InstallResult registryUninstallResult = WriteUninstallRegistryInformation();
            if (registryUninstallResult != InstallResult.Completed) return registryUninstallResult;

            InstallProgress(Localization.GetString("Progress_SavingUninstallInformation"), 9000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() saving uninstall information.");
            // Info goes into the copied setup folder, the same place UnInstall loads it from.
            string installInfoFolder = Path.Combine(_controller.ProgramLocation, _controller.Configuration.FolderTargetSetup);
            // A false return fails the install after every other change has already been made,
            // leaving those files and entries in place with no saved record.
            if (!Info.Save(installInfoFolder))
            {
                ErrorMessage = Localization.GetString("Error_CreatingUninstallInformation");
                return InstallResult.Failed;
            }
            Thread.Sleep(10 * _delayMultiplier);

            InstallProgress(Localization.GetString("Progress_Completing"), 10000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".Install() completing.");
            Thread.Sleep(5 * _delayMultiplier);
            return InstallResult.Completed;
        }

        /// <summary>
        /// Works from the InstallInfo saved at install time rather than from the current
        /// configuration, so it removes what was actually installed. A step that does not complete
        /// leaves all later steps undone.
        /// </summary>
        private InstallResult UnInstall()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UnInstall().");

            InstallProgress(Localization.GetString("Progress_LoadingUninstallInformation"), 1000);
            string installInfoFolder = Path.Combine(_controller.ProgramLocation, _controller.Configuration.FolderTargetSetup);
            // A null load ends the uninstall before anything is touched.
            Info = InstallInfo.Load(installInfoFolder);
            if (Info == null)
            {
                ErrorMessage = Localization.GetString("Error_LoadingUninstallInformation");
                return InstallResult.Failed;
            }
            Thread.Sleep(5 * _delayMultiplier);

            InstallProgress(Localization.GetString("Progress_DeletingFiles"), 2000);
            string executionAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string executionAssemblyFolder = Path.GetDirectoryName(executionAssemblyPath);
            // Failures on files under the running installer's own folder are tolerated and
            // collected in NotDeletedFiles, while any other failed delete fails the uninstall. The
            // require list is empty, so it overrides nothing here.
            List<string> ignoreRootFolders = new List<string>();
            ignoreRootFolders.Add(executionAssemblyFolder);
            List<string> requireRootFolders = new List<string>();
            InstallResult deleteFileResult = DeleteCopiedFiles(
                ignoreRootFolders,
                requireRootFolders,
                false,
                out NotDeletedFiles
                );
            if (deleteFileResult != InstallResult.Completed) return deleteFileResult;

            InstallProgress(Localization.GetString("Progress_DeletingFolders"), 7000);
            // Folders are pruned only after the files are gone, because DeleteEmptyFolders removes
            // a folder only when it holds nothing.
            InstallResult deleteFoldersResult = DeleteUsedRootFolders(false);
            if (deleteFoldersResult != InstallResult.Completed) return deleteFoldersResult;

            InstallProgress(Localization.GetString("Progress_RemovingLibrariesFromRevit"), 8000);
            InstallResult deleteLibraryResult = DeleteLibraryLocationsFromRevitIni(false);
            if (deleteLibraryResult != InstallResult.Completed) return deleteLibraryResult;

            InstallProgress(Localization.GetString("Progress_DeletingRegistryInformation"), 9000);
            InstallResult deleteRegistryResult = DeleteRegistryInformation(false);
            if (deleteRegistryResult != InstallResult.Completed) return deleteRegistryResult;

            InstallProgress(Localization.GetString("Progress_Completing"), 10000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UnInstall() completing.");
            Thread.Sleep(5 * _delayMultiplier);
            return InstallResult.Completed;
        }

        /// <summary>
        /// Runs the same removal steps as UnInstall, but from the in-memory Info and with no
        /// tolerated folders.
        /// </summary>
        private InstallResult RollBack()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".RollBack().");

            InstallProgress(Localization.GetString("Progress_DeletingFiles"), 2000);
            // Null lists mean no path is ignored, so every failed delete counts as an error and
            // fails the rollback.
            InstallResult deleteFileResult = DeleteCopiedFiles(
                null,
                null,
                false,
                out NotDeletedFiles
                );
            if (deleteFileResult != InstallResult.Completed) return deleteFileResult;

            InstallProgress(Localization.GetString("Progress_DeletingFolders"), 7000);
            InstallResult deleteFoldersResult = DeleteUsedRootFolders(false);
            if (deleteFoldersResult != InstallResult.Completed) return deleteFoldersResult;

            InstallProgress(Localization.GetString("Progress_RemovingLibrariesFromRevit"), 8000);
            InstallResult deleteLibraryResult = DeleteLibraryLocationsFromRevitIni(false);
            if (deleteLibraryResult != InstallResult.Completed) return deleteLibraryResult;

            InstallProgress(Localization.GetString("Progress_DeletingRegistryInformation"), 9000);
            InstallResult deleteRegistryResult = DeleteRegistryInformation(false);
            if (deleteRegistryResult != InstallResult.Completed) return deleteRegistryResult;


            InstallProgress(Localization.GetString("Progress_Completing"), 10000);
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".RollBack() completing.");
            Thread.Sleep(5 * _delayMultiplier);
            return InstallResult.Completed;
        }

        /// <summary>
        /// Maps every file under sourceRootPath plus sourceFolderName, at any depth, to the same
        /// relative subfolder under targetRootPath plus targetFolderName. Each entry is added both
        /// to the shared filesToCopy accumulator and to a list of this call's files only, which is
        /// returned; the two lists hold separate CopyFileInfo objects. A missing source folder adds
        /// nothing and returns an empty list.
        /// </summary>
        private List<CopyFileInfo> PrepareFileListToCopy(
            string sourceRootPath,
            string sourceFolderName,
            string targetRootPath,
            string targetFolderName,
            List<string> excludeSourceFolders,
            ref List<CopyFileInfo> filesToCopy,
            bool translateFolders
            )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".PrepareFileListToCopy('" + sourceRootPath + "', '" + sourceFolderName + "', '" + targetRootPath + "', '" + targetFolderName + "', '" + filesToCopy?.ToString() + "')");
            List<CopyFileInfo> preparedFilesToCopy = new List<CopyFileInfo>();

            // Path.Combine with an empty folder name returns the root unchanged, which is how
            // callers copy a whole root.
            string sourcePath = Path.Combine(sourceRootPath, sourceFolderName);
            string targetPath = Path.Combine(targetRootPath, targetFolderName);

            DirectoryInfo sourceInfo = new DirectoryInfo(sourcePath);
            if (sourceInfo.Exists)
            {
                // Only files are enumerated, so a folder with no files at any depth is never
                // recreated in the target.
                FileInfo[] sourceFileInfos = sourceInfo.GetFiles("*", SearchOption.AllDirectories);
                foreach (FileInfo sourceFileInfo in sourceFileInfos)
                {
                    string sourceFolder = sourceFileInfo.DirectoryName;
                    string sourceFile = sourceFileInfo.Name;

                    bool excludeFileFromCopy = false;
                    // A file is skipped when its folder starts with sourceRootPath plus the
                    // exclude folder. Every call in this class passes an empty list, so nothing is
                    // skipped here.
                    foreach (string excludeSourceFolder in excludeSourceFolders)
                    {
                        string excludeSourceRootPath = Path.Combine(sourceRootPath, excludeSourceFolder);
                        if (sourceFolder.StartsWith(excludeSourceRootPath))
                        {
                            excludeFileFromCopy = true;
                            break;
                        }
                    }

                    if (excludeFileFromCopy == false)
                    {
                        // The relative subfolder is the file's folder with the sourcePath prefix
                        // cut off and a leading separator dropped. Example: sourcePath
                        // C:\Inst\Program and folder C:\Inst\Program\Component_7\bin give
                        // Component_7\bin, while a file directly in sourcePath gives an empty
                        // string.
                        string targetSubFolders = sourceFolder;
                        targetSubFolders = targetSubFolders.Substring(sourcePath.Length);
                        if (targetSubFolders.Length > 0)
                        {
                            if (targetSubFolders[0] == Path.DirectorySeparatorChar) targetSubFolders = targetSubFolders.Substring(1);
                        }

                        // Replaces every occurrence of Component_<id> in the relative path with
                        // that component's display name, one component at a time. With component 7
                        // named Walls, Component_7\bin becomes Walls\bin. The manifests and
                        // Revit.ini entries use the same display names, so both sides must agree.
                        if (translateFolders)
                        {
                            foreach (Component c in _controller.Product.Components)
                            {
                                targetSubFolders = targetSubFolders.Replace("Component_" + c.Definition.Id, c.DisplayName);
                            }
                        }

                        string targetFolder = Path.Combine(targetPath, targetSubFolders);

                        // The target root is stored unchanged, and CopyFilesAndCreateFolders
                        // records it as a used folder for later pruning.
                        filesToCopy.Add(
                            new CopyFileInfo(
                                sourceRootPath,
                                sourceFolder,
                                targetRootPath,
                                targetFolder,
                                sourceFile
                            )
                        );

                        preparedFilesToCopy.Add(
                            new CopyFileInfo(
                                sourceRootPath,
                                sourceFolder,
                                targetRootPath,
                                targetFolder,
                                sourceFile
                            )
                        );

                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".PrepareFileListToCopy() prepared to copy file '" + sourceFile + "' from '" + sourceFolder + "' to '" + targetFolder + "'.");
                        // (int)(0.5 * 1) is 0, so at the default multiplier this is Sleep(0),
                        // which only yields the thread.
                        Thread.Sleep((int)(0.5 * _delayMultiplier));
                    }
                    else
                    {
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".PrepareFileListToCopy() skipped file '" + sourceFile + "' from '" + sourceFolder + "'.");
                    }
                }
            }

            return preparedFilesToCopy;
        }

        /// <summary>
        /// Creates target folders on demand, copies each file, and records every target path in
        /// Info.CopiedFiles and every folder in Info.UsedRootFolders as it goes. A cancel or
        /// failure part-way through therefore leaves an exact record of what now exists.
        /// </summary>
        private InstallResult CopyFilesAndCreateFolders(
            List<CopyFileInfo> filesToCopy
        )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders('" + filesToCopy?.ToString() + "').");
            int startPercent = 2000;
            int endPercent = 7000;
            int totalCount = filesToCopy.Count();
            int processIndex = 0;
            foreach (CopyFileInfo fileInfo in filesToCopy)
            {
                // Uses the index before the increment: with 10 files, the third (index 2) reports
                // 2000 + 5000 * 2 / 10 = 3000. Multiplying before dividing keeps integer
                // precision, and an empty list never enters the loop, so a totalCount of 0 is
                // never a divisor.
                InstallProgress(Localization.GetString("Progress_Copying", new object[] { fileInfo.FileName }), startPercent + (endPercent - startPercent) * processIndex / totalCount);
                processIndex++;
                // Checked after the file is reported but before it is touched, so a canceled file
                // is neither copied nor recorded.
                if (CheckCancelation()) return InstallResult.Canceled;
                try
                {
                    // Folders are created per file, so only folders that receive at least one file
                    // get created.
                    if (Directory.Exists(fileInfo.TargetFolder) == false)
                    {
                        Directory.CreateDirectory(fileInfo.TargetFolder);
                        Thread.Sleep(1 * _delayMultiplier);
                    }
                }
                catch (Exception e)
                {
                    ErrorMessage = Localization.GetString("Error_CreatingFolder", new object[] { fileInfo.TargetFolder, e.Message });
                    CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders() failed to create folder '" + fileInfo.TargetFolder + "'.");
                    CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders() exception " + e.ToString() + ".");
                    return InstallResult.Failed;
                }
                // Used folders include each target folder, its target root and, when the root's
                // parent is named after the product's Solution, that parent too. Example: root
                // C:\Apps\S1\Program with Solution S1 also records C:\Apps\S1, so uninstall can
                // remove that folder once it is empty. The Contains checks keep the list free of
                // duplicates.
                if (Info.UsedRootFolders.Contains(fileInfo.TargetFolder) == false) Info.UsedRootFolders.Add(fileInfo.TargetFolder);
                if (Info.UsedRootFolders.Contains(fileInfo.TargetRootFolder) == false) Info.UsedRootFolders.Add(fileInfo.TargetRootFolder);
                string targetParentLocation = Path.GetDirectoryName(fileInfo.TargetRootFolder);
                if (targetParentLocation.EndsWith(Path.DirectorySeparatorChar + _controller.Product.Definition.Solution))
                {
                    if (Info.UsedRootFolders.Contains(targetParentLocation) == false) Info.UsedRootFolders.Add(targetParentLocation);
                }

                string targetFilePath = Path.Combine(fileInfo.TargetFolder, fileInfo.FileName);
                string sourceFilePath = Path.Combine(fileInfo.SourceFolder, fileInfo.FileName);
                // The case-insensitive comparison skips copying a file onto itself, for example
                // when the installer already runs from the setup target folder. The path is still
                // recorded below, so uninstall deletes it.
                if (sourceFilePath.ToLower() != targetFilePath.ToLower())
                {
                    try
                    {
                        // Any existing target is deleted before the copy. If either call throws,
                        // the install fails with the target path in ErrorMessage.
                        if (File.Exists(targetFilePath))
                        {
                            File.Delete(targetFilePath);
                        }
                        File.Copy(
                            sourceFilePath,
                            targetFilePath,
                            true
                            );
                        Thread.Sleep(1 * _delayMultiplier);
                    }
                    catch (Exception e)
                    {
                        ErrorMessage = Localization.GetString("Error_CopyingFile", new object[] { targetFilePath, e.Message });
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders() failed to copy file from '" + sourceFilePath + "' to '" + targetFilePath + "'.");
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders() exception " + e.ToString() + ".");
                        return InstallResult.Failed;
                    }
                }

                // Reached only after a successful copy or a skipped self-copy, so CopiedFiles
                // never lists a file that failed to copy.
                Info.CopiedFiles.Add(targetFilePath);

                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CopyFilesAndCreateFolders() copied file from '" + sourceFilePath + "' to '" + targetFilePath + "'.");
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Deletes each path in Info.CopiedFiles in order. A failed delete is tolerated and listed
        /// in notDeletedFiles when the path starts with an ignore root and with no require root.
        /// Otherwise it is logged and, unless ignoreErrors is set, ends the pass with Failed; with
        /// ignoreErrors set, such failures are only logged and not listed.
        /// </summary>
        private InstallResult DeleteCopiedFiles(
            List<string> ignoreRootFolders,
            List<string> requireRootFolders,
            bool ignoreErrors,
            out List<string> notDeletedFiles
            )
        {
            // Assigned first, so the out parameter, and through it the NotDeletedFiles field, is a
            // fresh empty list even if the pass is canceled at once.
            notDeletedFiles = new List<string>();

            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteCopiedFiles('" + ignoreRootFolders?.ToString() + "', '" + requireRootFolders?.ToString() + "', '" + ignoreErrors.ToString() + "', '" + notDeletedFiles?.ToString() + "').");
            int startPercent = 2000;
            int endPercent = 7000;
            int totalCount = Info.CopiedFiles.Count();
            int processIndex = 0;
            foreach (string filePath in Info.CopiedFiles)
            {
                // Uses the same 2000 to 7000 progress mapping as copying. With no recorded files
                // the loop never runs, so no division by zero occurs.
                InstallProgress(Localization.GetString("Progress_Deleting", new object[] { filePath }), startPercent + (endPercent - startPercent) * processIndex / totalCount);
                processIndex++;
                if (CheckCancelation()) return InstallResult.Canceled;
                try
                {
                    // A file that is already missing counts as done, so repeating an uninstall or
                    // rollback does not fail on it.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteCopiedFiles() deleted file '" + filePath + "'.");
                        Thread.Sleep(1 * _delayMultiplier);
                    }
                }
                catch (Exception e)
                {
                    bool ignoreFile = false;
                    if (ignoreRootFolders != null)
                    {
                        foreach (string ignoreRootFolder in ignoreRootFolders)
                        {
                            // The match is a plain string prefix with no path normalization, so
                            // both sides must be written the same way.
                            if (filePath.StartsWith(ignoreRootFolder))
                            {
                                ignoreFile = true;
                                break;
                            }
                        }
                    }
                    bool requireFile = false;
                    if (requireRootFolders != null)
                    {
                        foreach (string requireRootFolder in requireRootFolders)
                        {
                            if (filePath.StartsWith(requireRootFolder))
                            {
                                requireFile = true;
                                break;
                            }
                        }
                    }

                    // Require roots override ignore roots: a file under both still counts as an
                    // error.
                    if (ignoreFile && requireFile == false)
                    {
                        notDeletedFiles.Add(filePath);
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteCopiedFiles() failed to delete file '" + filePath + "' but added to notDeletedFiles list.");
                    }
                    else
                    {
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteCopiedFiles() failed to delete file '" + filePath + "'.");
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteCopiedFiles() exception " + e.ToString() + ".");
                        if (ignoreErrors == false)
                        {
                            ErrorMessage = Localization.GetString("Error_DeletingFile", new object[] { filePath, e.Message });
                            return InstallResult.Failed;
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Prunes empty folders under each recorded folder and stops at the first non-Completed
        /// result. A folder that still holds any file, such as one listed in NotDeletedFiles,
        /// stays, and so do the folders above it up to the recorded root.
        /// </summary>
        private InstallResult DeleteUsedRootFolders(bool ignoreErrors)
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteUsedRootFolders('" + ignoreErrors.ToString() + "').");
            // Cancel is checked once here and again at every folder visited in DeleteEmptyFolders.
            if (CheckCancelation()) return InstallResult.Canceled;
            foreach (string usedRootFolder in Info.UsedRootFolders)
            {
                InstallResult deleteResult = DeleteEmptyFolders(
                    usedRootFolder,
                    ignoreErrors
                    );
                Thread.Sleep(1 * _delayMultiplier);
                if (deleteResult != InstallResult.Completed) return deleteResult;
            }
            return InstallResult.Completed;
        }
        /// <summary>
        /// Walks folders in post-order: subfolders are pruned first, then path is deleted only if
        /// it now has no files and no subfolders. Example: A\B\C with no files removes C, then B,
        /// then A, while a single file in B keeps B and A. The delete is non-recursive, so it never
        /// removes contents.
        /// </summary>
        private InstallResult DeleteEmptyFolders(
            string path,
            bool ignoreErrors
            )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteEmptyFolders('" + path + "','" + ignoreErrors.ToString() + "').");
            // Runs at every level of the recursion, so a cancel stops the walk at the next folder.
            if (CheckCancelation()) return InstallResult.Canceled;
            try
            {
                // A recorded folder may already be gone, removed while pruning an earlier entry
                // that contains it, and Exists turns that case into a no-op.
                if (Directory.Exists(path))
                {
                    // An enumeration error fails the call unless ignoreErrors is set; in that case
                    // the empty check below still runs.
                    string[] subDirecoriesPaths = Directory.GetDirectories(path);
                    foreach (string subDirecoryPath in subDirecoriesPaths)
                    {
                        InstallResult deleteResult = DeleteEmptyFolders(
                            subDirecoryPath,
                            ignoreErrors
                            );
                        if (deleteResult != InstallResult.Completed) return deleteResult;
                    }
                }
            }
            catch (Exception e)
            {
                if (ignoreErrors == false)
                {
                    ErrorMessage = Localization.GetString("Error_DeletingFolder", new object[] { path, e.Message });
                    return InstallResult.Failed;
                }
            }
            try
            {
                if (Directory.Exists(path))
                {
                    // Both counts are read after the recursion, so subfolders removed just before
                    // are no longer counted.
                    if (
                        Directory.GetFiles(path).Length == 0
                        && Directory.GetDirectories(path).Length == 0
                    )
                    {
                        // With recursive set to false, the delete throws if anything appeared
                        // meanwhile, and the catch below handles that.
                        Directory.Delete(path, false);
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteEmptyFolders() deleted folder '" + path + "'.");
                    }
                }
            }
            catch (Exception e)
            {
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteEmptyFolders() failed to delete folder '" + path + "'.");
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteEmptyFolders() exception " + e.ToString() + ".");
                if (ignoreErrors == false)
                {
                    ErrorMessage = Localization.GetString("Error_DeletingFolder", new object[] { path, e.Message });
                    return InstallResult.Failed;
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Rewrites each copied .addin file in its target folder. Component_&lt;id&gt; tokens
        /// become escaped display names, then string.Format fills {0} with the escaped program
        /// location. Example: &lt;Assembly&gt;{0}\Component_3\X.dll&lt;/Assembly&gt;, with
        /// ProgramLocation C:\Apps\S1 and component 3 named Walls, becomes
        /// &lt;Assembly&gt;C:\Apps\S1\Walls\X.dll&lt;/Assembly&gt;, matching the translated program
        /// folders.
        /// </summary>
        private InstallResult UpdateAddInManifestFiles(
            List<CopyFileInfo> addInFiles
            )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UpdateAddInManifestFiles('" + addInFiles?.ToString() + "').");
            foreach (CopyFileInfo addInFile in addInFiles)
            {
                if (CheckCancelation()) return InstallResult.Canceled;
                string fileName = Path.Combine(addInFile.TargetFolder, addInFile.FileName);

                // Files that no longer exist, or whose name does not end in .addin (checked
                // case-insensitively), are left alone.
                if (File.Exists(fileName))
                {
                    if (fileName.ToLower().EndsWith(".addin"))
                    {
                        try
                        {
                            // The text passes through string.Format, so a manifest may use {0}
                            // only for the program location and must double any literal brace.
                            // Otherwise Format throws and the install fails with
                            // Error_UpdatingAddInFile.
                            string s = File.ReadAllText(fileName);

                            //update component names in string.Format tags
                            foreach (Component c in _controller.Product.Components)
                            {
                                // Display names are XML-escaped because the manifest is XML. For
                                // example, "R&D" is written as "R&amp;D".
                                s = s.Replace("Component_" + c.Definition.Id, SecurityElement.Escape(c.DisplayName));
                            }

                            //update program location in application assembly
                            s = string.Format(s, SecurityElement.Escape(_controller.ProgramLocation));

                            // Overwritten in place. The path is already in CopiedFiles, so
                            // uninstall removes the edited file.
                            File.WriteAllText(fileName, s);
                            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UpdateAddInManifestFiles() updated '" + fileName + "'.");
                            Thread.Sleep(10 * _delayMultiplier);
                        }
                        catch (Exception e)
                        {
                            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UpdateAddInManifestFiles() failed to update file '" + fileName + "'.");
                            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".UpdateAddInManifestFiles() exception " + e.ToString() + ".");
                            ErrorMessage = Localization.GetString("Error_UpdatingAddInFile", new object[] { fileName, e.Message });
                            return InstallResult.Failed;
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Handles each component whose Component_&lt;id&gt; folder in the library source holds at
        /// least one file at any depth. It adds or replaces a library named by the display name,
        /// pointing at LibraryLocation plus DisplayName, where the translated library copy placed
        /// it. This is done in the Revit.ini of every selected Revit product.
        /// </summary>
        private InstallResult WriteLibraryLocationsToRevitIni(
            string sourceRootLibraryPath
            )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteLibraryLocationsToRevitIni('" + sourceRootLibraryPath + "').");
            foreach (Component c in _controller.Product.Components)
            {
                // Cancel is checked once per component, not per ini file.
                if (CheckCancelation()) return InstallResult.Canceled;
                string directoryPath = Path.Combine(sourceRootLibraryPath, "Component_" + c.Definition.Id);
                if (Directory.Exists(directoryPath))
                {
                    if (Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories).Length > 0)
                    {
                        string libraryName = c.DisplayName;
                        string libraryLocation = Path.Combine(_controller.LibraryLocation, c.DisplayName);
                        //Set link for installation to all main revit products 
                        foreach (RevitProduct product in _controller.InstallToRevitProducts)
                        {
                            try
                            {
                                // Products whose Revit.ini is missing are skipped without an
                                // error.
                                if (File.Exists(product.RevitIniLocation))
                                {
                                    RevitIniUtils.LibraryAddReplace(product.RevitIniLocation, libraryName, libraryLocation);
                                    CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteLibraryLocationsToRevitIni() added library '" + libraryName + "' = '" + libraryLocation + "' to '" + product.RevitIniLocation + "'.");
                                    // Each name is recorded once even when it is written to
                                    // several ini files. Uninstall removes every recorded name
                                    // from every recorded product.
                                    if (Info.AddedLibraryNames.Contains(libraryName) == false) Info.AddedLibraryNames.Add(libraryName);
                                    Thread.Sleep(10 * _delayMultiplier);
                                }
                            }
                            catch(Exception e)
                            {
                                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteLibraryLocationsToRevitIni() failed to add library '" + libraryName + "' = '" + libraryLocation + "' to '" + product.RevitIniLocation + "'.");
                                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteLibraryLocationsToRevitIni() exception " + e.ToString() + ".");
                                ErrorMessage = Localization.GetString("Error_AddingLibraryToRevit", new object[] { libraryName, product.RevitIniLocation, e.Message });
                                return InstallResult.Failed;
                            }
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Picks the controller's current Revit products whose idents were recorded at install,
        /// then removes every recorded library name from each one's Revit.ini. A product recorded
        /// at install but absent from the controller's list is not touched, and missing ini files
        /// are skipped.
        /// </summary>
        private InstallResult DeleteLibraryLocationsFromRevitIni(
            bool ignoreErrors
            )
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteLibraryLocationsFromRevitIni('" + ignoreErrors.ToString() + "').");
            Tallenex.RevitProducts.RevitProducts installedToRevit = new Tallenex.RevitProducts.RevitProducts();
            foreach (RevitProduct p in _controller.RevitProducts)
            {
                // Membership is decided by ident, as Install saved it from InstallToRevitProducts.
                if (Info.InstalledToRevitProducts.Contains(p.Definition.Ident))
                {
                    installedToRevit.Add(p);
                }
            }
            //Remove libraries from all main revit products
            foreach (RevitProduct product in installedToRevit)
            {
                foreach (string libraryName in Info.AddedLibraryNames)
                {
                    // Cancel is checked once per product and library pair.
                    if (CheckCancelation()) return InstallResult.Canceled;
                    try
                    {
                        if (File.Exists(product.RevitIniLocation))
                        {
                            RevitIniUtils.LibraryDelete(product.RevitIniLocation, libraryName);
                            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteLibraryLocationsFromRevitIni() removed library '" + libraryName + "' from '" + product.RevitIniLocation + "'.");
                            Thread.Sleep(10 * _delayMultiplier);
                        }
                    }
                    catch (Exception e)
                    {
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteLibraryLocationsFromRevitIni() failed to remove library '" + libraryName + "' from '" + product.RevitIniLocation + "'.");
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteLibraryLocationsFromRevitIni() exception " + e.ToString() + ".");
                        if (ignoreErrors == false)
                        {
                            ErrorMessage = Localization.GetString("Error_RemovingLibraryFromRevit", new object[] { libraryName, product.RevitIniLocation, e.Message });
                            return InstallResult.Failed;
                        }
                    }
                }
            }            
            return InstallResult.Completed;
        }

        /// <summary>
        /// Writes the installer arguments one per line into a fixed-name file in targetPath, so
        /// each install overwrites the previous file. A write failure fails the install, and there
        /// is no cancellation check.
        /// </summary>
        private InstallResult CreateArgumentsTxtFile(string targetPath)
        {
            string argumentsFilePath = Path.Combine(
                targetPath,
                "Ac.Products.Installer.Arguments.txt"
                );

            try
            {
                File.WriteAllLines(
                    argumentsFilePath,
                    _controller.InstallerArgs
                    );
            }
            catch (Exception e)
            {
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CreateArgumentsTxtFile() to write to file '" + argumentsFilePath + "'.");
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".CreateArgumentsTxtFile() exception " + e.ToString() + ".");
                ErrorMessage = Localization.GetString("Error_CreatingArgumentsTxtFile", new object[] { argumentsFilePath, e.Message });
                return InstallResult.Failed;
            }

            // The file is listed only after a successful write, so uninstall deletes it along with
            // the copied files.
            Info.CopiedFiles.Add(argumentsFilePath);

            return InstallResult.Completed;
        }

        /// <summary>
        /// Writes the product's own registry entry, holding language, both locations and command
        /// lines that rerun the copied installer from the setup folder.
        /// </summary>
        private InstallResult WriteProductRegistryInformation()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteProductRegistryInformation().");
            if (CheckCancelation()) return InstallResult.Canceled;
            try
            {
                string executionAssemblyPath = Assembly.GetExecutingAssembly().Location;
                string executableFileName = Path.GetFileName(executionAssemblyPath);

                string installerFilePath = Path.Combine(_controller.ProgramLocation, _controller.Configuration.FolderTargetSetup);
                // Path.Combine just appends the text here. With executable setup.exe, setup folder
                // C:\Apps\S1\Setup and language en, the uninstall command is
                // C:\Apps\S1\Setup\setup.exe /u /l en, and the modify command uses /m instead.
                string uninstalCommand = Path.Combine(installerFilePath, executableFileName + " /u /l " + _controller.Language);
                string modifyCommand = Path.Combine(installerFilePath, executableFileName + " /m /l " + _controller.Language);

                // Shared root keys go to UsedRootRegistryKeys, which uninstall deletes only when
                // empty. The product key goes to AddedRegistryKeys, which uninstall deletes with
                // its whole subtree. Both are recorded before the write, so a partial write is
                // still cleaned up.
                Info.UsedRootRegistryKeys.Add(RegistryInformation.InstallerKeyPath);
                Info.UsedRootRegistryKeys.Add(RegistryInformation.PackagesKeyPath);
                Info.UsedRootRegistryKeys.Add(RegistryInformation.RootKeyPath);

                Info.AddedRegistryKeys.Add(_controller.Product.RegistryKeyPath);

                _controller.Product.SaveToRegistry(
                    _controller.Language,
                    _controller.ProgramLocation,
                    _controller.LibraryLocation,
                    uninstalCommand,
                    modifyCommand
                );
                Thread.Sleep(10 * _delayMultiplier);
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteProductRegistryInformation() saved product to registry.");
            }
            catch (Exception e)
            {
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteProductRegistryInformation() failed to save product to registry.");
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteProductRegistryInformation() exception " + e.ToString() + ".");
                ErrorMessage = Localization.GetString("Error_WritingRegistryInformation", new object[] { e.Message });
                return InstallResult.Failed;
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Writes a second registry entry built by UninstallRegistryInfo.Create from the product,
        /// the same command lines and an icon path inside the setup folder.
        /// </summary>
        private InstallResult WriteUninstallRegistryInformation()
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteUninstallRegistryInformation().");
            if (CheckCancelation()) return InstallResult.Canceled;
            try
            {
                string executionAssemblyPath = Assembly.GetExecutingAssembly().Location;
                string executableFileName = Path.GetFileName(executionAssemblyPath);

                string installerFilePath = Path.Combine(_controller.ProgramLocation, _controller.Configuration.FolderTargetSetup);
                // Built exactly as in WriteProductRegistryInformation, so both entries start the
                // same installer.
                string uninstalCommand = Path.Combine(installerFilePath, executableFileName + " /u /l " + _controller.Language);
                string modifyCommand = Path.Combine(installerFilePath, executableFileName + " /m /l " + _controller.Language);

                string publisher = _controller.ProgramLocation;
                string iconLocation = Path.Combine(installerFilePath, _controller.Configuration.IconFileName);

                UninstallRegistryInfo info = UninstallRegistryInfo.Create(
                    _controller.Product,
                    publisher,
                    uninstalCommand,
                    modifyCommand,
                    iconLocation);

                // Recorded before Save, like the product key, so a failed save is still removed on
                // rollback.
                Info.AddedRegistryKeys.Add(info.RegistryKeyPath);

                info.Save();
                Thread.Sleep(10 * _delayMultiplier);
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteUninstallRegistryInformation() saved uninstall info '" + info?.ToString() + "' to registry.");
            }
            catch (Exception e)
            {
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteUninstallRegistryInformation() failed to save uninstall information to registry.");
                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".WriteUninstallRegistryInformation() exception " + e.ToString() + ".");
                ErrorMessage = Localization.GetString("Error_WritingRegistryInformation", new object[] { e.Message });
                return InstallResult.Failed;
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Makes two passes under HKEY_LOCAL_MACHINE. First each added key that exists is deleted
        /// with its whole subtree. Then each shared root key is deleted only if it has no subkeys
        /// left; that pass runs once in list order, so a root is removed only if it is already
        /// empty when reached. Errors fail the step unless ignoreErrors is set, in which case they
        /// are not logged either.
        /// </summary>
        private InstallResult DeleteRegistryInformation(bool ignoreErrors)
        {
            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation('" + ignoreErrors.ToString() + "').");
            // Iterates over a copy of AddedRegistryKeys.
            List<string> keysToDelete = new List<string>(Info.AddedRegistryKeys);
            foreach (string keyPath in keysToDelete)
            {
                try
                {
                    // Missing keys are skipped, so running the deletion twice does not fail.
                    if (Registry.LocalMachine.OpenSubKey(keyPath) != null)
                    {
                        Registry.LocalMachine.DeleteSubKeyTree(keyPath);
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() deleted key '" + keyPath + "'.");
                        Thread.Sleep(10 * _delayMultiplier);
                    }
                }
                catch(Exception e)
                {
                    if(ignoreErrors == false)
                    {
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() failed to delete registry key '" + keyPath + "'.");
                        CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() exception " + e.ToString() + ".");
                        ErrorMessage = Localization.GetString("Error_DeletingRegistryKey", new object[] { keyPath, e.Message });
                        return InstallResult.Failed;
                    }
                }
            }

            foreach(string keyPath in Info.UsedRootRegistryKeys)
            {
                // Opened read-only just to count subkeys; a missing root is skipped.
                RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadSubTree);
                if (rootKey != null)
                {
                    // A root that still has any subkey is kept.
                    if (rootKey.SubKeyCount == 0)
                    {
                        try
                        {
                            Registry.LocalMachine.DeleteSubKeyTree(keyPath);
                            CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() deleted key '" + keyPath + "'.");
                            Thread.Sleep(10 * _delayMultiplier);
                        }
                        catch (Exception e)
                        {
                            if (ignoreErrors == false)
                            {
                                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() failed to delete registry key '" + keyPath + "'.");
                                CommonMemLog.WriteLine(typeof(AsyncInstaller).ToString() + ".DeleteRegistryInformation() exception " + e.ToString() + ".");
                                ErrorMessage = Localization.GetString("Error_DeletingRegistryKey", new object[] { keyPath, e.Message });
                                return InstallResult.Failed;
                            }
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }
    }
}
