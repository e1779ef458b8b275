/*
 * Wraps one ResourceManager found in an assembly under any of several candidate base names, and
 * returns strings and bitmaps for a settable culture. Construction tries the names in order and
 * throws if none of them holds resources. With DebugMode set, lookups lazily open two log files
 * next to the assembly. They record, once per name, entries that are missing or blank and entries
 * that look untranslated for the chosen culture.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using Tallenex.Logging;
using System.IO;

namespace Tallenex.Mui
{
    public class LocalizationResourceManager
    {
        private ResourceManager _resourceManager = null;
        /// <summary>
        /// Overwritten by the constructor argument. A null culture lets ResourceManager use the
        /// current UI culture.
        /// </summary>
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Starts false, so the log files are opened by EnsureDebugLogs after a caller sets it.
        /// </summary>
        public bool DebugMode = false;

        /// <summary>
        /// Names already written to each log, so each name appears at most once per instance.
        /// </summary>
        private List<string> _debugNotFoundNames = new List<string>();
        private List<string> _debugWrongCultureNames = new List<string>();

        private FileLog _debugNotFoundNamesLogFile;
        private FileLog _debugWrongCultureNamesLogFile;
        private Assembly _debugAssembly;

        /// <summary>
        /// For resourceName "Strings" in assembly App, tries Strings and Strings.MuiResource first.
        /// Then it tries App.Strings.MuiResource, App.Resources.Strings.MuiResource,
        /// App.Resources.Strings.Strings.MuiResource and
        /// App.Resources.Strings.MuiResource.Strings.MuiResource. Those last four are repeated with
        /// the assembly title and product in place of App. The first name that loads wins.
        /// </summary>
        public LocalizationResourceManager(string resourceName, Assembly assembly, CultureInfo culture)
        {
            if (_resourceManager == null) TryInitResourceManager(resourceName, assembly);
            if (_resourceManager == null) TryInitResourceManager(resourceName + ".MuiResource", assembly);

            var assemblyName = assembly.GetName().Name;
            // Falls back to the assembly name if the assembly lacks a title or product attribute.
            var titleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            var assemblyTitle = titleAttribute != null ? titleAttribute.Title : assemblyName;
            var productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            var assemblyProduct = productAttribute != null ? productAttribute.Product : assemblyName;

            string[] assemblyTypeNames = { assemblyName, assemblyTitle, assemblyProduct };

            foreach (var assemblyTypeName in assemblyTypeNames)
            {
                if (_resourceManager == null) TryInitResourceManager(assemblyTypeName + "." + resourceName + ".MuiResource", assembly);
                if (_resourceManager == null) TryInitResourceManager(assemblyTypeName + ".Resources." + resourceName + ".MuiResource", assembly);
                if (_resourceManager == null) TryInitResourceManager(assemblyTypeName + ".Resources." + resourceName + "." + resourceName + ".MuiResource", assembly);
                if (_resourceManager == null) TryInitResourceManager(assemblyTypeName + ".Resources." + resourceName + ".MuiResource." + resourceName + ".MuiResource", assembly);
            }

            // GetManager in Localization catches this exception and caches the failure under its
            // key.
            if (_resourceManager == null) throw new Exception("Unable to find any variation of MUI resource name '" + resourceName + "' in assembly '" + assembly.GetName().Name + "'.");

            _culture = culture;
            _debugAssembly = assembly;

            if (DebugMode)
            {
                if (_resourceManager != null)
                {
                    var path = Path.GetDirectoryName(assembly.Location);

                    string fullPath1 = Path.Combine(path, "Mui_2_NotFoundNames_" + _resourceManager.BaseName + ".log");
                    _debugNotFoundNamesLogFile = new FileLog(fullPath1);
                    _debugNotFoundNamesLogFile.IsStamped = false;
                    _debugNotFoundNamesLogFile.Clear();

                    if (_culture != null)
                    {
                        string fullPath2 = Path.Combine(path, "Mui_3_NotTranslatedNames_" + _resourceManager.BaseName + "." + _culture.Name + ".log");
                        _debugWrongCultureNamesLogFile = new FileLog(fullPath2);
                        _debugWrongCultureNamesLogFile.IsStamped = false;
                        _debugWrongCultureNamesLogFile.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// The ResourceManager constructor does not check that resources exist. The GetString probe
        /// makes a missing base name throw here, and any exception resets the field so the caller
        /// moves on to the next name.
        /// </summary>
        private void TryInitResourceManager(string resourceFullName, Assembly assembly)
        {
            try
            {
                _resourceManager = new ResourceManager(resourceFullName, assembly);
                _resourceManager.GetString(""); // Try to get any string from it - this is to force the exception to be thrown right here if it fails
            }
            catch 
            {
                _resourceManager = null;
            }
        }

        /// <summary>
        /// Opens and clears each log file only if it is not yet open. The not-translated log's file
        /// name uses the culture in effect when it is first created and is not reopened on later
        /// culture changes.
        /// </summary>
        private void EnsureDebugLogs()
        {
            if (_debugNotFoundNamesLogFile == null)
            {
                var path = Path.GetDirectoryName(_debugAssembly.Location);
                _debugNotFoundNamesLogFile = new FileLog(Path.Combine(path, "Mui_2_NotFoundNames_" + _resourceManager.BaseName + ".log"));
                _debugNotFoundNamesLogFile.IsStamped = false;
                _debugNotFoundNamesLogFile.Clear();
            }
            if (_debugWrongCultureNamesLogFile == null && _culture != null)
            {
                var path = Path.GetDirectoryName(_debugAssembly.Location);
                _debugWrongCultureNamesLogFile = new FileLog(Path.Combine(path, "Mui_3_NotTranslatedNames_" + _resourceManager.BaseName + "." + _culture.Name + ".log"));
                _debugWrongCultureNamesLogFile.IsStamped = false;
                _debugWrongCultureNamesLogFile.Clear();
            }
        }

        public ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }
        public CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }
        public string GetString(string name)
        {
            return GetString(name, false);
        }
        /// <summary>
        /// Reads the entry with the instance culture and logs it in debug mode. It then turns each
        /// literal backslash-n pair into Environment.NewLine, so a resource can store multi-line
        /// text on one line.
        /// </summary>
        public string GetString(string name, bool skipDebug)
        {
            string retVal = _resourceManager.GetString(name, _culture);
            if (DebugMode) EnsureDebugLogs();

            if (DebugMode && !skipDebug)
            {
                // Blank-only entries are logged as not found here, although they are still
                // returned.
                if (retVal == null || string.IsNullOrEmpty(retVal.Trim()))
                {
                    if (_debugNotFoundNamesLogFile != null)
                    {
                        if (!_debugNotFoundNames.Contains(name))
                        {
                            _debugNotFoundNamesLogFile.WriteLine(name + "\t");
                            _debugNotFoundNames.Add(name);
                        }
                    }
                }
            }

            if (DebugMode)
            {
                if (retVal != null && retVal.Trim() != "")
                {
                    if (_culture != null)
                    {
                        // Flags a value as untranslated when the culture is specific, differs from
                        // the current UI culture, and yields the same text as the lookup for the
                        // current UI culture.
                        if (!_culture.IsNeutralCulture && _culture.LCID != CultureInfo.CurrentUICulture.LCID && retVal == _resourceManager.GetString(name))
                        {
                            if (_debugWrongCultureNamesLogFile != null)
                            {
                                if (!_debugWrongCultureNames.Contains(name))
                                {
                                    _debugWrongCultureNamesLogFile.WriteLine(name + "\t" + retVal);
                                    _debugWrongCultureNames.Add(name);
                                }
                            }
                        }
                    }
                }
            }

            if (retVal != null) retVal = retVal.Replace(@"\n", Environment.NewLine);

            return retVal;
        }
        public Bitmap GetMuiImage(string name)
        {
            return GetMuiImage(name, false);
        }
        /// <summary>
        /// Same flow as GetString, but for a Bitmap resource, with [IMAGE] marking the log lines.
        /// The cast throws if the entry is a non-null object of another type.
        /// </summary>
        public Bitmap GetMuiImage(string name, bool skipDebug)
        {
            Bitmap image = (Bitmap)_resourceManager.GetObject(name, _culture);
            if (DebugMode) EnsureDebugLogs();

            if (DebugMode && !skipDebug)
            {
                if (image == null)
                {
                    if (_debugNotFoundNamesLogFile != null)
                    {
                        if (!_debugNotFoundNames.Contains(name))
                        {
                            _debugNotFoundNamesLogFile.WriteLine(name + "\t[IMAGE]");
                            _debugNotFoundNames.Add(name);
                        }
                    }
                }
            }

            if (DebugMode)
            {
                if (image != null)
                {
                    if (!_culture.IsNeutralCulture && _culture.LCID != CultureInfo.CurrentUICulture.LCID && image.Equals((Bitmap)_resourceManager.GetObject(name)))
                    {
                        if (_debugWrongCultureNamesLogFile != null)
                        {
                            if (!_debugWrongCultureNames.Contains(name))
                            {
                                _debugWrongCultureNamesLogFile.WriteLine(name + "\t[IMAGE]");
                                _debugWrongCultureNames.Add(name);
                            }
                        }
                    }
                }
            }

            return image;
        }
    }
}
