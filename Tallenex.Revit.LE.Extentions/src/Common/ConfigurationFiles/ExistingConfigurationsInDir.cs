/*
 * Keeps a list of GUID strings in a file named by FileName inside a given directory, and reads and
 * writes that list through ApplicationData. GetFromDirectory builds the full path, loads the saved
 * object, and falls back to an empty instance. Pesist writes the current instance to the same
 * path.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    public class ExistingConfigurationsInDir
    {
        /// <summary>
        /// Both reading and writing use this name, so reassigning this static field changes the
        /// file for every instance.
        /// </summary>
        public static string FileName = "_CopiedConfigs.txt";
        /// <summary>
        /// A new instance starts with zero GUIDs. An empty instance is also what a failed read
        /// yields.
        /// </summary>
        private List<string> _configurationsGUIDS = new List<string>();

        /// <summary>
        /// Costructor
        /// </summary>
        public ExistingConfigurationsInDir()
        {
        }

        #region Public properties

        public List<string> ConfigurationsGUIDS
        {
            get { return _configurationsGUIDS; }
            set { _configurationsGUIDS = value; }
        }
        #endregion

        #region Public static

        /// <summary>
        /// This method never returns null. A missing file, a result of another type, or any
        /// exception all yield a new empty instance.
        /// </summary>
        public static ExistingConfigurationsInDir GetFromDirectory(string fullPathToDirectory)
        {
            try
            {
                string pathToFile = Path.Combine(fullPathToDirectory, FileName);
                if (File.Exists(pathToFile))
                {
                    ExistingConfigurationsInDir readObject = ApplicationData. DeserializeXmlFromPath(typeof(ExistingConfigurationsInDir), pathToFile) as ExistingConfigurationsInDir;
                    if (readObject != null)
                    {
                        return readObject;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new ExistingConfigurationsInDir();
        }

        /// <summary>
        /// Any exception is swallowed, so the caller gets no sign that writing failed.
        /// </summary>
        public void Pesist(string fullPathToDirectory )
        {
            try
            {
                string pathToFile = Path.Combine(fullPathToDirectory, FileName);

                ApplicationData.SerializeXmlWithPath(this, pathToFile);
            }
            catch (Exception)
            {
            }
        }

        #endregion

    }
}
