/*
 * Stores and reads named string settings in the current AppDomain's data slots, so separately
 * loaded assemblies in the same domain see the same values. SetValue and GetValue wrap
 * AppDomain.SetData and GetData and swallow any exception. GetValue returns the given default when
 * a key is unset or reading fails. Each typed getter and setter fixes one key name. InitAppDomain
 * writes the product and sub-product names that ApplicationData reads when building folder paths,
 * so it needs to run before those paths are resolved.
 */
using System;
using Tallenex.Gui.Controls;
using RaldaLia.Pelvodor.Utilities.AppDomainUtils;
using Tallenex.Products;

namespace RaldaLia.Pelvodor.Utilities.AppDomainUtils
{
    /// <summary>
    /// Class to encapsulate calls to
    /// read and write data to appdomain.
    /// It intended to be used mainly between addinassemblies (tools for revit) and EvbeVik WPF application
    /// </summary>
    public class ConfigAppDomain
    {
        /// <summary>
        /// The key names are public static and not readonly, so reassigning one changes which slot
        /// every later call uses.
        /// </summary>
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";
        
        public static string SmartDockVendorPanelNameDomainKey = "SmartDockVendorPanelName";
        public static string SmartDockVendorDomainKey = "SmartDockVendorDomainValue";

        /// <summary>
        /// Method to retrive path to libary that that points to Revit-MetricLibraryPath
        /// </summary>
        public static string GetComponentLibaryPathToMetricOrImperial()
        {
            // Reads a different key from the one SetComponentLibaryPath writes; an unset key
            // yields the empty default.
            object oPath = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.LibraryPathFull", "");
            return oPath.ToString();
        }

        public static void SetComponentLibaryPath(string path)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsBELVEVEX.LibraryPath", path);
            }
            catch
            {

            }
        }
        public static string GetComponentLibaryPath()
        {
            object oPath = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.LibraryPath", "");
            return oPath.ToString();
        }
        
        /// <summary>
        /// Writes a separate domain-level key, independent of the
        /// PelreLiaRevitBidExtentionsBELVEVEX library path keys.
        /// </summary>
        public static void SetComponentLibaryPathDomain(string path)
        {
            try
            {
                SetValue("RaldaLia.Domain.LibraryPath", path);
            }
            catch
            {

            }
       }
        public static string GetComponentLibaryPathDomain()
        {
            try
            {
                object oPath = GetValue("RaldaLia.Domain.LibraryPath", "");
                return oPath.ToString();
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Reads a data-folder key that no setter in this class writes; returns empty when it is
        /// unset.
        /// </summary>
        public static string GetComponentDataFolderPathDomain()
        {
            try
            {
                object oPath = GetValue("Ac.Domain.DataFolderPath", "");
                return oPath.ToString();
            }
            catch
            {

            }
            return "";
        }

        public static void SetValue(string code, string value)
        {
            try
            {
                // SetData accepts any object, but every setter in this class stores strings, which
                // GetValue reads back through ToString.
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch {

            }

        }

        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                // GetData returns null for a key never set, which maps to the default; e.g.
                // GetValue("X", "d") with no X stored returns d. A stored non-string value would
                // come back as its ToString text.
                object oObject = AppDomain.CurrentDomain.GetData(code);

                if (oObject == null)
                    return defaulValue;
                else
                    return oObject.ToString();
            }
            catch
            {

            }
            return defaulValue;
        }

        public static void InitAppDomain(string LocalizationLanguage,
                                         string ApplicationData_ProductBELVEVEX, string ApplicationData_SubProductBELVEVEX, string HelpURL,
                                        string ComponentDisplayName)
        {
            // Runs the four-argument initialization, then records the display name.
            InitAppDomain(LocalizationLanguage, ApplicationData_ProductBELVEVEX, ApplicationData_SubProductBELVEVEX, HelpURL);
            SetComponentDisplayName(ComponentDisplayName);
        }

        /// <summary>
        /// Writes the localization language, help URL, product and sub-product folder names, and
        /// clears the active function to an empty string. A second call replaces all of these keys
        /// again.
        /// </summary>
        public static void InitAppDomain(string LocalizationLanguage,
                                                 string ApplicationData_ProductBELVEVEX, string ApplicationData_SubProductBELVEVEX, string HelpURL)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsBELVEVEX.LocalizationLanguage", LocalizationLanguage);
                SetValue("PelreLiaRevitBidExtentionsBELVEVEX.HelpURL", HelpURL);

                SetValue("ApplicationData_ProductBELVEVEX", ApplicationData_ProductBELVEVEX);
                SetValue("ApplicationData_SubProductBELVEVEX", ApplicationData_SubProductBELVEVEX);

                SetValue("PelreLiaRevitBidExtentionsBELVEVEX.ActiveFunction", "");
            }
            catch (Exception)
            { }
        }

        public static void SetComponentDisplayName(string ComponentDisplayName)
        {
            SetValue("PelreLiaRevitBidExtentionsBELVEVEX.ComponentDisplayName", ComponentDisplayName);
        }

        public static void SetComponentName(string componentName)
        {
            SetValue("PelreLiaRevitBidExtentionsBELVEVEX.ComponentName", componentName);
        }

        public static string GetComponentDisplayName()
        {
            object oObject = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.ComponentDisplayName", "");

            return oObject.ToString();
        }

        public static void SetActiveFunction(string value)
        {
            SetValue("PelreLiaRevitBidExtentionsBELVEVEX.ActiveFunction", value);
        }

        public static string GetActiveFunction()
        {
            object oObject = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.ActiveFunction", "");

            return oObject.ToString();
        }

        public static string GetComponentName()
        {
            // Unlike the other component getters, an unset component name falls back to a fixed
            // non-empty name.
            object oObject = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.ComponentName", "evbevik");

            return oObject.ToString();
        }

        public static void SetDisplayVersion(string displayVersion)
        {
            SetValue("PelreLiaRevitBidExtentionsBELVEVEX.DisplayVersion", displayVersion);
        }

        public static string GetDisplayVersion()
        {
            object oObject = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.DisplayVersion", "");
            return oObject.ToString();
        }

        public static void SetComponentProgramDataForlder(string programDataForlder)
        {
            SetValue("PelreLiaRevitBidExtentionsBELVEVEX.ProgramDataForlder", programDataForlder);
        }

        public static string GetComponentProgramDataForlder()
        {
            object oObject = GetValue("PelreLiaRevitBidExtentionsBELVEVEX.ProgramDataForlder", "");
            return oObject.ToString();
        }

        /// <summary>
        /// Reads the help URL and hands it to HttpLinkLauncher.OpenLink; any exception is
        /// swallowed.
        /// </summary>
        public static void ShowHelp()
        {
            try
            {
                var helpUrl = GetHelpUrl();
                if (helpUrl != null)
                    HttpLinkLauncher.OpenLink(helpUrl);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The caller chooses the fallback; with the default, an unstored URL gives an empty
        /// string.
        /// </summary>
        public static string GetHelpUrl(string defaultValue = "")
        {
            return GetValue("PelreLiaRevitBidExtentionsBELVEVEX.HelpURL", defaultValue);
        }

        /// <summary>
        /// Stores the unit type under its own key; GetComponentLibraryUnitType reads it back with
        /// an empty default.
        /// </summary>
        public static void SetComponentLibraryUnitType(string unitType)
        {
            
            try
            {
                SetValue("Ac.RevitTRME.Extentions.LibraryUnitType", unitType);
            }
            catch
            {

            }
       }
        
        public static string GetComponentLibraryUnitType()
        {
            
            try
            {
                 return GetValue("Ac.RevitTRME.Extentions.LibraryUnitType","");
          
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Builds a per-application key from the component's AppGuid parameter, e.g. the value abc
        /// reads key abcHelpUrl. Returns empty when the parameter is missing or blank, the key is
        /// unset or blank, or anything throws.
        /// </summary>
        public static string GetHelpAdress(Tallenex.Products.Component component)
        {
            try
            {
                Parameter appGuidParam = component.Parameters.Find(x => x.Key == @"AppGuid");

                if (appGuidParam != null && !string.IsNullOrWhiteSpace(appGuidParam.Value))
                {
                    string helpUrl = GetValue($"{appGuidParam.Value}HelpUrl", "");
                    if (!string.IsNullOrWhiteSpace(helpUrl))
                    {
                        return helpUrl;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }


        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            // Null, empty or whitespace input is stored as en, so this call never stores a blank
            // language.
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
            {
                twoLetterIsoLanguage = "en";
            }
            SetValue(DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }


        /// <summary>
        /// The default applies only when no language was set; e.g. after SetDesiredLanguage("")
        /// this returns en whatever defaultValue is.
        /// </summary>
        public static string GetDesiredLanguage(string defaultValue = "en")
        {
            return GetValue(DesiredLanguageDomainKey, defaultValue);
        }
        
        public static string GetDockVendorDomainValue(string defaultValue)
        {
            return GetValue(SmartDockVendorDomainKey, defaultValue);
        }

        public static string GetPanelNameBySmartDock()
        {
            // Falls back to a fixed panel name when none has been stored.
            return GetValue(SmartDockVendorPanelNameDomainKey, "TOOLS 4 BIM");
        }
    }
}
