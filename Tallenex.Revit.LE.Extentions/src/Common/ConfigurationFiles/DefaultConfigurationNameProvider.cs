using System.Linq;
using System.IO;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    /// <summary>
    /// Used to store and retrieve Default config name that will be loaded at every startup
    /// </summary>
    public class DefaultConfigurationNameProvider
    {
        /// <summary>
        /// Used to store Default configuration file name
        /// </summary>
        public static string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        /// <summary>
        /// The file name is static and shared by every instance, so changing it affects all later
        /// reads and writes.
        /// </summary>
        private static string _fileName = "_Default_Configuration.xml";

        /// <summary>
        /// The configuration file name that need default configuration
        /// </summary>
        public string ConfigurationName
        {
            get { return _ConfigurationName; }
            set { _ConfigurationName = value; }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so serialization always writes a value.
        /// </summary>
        private string _ConfigurationName = "";//Need for serialization

        /// <summary>
        /// Used to save new configuration
        /// </summary>
        public DefaultConfigurationNameProvider()
        {
        }
        /// <summary>
        /// Not serialized state; it is set by the path constructor or after loading, and it is null
        /// after the parameterless constructor.
        /// </summary>
        private string _fullPath;

        /// <summary>
        /// Used to save configurations name
        /// </summary>
        public DefaultConfigurationNameProvider(string path)
        {
            // The file always lives at path plus "_Default_Configuration.xml" unless FileName is
            // changed.
            _fullPath = Path.Combine(path, _fileName);
        }

        /// <summary>
        /// Presist default configuration to current directory
        /// </summary>
        public void Persist()
        {
            try
            {
                // Any write error is swallowed, so the caller cannot tell whether the file was
                // saved.
                ApplicationData.SerializeXmlWithPath(this, _fullPath);
            }
            catch
            { }
        }
        /// <summary>
        /// Used to retrieve default configuration from directory if exist else creates a new one
        /// </summary>
        /// <param name="path"></param>
        public static DefaultConfigurationNameProvider GetDefaultConfigInfo(string path)
        {
            // A missing, unreadable or invalid file gives a new empty provider rather than an
            // error.
            try
            {
                string fullPath = Path.Combine(path, _fileName);
                //exist
                var shrConfig = ApplicationData.DeserializeXmlFromPath(typeof(DefaultConfigurationNameProvider), fullPath) as DefaultConfigurationNameProvider;
                if (shrConfig != null)
                {
                    // The path is restored after loading because it is not part of the stored
                    // data, and without it Persist would have no target.
                    shrConfig._fullPath = fullPath;
                    return shrConfig;
                }
            }
            catch
            {
            }

            //else
            return new DefaultConfigurationNameProvider(path);
        }
    }
}
