/*
 * Resolves localized strings and WinForms control texts from embedded resources, keyed by the
 * calling assembly and an optional resource name. The public overloads capture the caller's
 * assembly and pass it to one assembly-based GetString or SetControlText. Those call GetManager,
 * which builds and caches one LocalizationResourceManager per assembly and resource name. Culture
 * and DebugMode are static and are pushed to every cached manager when set, so a change affects
 * later lookups everywhere. In debug mode, names that could not be resolved are written once each
 * to per-resource log files next to the assembly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;
using Tallenex.Logging;
using System.IO;

namespace Tallenex.Mui
{
    public class Localization
    {
        /// <summary>
        /// Filled from CultureInfo.CurrentCulture on the first read of Culture. If it is set to
        /// null, the next read fills it again.
        /// </summary>
        static CultureInfo _culture = null;

        /// <summary>
        /// Keyed by the assembly full name plus the resolved resource name. A failed lookup stores
        /// null under its key, so that lookup is not retried.
        /// </summary>
        private static Dictionary<string, LocalizationResourceManager> _managers = new Dictionary<string, LocalizationResourceManager>();

        private static bool _debugMode = false;
        /// <summary>
        /// Setting this updates every cached manager. Managers created later copy the value in
        /// GetManager.
        /// </summary>
        public static bool DebugMode
        {
            get
            {
                return _debugMode;
            }
            set
            {
                _debugMode = value;

                foreach (LocalizationResourceManager lrm in _managers.Values)
                {
                    if (lrm != null) lrm.DebugMode = _debugMode;
                }
            }
        }
        /// <summary>
        /// Returns the two-letter ISO code of Culture, so de-CH gives "de". A null assignment is
        /// ignored, and an unknown culture name makes GetCultureInfo throw.
        /// </summary>
        public static string Language
        {
            get
            {
                return Culture.TwoLetterISOLanguageName;
            }
            set
            {
                if (value != null) Culture = CultureInfo.GetCultureInfo(value);
            }
        }
        /// <summary>
        /// The read falls back to CultureInfo.CurrentCulture, not to CurrentUICulture. The set
        /// pushes the value to all cached managers and skips the null entries left by failed
        /// lookups.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                if (_culture == null) _culture = CultureInfo.CurrentCulture;
                return _culture;
            }
            set
            {
                _culture = value;

                foreach (LocalizationResourceManager lrm in _managers.Values)
                {
                    if (lrm != null) lrm.Culture = _culture;
                }
            }
        }

        /// <summary>
        /// Resolves the resource name, then returns the cached manager or creates one. A null or
        /// blank name means the assembly's simple name. A leading '&amp;' is replaced by that name
        /// plus a dot, so "&amp;Strings" in assembly App becomes "App.Strings". Returns null when
        /// the manager constructor throws, and keeps returning null for that key afterwards.
        /// </summary>
        private static LocalizationResourceManager GetManager(Assembly assembly, string resourceName)
        {
            string name = resourceName;

            if (name == null || string.IsNullOrEmpty(name.Trim())) name = assembly.GetName().Name;

            if (name[0] == '&') name = assembly.GetName().Name + "." + name.Substring(1);

            // The full name keeps equally named resources in different assemblies or assembly
            // versions apart.
            var key = assembly.FullName + " --- " + name;

            if (_managers.ContainsKey(key))
            {
                return _managers[key];
            }
            else
            {
                LocalizationResourceManager lrm = null;

                try
                {
                    lrm = new LocalizationResourceManager(name, assembly, Culture);
                    _managers[key] = lrm;
                }
                catch (Exception)
                {
                    // lrm is still null here, so the key records the failure.
                    _managers[key] = lrm;
                    return null;
                }

                if (lrm == null) return null;

                // _culture is already set at this point, because Culture was read to build the
                // constructor argument.
                lrm.Culture = _culture;
                lrm.DebugMode = _debugMode;
                
                // Creates or resets this manager's debug logs when debug mode is on.
                InitializeDebug(assembly, lrm);

                return lrm;
            }
        }

        /// <summary>
        /// Acts only in debug mode. For the manager's base name, it opens two unstamped log files
        /// next to the assembly and clears them. It also resets the in-memory lists of names
        /// already logged, so every call starts the miss record for that base name over.
        /// </summary>
        private static void InitializeDebug(Assembly assembly, LocalizationResourceManager manager)
        {
            if (_debugMode)
            {
                if (manager != null)
                {
                    var name = manager.ResourceManager.BaseName;

                    var path = Path.GetDirectoryName(assembly.Location);

                    FileLog notFoundNamesLogFile;

                    var notFoundControlNamesFullPath = Path.Combine(path, "Mui_1_NotFoundControlNames_" + name + ".log");
                    notFoundNamesLogFile = new FileLog(notFoundControlNamesFullPath);
                    notFoundNamesLogFile.IsStamped = false;
                    notFoundNamesLogFile.Clear();
                    _debugNotFoundControlNamesLogFile[name] = notFoundNamesLogFile;
                    _debugNotFoundControlNames[name] = new List<string>();

                    var notFoundStringNamesFullPath = Path.Combine(path, "Mui_1_NotFoundStringNames_" + name + ".log");
                    notFoundNamesLogFile = new FileLog(notFoundStringNamesFullPath);
                    notFoundNamesLogFile.IsStamped = false;
                    notFoundNamesLogFile.Clear();
                    _debugNotFoundStringNamesLogFile[name] = notFoundNamesLogFile;
                    _debugNotFoundStringNames[name] = new List<string>();
                }
            }
        }

        /// <summary>
        /// Returns null when no manager exists for the resource or when the manager has no entry
        /// for the name.
        /// </summary>
        private static string GetStringFromResource(Assembly assembly, string name, string resourceName, bool skipDebug)
        {
            LocalizationResourceManager lrm = GetManager(assembly, resourceName);

            if (lrm != null)
            {
                return lrm.GetString(name, skipDebug);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each public overload calls GetCallingAssembly itself and passes the result to the
        /// assembly-based overload. Chaining through another overload in this class would make the
        /// calling assembly this library instead of the caller.
        /// </summary>
        public static string GetString(string name)
        {
            return GetString(Assembly.GetCallingAssembly(), name, null, null, false, false);
        }
        public static string GetString(string name, string defaultValue)
        {
            return GetString(Assembly.GetCallingAssembly(), name, defaultValue, null, false, false);
        }
        public static string GetString(string name, string defaultValue, string resourceName)
        {
            return GetString(Assembly.GetCallingAssembly(), name, defaultValue, resourceName, false, false);
        }
        public static string GetString(string name, string defaultValue, string resourceName, bool skipDebug)
        {
            return GetString(Assembly.GetCallingAssembly(), name, defaultValue, resourceName, skipDebug, false);
        }
        public static string GetString(string name, string defaultValue, string resourceName, bool skipDebug, bool canReturnEmptyString)
        {
            return GetString(Assembly.GetCallingAssembly(), name, defaultValue, resourceName, skipDebug, canReturnEmptyString);
        }
        /// <summary>
        /// Fallback order is the resource entry, then defaultValue, then, unless
        /// canReturnEmptyString is true, the placeholder "$(name)", e.g. "$(Title)" for a missing
        /// Title. An empty resource entry is not replaced by defaultValue, only by the placeholder.
        /// </summary>
        public static string GetString(Assembly assembly, string name, string defaultValue, string resourceName, bool skipDebug, bool canReturnEmptyString)
        {
            string retVal = GetStringFromResource(assembly, name, resourceName, skipDebug);

            if (retVal == null && defaultValue != null) retVal = defaultValue;

            if ((retVal == null || retVal == "") && !canReturnEmptyString) retVal = "$(" + name + ")";

            if (DebugMode & !skipDebug)
            {
                // Null is possible here only when canReturnEmptyString is true and neither the
                // resource nor the default supplied a value, because otherwise the placeholder has
                // already replaced it.
                if (retVal == null)
                {
                    LocalizationResourceManager lrm = GetManager(assembly, resourceName);

                    if (lrm != null)
                    {
                        // Initialized once per base name, so earlier logged misses are kept.
                        if (!_debugNotFoundStringNames.ContainsKey(lrm.ResourceManager.BaseName)) InitializeDebug(assembly, lrm);

                        string key = lrm.ResourceManager.BaseName;

                        // Each name is logged once per base name. The tab-separated line carries
                        // the default value with line breaks escaped as a literal \n, so the entry
                        // stays on one line.
                        if (!_debugNotFoundStringNames[key].Contains(name))
                        {
                            _debugNotFoundStringNamesLogFile[key].WriteLine(name + "\t" + (defaultValue ?? "").Replace(Environment.NewLine, "\\n"));
                            _debugNotFoundStringNames[key].Add(name);
                        }
                    }
                }
            }

            return retVal;
        }
        public static string GetString(string name, object[] arguments)
        {
            return GetString(Assembly.GetCallingAssembly(), name, arguments, null, null, false, false);
        }
        public static string GetString(string name, object[] arguments, string defaultValue)
        {
            return GetString(Assembly.GetCallingAssembly(), name, arguments, defaultValue, null, false, false);
        }
        public static string GetString(string name, object[] arguments, string defaultValue, string resourceName)
        {
            return GetString(Assembly.GetCallingAssembly(), name, arguments, defaultValue, resourceName, false, false);
        }
        public static string GetString(string name, object[] arguments, string defaultValue, string resourceName, bool skipDebug)
        {
            return GetString(Assembly.GetCallingAssembly(), name, arguments, defaultValue, resourceName, skipDebug, false);
        }
        public static string GetString(string name, object[] arguments, string defaultValue, string resourceName, bool skipDebug, bool canReturnEmptyString)
        {
            return GetString(Assembly.GetCallingAssembly(), name, arguments, defaultValue, resourceName, skipDebug, canReturnEmptyString);
        }
        /// <summary>
        /// Arguments are applied to whatever text the fallbacks produced, including a default value
        /// or the placeholder. Null arguments skip formatting.
        /// </summary>
        public static string GetString(Assembly assembly, string name, object[] arguments, string defaultValue, string resourceName, bool skipDebug, bool canReturnEmptyString)
        {
            string retVal = GetString(assembly, name, defaultValue, resourceName, skipDebug, canReturnEmptyString);

            if (retVal != null && arguments != null) retVal = string.Format(retVal, arguments);

            return retVal;
        }
        /// <summary>
        /// Builds candidate resource names from most to least specific and returns the first
        /// non-empty entry. For form "MainForm", control "okButton", host "Shell" and variant
        /// "Alt", the order is Shell_MainForm_okButton_Alt, MainForm_okButton_Alt, _okButton_Alt,
        /// okButton_Alt. Without a variant the suffix is dropped. A Form itself tries only its own
        /// name.
        /// </summary>
        private static string GetControlText(Assembly assembly, Control control, Control container, Control hostContainer, string resourceName, object[] arguments, string variant, string format, string customName)
        {
            var names = new List<string>();

            string controlName = customName;
            // customName replaces control.Name in every candidate.
            if (controlName == null) controlName = control.Name;

            string value;
            if (control is Form)
            {
                if (variant != null && variant != "")
                {
                    names.Add(controlName + "_" + variant);
                }
                else
                {
                    names.Add(controlName);
                }
            }
            else
            {
                // container, when given, stands in for the owning form; otherwise the control's
                // FindForm result is used. A control on no form gets only the two unprefixed
                // names.
                Control formToUse = container;

                if (formToUse == null) formToUse = control.FindForm();

                if (formToUse != null)
                {
                    string formName = formToUse.Name;

                    if (hostContainer != null)
                    {
                        string hostFormName = hostContainer.Name;

                        if (variant != null && variant != "")
                        {
                            names.Add(hostFormName + "_" + formName + "_" + controlName + "_" + variant);
                        }
                        else
                        {
                            names.Add(hostFormName + "_" + formName + "_" + controlName);
                        }
                    }

                    if (variant != null && variant != "")
                    {
                        names.Add(formName + "_" + controlName + "_" + variant);
                    }
                    else
                    {
                        names.Add(formName + "_" + controlName);
                    }
                }

                if (variant != null && variant != "")
                {
                    names.Add("_" + controlName + "_" + variant);
                    names.Add(controlName + "_" + variant);
                }
                else
                {
                    names.Add("_" + controlName);
                    names.Add(controlName);
                }
            }

            value = "";
            foreach (var name in names)
            {
                // skipDebug and canReturnEmptyString are true, so a miss yields null instead of a
                // placeholder or a string-log entry. Control misses are logged below instead.
                value = GetString(assembly, name, arguments, null, resourceName, true, true);
                // If every candidate misses, value holds the last lookup's result. That is null
                // unless that entry exists but is empty, in which case the empty text is returned.
                if (value != null && value != "") break;
            }

            // format wraps the found text, e.g. format "{0}:" turns "Name" into "Name:".
            if (value != null && value != "" && format != null && format != "") value = string.Format(format, value);

            // For forms only, each doubled ampersand in the found text is collapsed to one.
            if (value != null && value != "" && control is Form) value = value.Replace("&&", "&");

            if (DebugMode)
            {
                if (value == null)
                {
                    LocalizationResourceManager lrm = GetManager(assembly, resourceName);

                    if (lrm != null)
                    {
                        if (!_debugNotFoundControlNames.ContainsKey(lrm.ResourceManager.BaseName)) InitializeDebug(assembly, lrm);

                        string key = lrm.ResourceManager.BaseName;

                        // Only the most specific candidate, names[0], is logged, together with the
                        // control's current text with line breaks escaped.
                        if (!_debugNotFoundControlNames[key].Contains(names[0]))
                        {
                            _debugNotFoundControlNamesLogFile[key].WriteLine(names[0] + "\t" + control.Text.Replace(Environment.NewLine, "\\n"));
                            _debugNotFoundControlNames[key].Add(names[0]);
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Per-base-name debug state filled by InitializeDebug. The name lists record what has
        /// already been written, so each miss is logged once.
        /// </summary>
        private static Dictionary<string, FileLog> _debugNotFoundControlNamesLogFile = new Dictionary<string, FileLog>();
        private static Dictionary<string, FileLog> _debugNotFoundStringNamesLogFile = new Dictionary<string, FileLog>();

        private static Dictionary<string, List<string>> _debugNotFoundControlNames = new Dictionary<string, List<string>>();
        private static Dictionary<string, List<string>> _debugNotFoundStringNames = new Dictionary<string, List<string>>();

        /// <summary>
        /// These overloads mirror GetString: each captures the calling assembly and passes null for
        /// every option it does not take.
        /// </summary>
        public static void SetControlText(Control control)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, null, null, null, null, null);
        }
        public static void SetControlText(Control control, string resourceName)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, resourceName, null, null, null, null);
        }
        public static void SetControlText(Control control, object[] arguments)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, null, arguments, null, null, null);
        }
        public static void SetControlText(Control control, string resourceName, object[] arguments)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, resourceName, arguments, null, null, null);
        }
        public static void SetControlText(Control control, object[] arguments, string variant)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, null, arguments, variant, null, null);
        }
        public static void SetControlText(Control control, string resourceName, object[] arguments, string variant)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, resourceName, arguments, variant, null, null);
        }
        public static void SetControlText(Control control, object[] arguments, string variant, string format)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, null, arguments, variant, format, null);
        }
        public static void SetControlText(Control control, string resourceName, object[] arguments, string variant, string format)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, resourceName, arguments, variant, format, null);
        }
        public static void SetControlText(Control control, object[] arguments, string variant, string format, string name)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, null, arguments, variant, format, name);
        }
        public static void SetControlText(Control control, string resourceName, object[] arguments, string variant, string format, string name)
        {
            SetControlText(Assembly.GetCallingAssembly(), control, null, null, resourceName, arguments, variant, format, name);
        }

        /// <summary>
        /// Changes only forms, labels, buttons, check boxes, group boxes, radio buttons and tab
        /// pages, or classes derived from them. Any other control, and any null result, leaves Text
        /// as it is.
        /// </summary>
        private static void SetControlText(Assembly assembly, Control control, Control container, Control hostContainer, string resourceName, object[] arguments, string variant, string format, string customName)
        {
            if (control is Form ||
                    control is Label ||
                    control is Button ||
                    control is CheckBox ||
                    control is GroupBox ||
                    control is RadioButton ||
                    control is TabPage)
            {
                string value = GetControlText(assembly, control, container, hostContainer, resourceName, arguments, variant, format, customName);

                if (value != null) control.Text = value;
            }
        }
        /// <summary>
        /// Applies texts to the container and all its descendants. The string[] arguments are
        /// passed on as object[] and used for every control.
        /// </summary>
        public static void SetControlsText(Control container)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, null, null, null);
        }
        public static void SetControlsText(Control container, Control hostContainer)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, hostContainer, null, null);
        }
        public static void SetControlsText(Control container, string resourceName)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, null, resourceName, null);
        }
        public static void SetControlsText(Control container, Control hostContainer, string resourceName)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, hostContainer, resourceName, null);
        }
        public static void SetControlsText(Control container, string[] arguments)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, null, null, arguments);
        }
        public static void SetControlsText(Control container, Control hostContainer, string[] arguments)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, hostContainer, null, arguments);
        }
        public static void SetControlsText(Control container, string resourceName, string[] arguments)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, null, resourceName, arguments);
        }
        public static void SetControlsText(Control container, Control hostContainer, string resourceName, string[] arguments)
        {
            SetControlsText(Assembly.GetCallingAssembly(), container, hostContainer, resourceName, arguments);
        }
        private static void SetControlsText(Assembly assembly, Control container, Control hostContainer, string resourceName, string[] arguments)
        {
            // The root is passed both as the control and as the container. As a result, every
            // descendant's resource name is prefixed with the root's name rather than with its own
            // form's name.
            SetControlsText(assembly, container, container, hostContainer, resourceName, arguments);

        }
        /// <summary>
        /// Depth-first: the control is set before its children. Child UserControls and everything
        /// inside them are skipped, but the root itself is handled even if it is a UserControl.
        /// </summary>
        private static void SetControlsText(Assembly assembly, Control control, Control container, Control hostContainer, string resourceName, string[] arguments)
        {
            SetControlText(assembly, control, container, hostContainer, resourceName, arguments, null, null, null);

            foreach (Control child in control.Controls)
            {
                if (!(child is UserControl))
                {
                    SetControlsText(assembly, child, container, hostContainer, resourceName, arguments);
                }
            }
        }
    }
}
