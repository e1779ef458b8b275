/*
 * Copies predefined sort-mark configurations from a source tree into a destination tree, one
 * folder per Revit built-in category, without duplicating configurations already present. The
 * constructor fixes both roots once: each gets a Configurations folder and then either the
 * region-named subfolder, when that exists under the source, or a plain Common subfolder.
 * LoadNeededFilesToDestination then works inside those roots. It reads the configuration GUIDs
 * already recorded in the destination, copies only the source files whose GUID is new, and saves
 * the updated GUID list back to the destination.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using System.IO;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// Used to preload prefefine configuration for SortMarks
    /// </summary>
    public class SMConfigFilesPreloader
    {
        private string _sourceDirectory;
        private string _destinationDirectory;

        public string SourceDirectory
        {
            get { return _sourceDirectory; }
            set { _sourceDirectory = value; }
        }

        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set { _destinationDirectory = value; }
        }

        public SMConfigFilesPreloader(string sourceDirectory, string destinationDirectory)
        {
            string sourceStart = Path.Combine(sourceDirectory, "Configurations");
            string destinationStart = Path.Combine(destinationDirectory, "Configurations");

            // The choice depends only on the source, so the destination takes the same subfolder
            // name even when that folder does not yet exist there.
            string src = Path.Combine(sourceStart, RegionUtilities.GetRegionName("Common"));
            if (Directory.Exists(src))
            {
                _sourceDirectory = src;
                _destinationDirectory = Path.Combine(destinationStart, RegionUtilities.GetRegionName("Common"));
            }
            else
            {
                _sourceDirectory = Path.Combine(sourceStart, "Common");
                _destinationDirectory = Path.Combine(destinationStart, "Common");
            }
        }

        public void LoadNeededFilesToDestination(BuiltInCategory bic)
        {
            try
            {
                // Both folders are named by the enum member's text, so source and destination
                // category folders pair up by that name.
                string src = Path.Combine(_sourceDirectory, bic.ToString());
                string dest = Path.Combine(_destinationDirectory, bic.ToString());
                if (Directory.Exists(src))
                {
                    InputOutputUtilities.CreateDirectory(dest);

                    ExistingConfigurationsInDir existingConfigsInDir = ExistingConfigurationsInDir.GetFromDirectory(dest);

                    SerializedTypeProvider providerFromDirectory = new SerializedTypeProvider(src);

                    List<DeserializedObjectFromFile<SMConfig>> configurationsFromDirectory = providerFromDirectory.GetObjectsAndFileInfoFromPath<SMConfig>();
                    if (configurationsFromDirectory != null)
                    {
                        // Each file is handled in its own try block, so a failure skips only that
                        // file; CopyTo with overwrite false throws when a file of the same name
                        // already exists in the destination, and that file is left uncopied.
                        foreach (DeserializedObjectFromFile<SMConfig> config in configurationsFromDirectory)
                        {
                            try
                            {
                                //Check if configuration already exist by GUID
                                if (!existingConfigsInDir.ConfigurationsGUIDS.Any(x => x == config.Item.ConfigurationGUID))
                                {
                                    //copy file to destination
                                    FileInfo fileCopiedInfo = config.FileInformation.CopyTo(Path.Combine(dest, config.FileInformation.Name), false);
                                    if (fileCopiedInfo != null)//If configuration successfully copied
                                    {
                                        // Recording the GUID straight away also skips any later
                                        // source file in this loop that carries the same GUID.
                                        existingConfigsInDir.ConfigurationsGUIDS.Add(config.Item.ConfigurationGUID);//add new guid to existing
                                    }
                                }
                            }
                            catch
                            { }
                        }
                        // The GUID list is saved only when the source yielded a list, and every
                        // exception in the method is swallowed, so the caller gets no sign of a
                        // failure.
                        existingConfigsInDir.Pesist(dest);
                    }
                }
            }
            catch
            { }
        }
    }
}
