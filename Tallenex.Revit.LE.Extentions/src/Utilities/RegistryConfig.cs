/*
 * Stores per-user settings for a named program under
 * HKEY_CURRENT_USER\Software\ExampleSoft\<softwareName>, in two subkeys. Config holds a dictionary
 * of typed settings; LastValues holds single string entries. LoadConfig reads only the names found
 * in the supplied defaults and falls back to each default value. SaveConfig writes bool and int
 * values as DWORD and every other value as a string.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class RegistryConfig
    {
        public static Dictionary<string, object> LoadConfig(string softwareName, Dictionary<string, object> defaultConfig)
        {
            // The key is opened only to test whether it exists, so that it can be created before
            // values are read.
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\ExampleSoft\" + softwareName + @"\Config");
            if (regKey == null)
            {
                Registry.CurrentUser.CreateSubKey(@"Software\ExampleSoft\" + softwareName + @"\Config");
            }
            Dictionary<string, object> configuration = new Dictionary<string, object>();
            foreach (var item in defaultConfig)
            {
                // Registry.GetValue returns item.Value when the named value is absent. Registry
                // values whose names are not keys of defaultConfig are never read.
                configuration[item.Key] = Registry.GetValue(@"HKEY_CURRENT_USER\Software\ExampleSoft\" + softwareName + @"\Config", item.Key, item.Value);
                // A bool saved by SaveConfig comes back as a DWORD integer, so it is turned back
                // into a bool. For example, a stored 1 becomes true and a stored 0 becomes false.
                if (item.Value is bool)
                {
                    configuration[item.Key] = Convert.ToBoolean(configuration[item.Key]);
                }
            }
            return configuration;
        }

        public static void SaveConfig(string softwareName, Dictionary<string, object> config)
        {

            foreach (var item in config)
            {

                // Only bool and int go out as DWORD. Any other value, such as a double 1.5, is
                // stored as text, so LoadConfig later returns the string "1.5" rather than a
                // double.
                if (item.Value is bool | item.Value is int)
                {
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\ExampleSoft\" + softwareName + @"\Config", item.Key, item.Value, RegistryValueKind.DWord);
                }
                else
                {
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\ExampleSoft\" + softwareName + @"\Config", item.Key, item.Value, RegistryValueKind.String);
                }
            }
        }


        public static string LoadLastValue(string softwareName, string name, string defaultValue)
        {
            if (Registry.CurrentUser.OpenSubKey(@"Software\ExampleSoft\" + softwareName + @"\LastValues") == null)
            {
                Registry.CurrentUser.CreateSubKey(@"Software\ExampleSoft\" + softwareName + @"\LastValues");
            }
            // The stored value, or defaultValue when none exists, is always returned as a string.
            return Registry.GetValue(@"HKEY_CURRENT_USER\Software\ExampleSoft\" + softwareName + @"\LastValues", name, defaultValue).ToString();
        }
        public static void SaveLastValue(string softwareName, string name, string value)
        {
            // With no value kind given, the string is written as REG_SZ. Registry.SetValue creates
            // the LastValues key if it is missing.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\ExampleSoft\" + softwareName + @"\LastValues", name, value);
        }
    }
}
