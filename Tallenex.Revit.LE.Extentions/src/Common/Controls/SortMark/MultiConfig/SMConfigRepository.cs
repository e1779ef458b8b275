/*
 * Stores sort-mark configurations as serialized files in one folder per Revit category and serves
 * them as a list sorted by name. The constructor builds and creates that folder, loads the saved
 * default name, then calls ReLoad. ReLoad reads the files, keeps this category's entries, adds a
 * placeholder with GUID "-1", and stamps each entry with the parameter name and command data.
 * Save, New, Rename and Delete act on files in the folder through GetFullPath, and most methods
 * swallow exceptions silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


using Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.MultiConfig
{
    public class SMConfigRepository : IConfigurationFilesRepository<SMConfig>
    {
        #region Private Fields

        private string _path;
        private string _parameterName;
        private Category _category;
        /// <summary>
        /// ReLoad passes this to SetData, but the constructor's ReLoad runs before any caller can
        /// assign it. The first load therefore passes null, and only a later ReLoad delivers an
        /// assigned value.
        /// </summary>
        public ExternalCommandData _commandData;
        /// <summary>
        /// Holds a deferred LINQ query, so the Where, Concat and OrderBy steps from ReLoad run
        /// again each time it is enumerated.
        /// </summary>
        private IEnumerable<DeserializedObjectFromFile<SMConfig>> _configurations;
        private DefaultConfigurationNameProvider _defaultConfigInfo;


        #endregion

        public SMConfigRepository(string path, Category category, string parameterName) {
            // Any failure here is swallowed; if it happens before ReLoad runs, Configurations
            // stays null.
            try {
                _parameterName = parameterName;
                _category = category;
                // Each category gets its own subfolder under path, named from the string form of
                // the category lookup; CreateDirectory does nothing if the folder already exists.
                _path = System.IO.Path.Combine(path, ElementInfoCS.GetBuiltInCategory(category).ToString());
                Directory.CreateDirectory(_path);
                _defaultConfigInfo = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_path);
                ReLoad();
            }
            catch {
            }
        }

        #region Public methods

        public void ReLoad() {
            var sp = new SerializedTypeProvider(_path);

            _configurations = sp.GetObjectsAndFileInfoFromPath<SMConfig>();
            // Files for other categories in the same folder are dropped by comparing the stored
            // CategoryId with this category's integer id.
            _configurations = _configurations.Where(x => x.Item.CategoryId == _category.Id.IntegerValue);

            var fakeConfig = new SMConfig(_category, _parameterName);
            fakeConfig.ConfigurationName = Tallenex.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration");
            fakeConfig.ConfigurationGUID = "-1";

            // The placeholder is sorted by name along with the real entries, so it need not come
            // first.
            this._configurations = this._configurations.Concat(new[] {new DeserializedObjectFromFile<SMConfig>(fakeConfig, "")}).OrderBy(x => x.Item.ConfigurationName);

            foreach (var config in this._configurations) {
                // Every entry, the placeholder included, gets this repository's parameter name,
                // overriding the one stored in its file.
                config.Item.PredefinedParameters.ParameterSortMark.InternalName = _parameterName;
                // A failing SetData is ignored so the remaining configurations are still prepared.
                try {
                    config.Item.SetData(_commandData);
                }catch { }
            }
        }

        public IEnumerable<DeserializedObjectFromFile<SMConfig>> Configurations {
            get { return _configurations; }
        }

        public void Save(DeserializedObjectFromFile<SMConfig> item) {
            try {
                // The target file comes from GetConfigurationFileName rather than FileInformation,
                // so it may differ from the file the item was read from.
                if (item != null && item.FileInformation != null) {
                        item.Item.Save(GetFullPath(item.Item.GetConfigurationFileName()));
                }
            }catch { }
        }

        public void Delete(DeserializedObjectFromFile<SMConfig> item) {
            try {
            if (item != null && item.FileInformation != null) {
                item.FileInformation.Delete();
            }
            }catch { }
        }

        /// <summary>
        /// Saves the source to a file named from configurationName, then reads it back as a
        /// separate instance. That instance gets the new name, the source's parameter name and a
        /// fresh GUID, and is saved again. _configurations is not changed here. On a null source, a
        /// failed read or any exception, itemFrom itself is returned.
        /// </summary>
        public DeserializedObjectFromFile<SMConfig> New(DeserializedObjectFromFile<SMConfig> itemFrom, string configurationName) {
            try {
            if (itemFrom != null) {
                var item = itemFrom.Item;

                
                var fileName = GetFullPath(item.GetConfigurationFileName(configurationName));

                item.Save(fileName);

                var newInst = SerializedTypeProvider.GetObjectAndFileInfoFromFullPath<SMConfig>(fileName);
                if (newInst != null) {
                    newInst.Item.ConfigurationName = configurationName;
                    newInst.Item.PredefinedParameters.ParameterSortMark.InternalName = itemFrom.Item.PredefinedParameters.ParameterSortMark.InternalName;
                    newInst.Item.ConfigurationGUID = Guid.NewGuid().ToString();
                    newInst.Item.Save(fileName);
                    return newInst;
                }
            }
            }catch { }
            return itemFrom;
        }

        public string GetFullPath(string fileName) {
            return Path.Combine(_path, fileName);
        }

        /// <summary>
        /// First throws when no entry matches the stored default name. That is caught, and the
        /// first entry in name order that is not the placeholder is returned instead, or null if
        /// only the placeholder exists.
        /// </summary>
        public DeserializedObjectFromFile<SMConfig> GetDefaultConfig() {
            try {
                var defaultConfig = Configurations.First(x => x.Item.ConfigurationName == _defaultConfigInfo.ConfigurationName);
                if (defaultConfig != null) {
                    return defaultConfig;
                }
            }
            catch {
            }
            return Configurations.FirstOrDefault(x => x.Item.ConfigurationGUID != "-1");
        }

        /// <summary>
        /// The default is kept by configuration name only, so Rename does not carry it over to the
        /// new name.
        /// </summary>
        public void SetDefaultConfig(DeserializedObjectFromFile<SMConfig> item) {
            try {
                _defaultConfigInfo.ConfigurationName = item.Item.ConfigurationName;
                _defaultConfigInfo.Persist();
            }catch { }
        }

        public void Rename(DeserializedObjectFromFile<SMConfig> itemFrom, string newName) {
            try {
                if (itemFrom != null) {
                    itemFrom.Item.ConfigurationName = newName;

                    var fileName = GetFullPath(itemFrom.Item.GetConfigurationFileName());
                    itemFrom.Item.Save(fileName);

                    try {
                        // The old file is removed only after the new one has been written.
                        if (!string.Equals(itemFrom.FileInformation.FullName, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase)) {
                            itemFrom.FileInformation.Delete();
                        }
                    }catch { }
                }
            }catch { }
        }
        #endregion
    }
}
