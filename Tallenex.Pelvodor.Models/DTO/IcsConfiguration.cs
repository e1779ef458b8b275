using System.IO;
using Newtonsoft.Json;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;

namespace Tallenex.PELVOLOR.Pelvodor.Models.DTO
{
    /// <summary>
    /// The classification window's last choice of segment, classifier and table, kept in the
    /// user's settings folder.
    /// </summary>
    public class IcsConfiguration
    {
        private static string FilePath => Path.Combine(ConfigurationsRepository.StorageFolder, "IcsConfiguration.json");

        public string SelectedSegmentUUID { get; set; }
        public int SelectedClassifierID { get; set; }
        public int SelectedTableID { get; set; }

        /// <summary>The stored choice, or an empty one when none was stored.</summary>
        public static IcsConfiguration GetConfig()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<IcsConfiguration>(File.ReadAllText(FilePath)) ?? new IcsConfiguration()
                : new IcsConfiguration();
        }

        public void WriteConfig()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
