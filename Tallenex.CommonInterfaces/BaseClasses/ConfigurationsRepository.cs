using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Tallenex.PELVOLOR.CommonInterfaces.BaseClasses
{
    public static class ConfigurationsRepository
    {
        /// <summary>The folder of the user's Pelvodor settings files.</summary>
        public static string StorageFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tallenex", "Pelvodor");
    }

    /// <summary>
    /// Named configurations kept in one JSON file of the user's settings folder, found by their
    /// GUID. Init reads the file; SaveConfig replaces the configuration of the same GUID and writes
    /// the file.
    /// </summary>
    public class ConfigurationsRepository<T> where T : class
    {
        private readonly string _fileName;
        private readonly Func<T, string> _guidOf;

        public ConfigurationsRepository(string fileName, Func<T, string> guidOf)
        {
            _fileName = fileName;
            _guidOf = guidOf;
        }

        public List<T> Items { get; private set; } = new List<T>();

        private string FilePath => Path.Combine(ConfigurationsRepository.StorageFolder, _fileName);

        public void Init()
        {
            Items = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(FilePath)) ?? new List<T>()
                : new List<T>();
        }

        public T GetConfig(string guid)
        {
            return Items.Find(x => string.Equals(_guidOf(x), guid, StringComparison.OrdinalIgnoreCase));
        }

        public void AddItem(T item)
        {
            Items.Add(item);
        }

        public void SaveConfig(T config)
        {
            int index = Items.FindIndex(x => string.Equals(_guidOf(x), _guidOf(config), StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                Items.Add(config);
            }
            else
            {
                Items[index] = config;
            }

            Directory.CreateDirectory(ConfigurationsRepository.StorageFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Items, Formatting.Indented));
        }
    }
}
