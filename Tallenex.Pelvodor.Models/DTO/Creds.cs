using System.IO;
using System.Security.Cryptography;
using System.Text;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;

namespace Tallenex.PELVOLOR.Pelvodor.Models.DTO
{
    /// <summary>
    /// The classifier login the user chose to remember: email and key, kept encrypted for the
    /// current user in the settings folder.
    /// </summary>
    public class Creds
    {
        private static string FilePath => Path.Combine(ConfigurationsRepository.StorageFolder, "Creds.dat");

        public string Eml { get; set; }
        public string Ky { get; set; }

        /// <summary>The remembered login, or null when none is stored.</summary>
        public static Creds GetCreds()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }

            string[] lines = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(FilePath), null, DataProtectionScope.CurrentUser)).Split('\n');
            return new Creds { Eml = lines[0], Ky = lines[1] };
        }

        public static void Save(string email, string key)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, ProtectedData.Protect(Encoding.UTF8.GetBytes(email + "\n" + key), null, DataProtectionScope.CurrentUser));
        }

        public static void Delete()
        {
            File.Delete(FilePath);
        }
    }
}
