using System.Configuration;

namespace Tallenex.MELVOTOR.AppInfo
{
    /// <summary>
    /// What the add-ins know about the program they run in and about the vendor: the ribbon names,
    /// the language, the theme and the classifier web address. Each vendor value can be set by the
    /// host's app setting of the same name.
    /// </summary>
    public static class ApplicationInfo
    {
        public enum CurrentPlatform
        {
            Revit
        }

        public enum CurrentApplication
        {
            Generic
        }

        /// <summary>The platform and application the running add-in was started for.</summary>
        public static class PlatformInformation
        {
            public static CurrentPlatform Platform { get; set; }

            public static CurrentApplication App { get; set; }
        }

        public static class VendorInfoManager
        {
            /// <summary>The app setting "SelectedTheme"; the default theme is empty.</summary>
            public static string SelectedTheme => Setting("SelectedTheme", string.Empty);

            /// <summary>The app setting "Language" (e.g. "de"); null when unset, which keeps the current culture.</summary>
            public static string GetLang() => Setting("Language", null);

            public static string GetTabNamePelvodor() => Setting("TabNamePelvodor", "Pelvodor");

            public static string GetPanelNamePelvodor() => Setting("PanelNamePelvodor", "Pelvodor");

            public static string GetButtonNamePelvodorICS() => Setting("ButtonNamePelvodorICS", "Classification System");

            public static string GetAppNamePelvodor() => Setting("AppNamePelvodor", "Pelvodor");

            /// <summary>The classifier web service's address, without the "/api/" part.</summary>
            public static string GetInfinityClassifierWebUrl() => Setting("InfinityClassifierWebUrl", "http://server.example");

            private static string Setting(string name, string defaultValue) => ConfigurationManager.AppSettings[name] ?? defaultValue;
        }
    }
}
