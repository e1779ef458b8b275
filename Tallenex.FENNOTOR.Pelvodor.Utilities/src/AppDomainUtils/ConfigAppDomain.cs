using System;
using Tallenex.Products;
using Tallenex.Gui.Controls;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.AppDomainUtils
{
    /// <summary>
    /// Keeps shared settings as named values on the current AppDomain, so every component loaded
    /// into the same domain sees the same values. Getters return a default whenever a value is
    /// unset, and no call here throws to the caller.
    /// </summary>
    public class ConfigAppDomain
    {
        /// <summary>
        /// Devuelve la la ruta a la libreria de componentes en formato metrico o inglés.
        /// </summary>
        /// <returns></returns>
        public static string GetComponentLibaryPathToMetricOrImperial()
        {
            // Reads a different key, ".LibraryPathFull", from the one written by
            // SetComponentLibaryPath. Nothing in this class sets that key.
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.LibraryPathFull", "").ToString();
        }

        /// <summary>
        /// Establece el value para ver la ruta de la libreria de componentes.
        /// </summary>
        /// <param name="path"></param>
        public static void SetComponentLibaryPath(string path)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsFENNOTOR.LibraryPath", path);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Devuelve la ruta de la libreria de componentes.
        /// </summary>
        /// <returns></returns>
        public static string GetComponentLibaryPath()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.LibraryPath", "").ToString();

        }

        /// <summary>
        /// These key names are public and are read by other code, so renaming them cuts that code
        /// off from the shared values.
        /// </summary>
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";
        public static string SmartDockVendorPanelNameDomainKey = "SmartDockVendorPanelName";
        public static string SmartDockVendorDomainKey = "SmartDockVendorDomainValue";

        /// <summary>
        /// Establece la ruta de la libreria de componentes del dominio
        /// </summary>
        public static void SetComponentLibaryPathDomain(string path)
        {
            try
            {
                SetValue("AcFENNOTOR.Domain.LibraryPath",path);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Devuelve la ruta de la libreria de componentes del dominio
        /// </summary>
        /// <returns></returns>
        public static string GetComponentLibaryPathDomain()
        {
            try
            {
                return GetValue("AcFENNOTOR.Domain.LibraryPath", "").ToString();
            }
            catch
            {

            }
            return "";
        }

        public static string GetComponentDataFolderPathDomain()
        {
            try
            {
                return GetValue("Ac.Domain.DataFolderPath", "").ToString();
            }
            catch
            {

            }
            return "";
        }

        public static void SetValue(String code, string value)
        {
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch
            {

            }
        }


        /// <summary>
        /// A stored null or a missing key both yield defaulValue. Any other stored object is
        /// returned through ToString.
        /// </summary>
        public static string GetValue(String code, string defaulValue)
        {
            try
            {
                object obj = AppDomain.CurrentDomain.GetData(code);

                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return defaulValue;
                }
            }
            catch
            {

            }
            return defaulValue;
        }


        /// <summary>
        /// Inicia AppDomain con las propiedades del programa
        /// </summary>
        /// <param name="LocalizationLanguage"></param>
        /// <param name="ApplicationData_ProductFENNOTOR"></param>
        /// <param name="ApplicationData_SubProductFENNOTOR"></param>
        /// <param name="HelpURL"></param>
        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductFENNOTOR, string ApplicationData_SubProductFENNOTOR, string HelpURL)
        {
            // The active function is reset to empty on every initialisation. The "_HACK" override
            // key is not touched, so if it is set it still wins over the sub-product passed in
            // here.
            try
            {
                SetValue("PelreLiaRevitBidExtentionsFENNOTOR.LocalizationLanguage", LocalizationLanguage);
                SetValue("PelreLiaRevitBidExtentionsFENNOTOR.HelpURL", HelpURL);
                SetValue("ApplicationData_ProductFENNOTOR", ApplicationData_ProductFENNOTOR);
                SetValue("ApplicationData_SubProductFENNOTOR", ApplicationData_SubProductFENNOTOR);
                SetValue("PelreLiaRevitBidExtentionsFENNOTOR.ActiveFunction", "");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Inicia AppDomain con las propiedades del programa
        /// </summary>
        /// <param name="LocalizationLanguage"></param>
        /// <param name="ApplicationData_ProductFENNOTOR"></param>
        /// <param name="ApplicationData_SubProductFENNOTOR"></param>
        /// <param name="HelpURL"></param>
        /// <param name="ComponentDisplayName"></param>
        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductFENNOTOR, string ApplicationData_SubProductFENNOTOR, string HelpURL, string ComponentDisplayName)
        {
            InitAppDomain(LocalizationLanguage, ApplicationData_ProductFENNOTOR, ApplicationData_SubProductFENNOTOR, HelpURL);
            SetComponentDisplayName(ComponentDisplayName);
        }

        /// <summary>
        /// Establece que tipo de libreria de componentes hay, metrico o imperial.
        /// </summary>
        /// <param name="ComponentDisplayName"></param>
        public static void SetComponentDisplayName(string ComponentDisplayName)
        {
            SetValue("PelreLiaRevitBidExtentionsFENNOTOR.ComponentDisplayName", ComponentDisplayName);
        }

        /// <summary>
        /// Establece el nombre del componente evbevik, tools4ada, tools4vectorworks...        
        /// </summary>
        /// <param name="componentName"></param>
        public static void SetComponentName(string componentName)
        {
            SetValue("PelreLiaRevitBidExtentionsFENNOTOR.ComponentName", componentName);
        }

        /// <summary>
        /// Obtiene si la libreria de componentes es metrica o imperial.
        /// </summary>
        /// <returns></returns>
        public static string GetComponentDisplayName()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.ComponentDisplayName", "").ToString();
        }


        /// <summary>
        /// Establece el valor de la variable ActiveFunction. Para conocer qué función del programa se esta usando en el objeto Create() de Revit
        /// </summary>
        /// <param name="value"></param>
        public static void SetActiveFunction(string value)
        {
            SetValue("PelreLiaRevitBidExtentionsFENNOTOR.ActiveFunction", value);
        }


        /// <summary>
        /// Obtiene el valor de la variable ActiveFunction.
        /// </summary>
        /// <returns></returns>
        public static string GetActiveFunction()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.ActiveFunction", "").ToString();
        }


        /// <summary>
        /// Obtiene el nombre del componente, evbevik, tools4ada, tools4vectorworks...
        /// </summary>
        /// <returns></returns>
        public static string GetComponentName()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.ComponentName", "evbevik").ToString();
        }


        /// <summary>
        /// Establece el valor de la varible DisplayVersion. Sirve para que Revit no controle las funciones del componente que se tiene que ocultar
        /// </summary>
        /// <param name="displayVersion"></param>
        public static void SetDisplayVersion(string displayVersion)
        {
            SetValue("PelreLiaRevitBidExtentionsFENNOTOR.DisplayVersion", displayVersion);
        }


        /// <summary>
        /// Obtiene el valor de la varible DisplayVersion.
        /// </summary>
        /// <returns></returns>
        public static string GetDisplayVersion()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.DisplayVersion", "").ToString();
        }


        /// <summary>
        /// Establece el valor de la carpeta ProgramData, que es la carpeta raiz de la instalación actual
        /// </summary>
        /// <param name="programDataForlder"></param>
        public static void SetComponentProgramDataForlder(string programDataForlder)
        {
            SetValue("PelreLiaRevitBidExtentionsFENNOTOR.ProgramDataForlder", programDataForlder);
        }


        /// <summary>
        /// Obtiene el valor de la carpeta ProgramData, que es la carpeta raiz de la instalación actual
        /// </summary>
        /// <returns></returns>
        public static string GetComponentProgramDataForlder()
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.ProgramDataForlder", "").ToString();
        }


        /// <summary>
        /// Abre el navegador con la base de conocimiento
        /// </summary>
        public static void ShowHelp()
        {
            try
            {
                string url = GetHelpUrl();
                // GetValue with an empty default never returns null, so an unset help link reaches
                // OpenLink as an empty string.
                if (url != null)
                {
                    HttpLinkLauncher.OpenLink(url);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string GetHelpUrl(string defaultValue = "")
        {
            return GetValue("PelreLiaRevitBidExtentionsFENNOTOR.HelpURL", defaultValue);
        }

        /// <summary>
        /// Pongo la unidad activa en el dominio
        /// </summary>
        /// <param name="unitType"></param>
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

        /// <summary>
        /// Obtengo la unidad activa del dominio
        /// </summary>
        /// <returns></returns>
        public static string GetComponentLibraryUnitType()
        {
            try
            {
                return GetValue("Ac.RevitTRME.Extentions.LibraryUnitType", "");
            }
            catch
            {

            }
            return "";
        }

        public static string GetHelpAdress(Component component)
        {
            try
            {
                // The application GUID read from the component prefixes the key, so each
                // application has its own help link stored under "<guid>HelpUrl". A missing
                // parameter or a blank value returns an empty string.
                Parameter parameter = component.Parameters.Find(x => x.Key == "AppGuid");
                if(parameter != null && !string.IsNullOrWhiteSpace(parameter.Value))
                {
                    string url = GetValue(parameter.Value + "HelpUrl", "");
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        return url;
                    }
                }
            }
            catch 
            {
            }
            return String.Empty;
        }

        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            // Blank input is stored as "en" rather than left unset, so later reads never fall back
            // to the caller's default.
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
            {
                twoLetterIsoLanguage = "en";
            }

            SetValue(DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }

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
            return GetValue(SmartDockVendorPanelNameDomainKey, "TOOLS 4 BIM");
        }
    }
}
