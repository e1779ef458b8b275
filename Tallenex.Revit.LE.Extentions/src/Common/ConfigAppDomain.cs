/*
 * Keeps shared settings in named data slots of the current AppDomain, so any code running in that
 * AppDomain can read them by key. SetValue and GetValue wrap AppDomain.SetData and GetData,
 * swallow every exception and fall back to the caller's default. The other members are typed
 * getters and setters over fixed keys. InitAppDomain should run before the getters are used: it
 * stores the language, help URL and product names, hides the progress cancel button and clears the
 * active function. A delegate that runs modeless tasks is kept in its own slot, and a built-in
 * executor is returned when none is stored.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class ConfigAppDomain
    {
        /// <summary>
        /// Any exception from SetData is swallowed, so a failed write only shows up later, when
        /// GetValue returns its default.
        /// </summary>
        public static void SetValue(string code, string value)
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
        /// Returns the stored object's ToString, or defaulValue when the slot is empty or the read
        /// throws; for example, a key that was never set, read with default "", yields "".
        /// </summary>
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                object data = AppDomain.CurrentDomain.GetData(code);
                return (data == null) ? defaulValue : data.ToString();
            }
            catch
            {
            }

            return defaulValue;
        }

        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_Product, string ApplicationData_SubProduct, string HelpURL)
        {
            try
            {
                // Keys are plain strings visible to the whole AppDomain, so any code using the
                // same key reads and overwrites these values.
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.LocalizationLanguage", LocalizationLanguage);
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.HelpURL", HelpURL);
                ConfigAppDomain.SetValue("ApplicationData_Product", ApplicationData_Product);
                ConfigAppDomain.SetValue("ApplicationData_SubProduct", ApplicationData_SubProduct);
                Tallenex.Gui.Forms.Progress.HideCancelButton();
                // Clears the active function so the value from an earlier command does not carry
                // into the new session.
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ActiveFunction", "");
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" InitAppDomain ", ex);
            }
        }

        /// <summary>
        /// The display name is stored after the four-argument overload returns, even if that
        /// overload caught and logged an exception.
        /// </summary>
        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_Product, string ApplicationData_SubProduct, string HelpURL, string ComponentDisplayName)
        {
            ConfigAppDomain.InitAppDomain(LocalizationLanguage, ApplicationData_Product, ApplicationData_SubProduct, HelpURL);
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", ComponentDisplayName);
        }

        public static void SetComponentName(string componentName)
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentName", componentName);
        }

        public static string GetComponentDisplayName()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", "").ToString();
        }

        public static void SetActiveFunction(string value)
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ActiveFunction", value);
        }

        public static string GetActiveFunction()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ActiveFunction", "").ToString();
        }

        public static string GetComponentName()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentName", "evbevik").ToString();
        }

        public static void ShowHelp()
        {
            try
            {
                // A null default marks an unset help URL, in which case no link is opened.
                string value = GetValue("PelreLiaRevitBidExtentions.HelpURL", null);
                if (value != null)
                    Tallenex.Gui.Controls.HttpLinkLauncher.OpenLink(value);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowHelp()  ", ex);
            }
        }

        public static void SetModellesTaskExecutor(Action<Action> modelessTaskExecutor)
        {
            try
            {
                try
                {
                    // The delegate object itself is stored rather than a string, so it can only be
                    // read back through GetModellesTaskExecutor.
                    AppDomain.CurrentDomain.SetData("Tallenex.Revit.LE.Extentions.Modeless_Task_Executor", modelessTaskExecutor);
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        public static Action<Action> GetModellesTaskExecutor()
        {
            try
            {
                object data = AppDomain.CurrentDomain.GetData("Tallenex.Revit.LE.Extentions.Modeless_Task_Executor");
                // A stored value of any other type is treated like an empty slot.
                if (data != null && data is Action<Action>)
                    return (Action<Action>)data;
            }
            catch
            {
            }

            // Falls back to ModifyModlessFormControls.TaskExecutor.ExecuteTask when no executor is
            // registered or the read fails, so callers always receive a delegate.
            return new Action<Action>(Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTask);
        }
    }
}
