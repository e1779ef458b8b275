/*
 * Stores form state in one lazily created shared dictionary, keyed by each form's full type name
 * and kept in an XML file. The first SaveFormData or LoadFormData call builds the instance, which
 * reads that file through ApplicationData and falls back to an empty dictionary on any failure.
 * SaveFormData records a new FormData from a form, and LoadFormData applies a stored one back.
 * Nothing is written to the file until Dispose runs.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.FormSettings
{
    public class FormSettingsManager
        : IDisposable
    {
        private static FormSettingsManager _instance;

        private static FormSettingsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormSettingsManager();
                }

                return _instance;
            }
        }

        public SerializableDictionary<string, FormData> Items =
            new SerializableDictionary<string, FormData>();

        private FormSettingsManager()
        {
            try
            {
                // The as cast yields null when the file holds some other type, and the check below
                // then swaps in an empty dictionary.
                Items = ApplicationData.DeserializeXml(
                    Items.GetType(), "FormSettingsManager.xml")
                    as SerializableDictionary<string, FormData>;
            }
            catch
            {
                // ignored
            }

            if (Items == null)
            {
                Items = new SerializableDictionary<string, FormData>();
            }
        }

        public void Dispose()
        {
            try
            {
                ApplicationData.SerializeXml(Items, "FormSettingsManager.xml");
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Dispose()  ", ex);
            }
        }

        public static void SaveFormData(Form form)
        {
            try
            {
                // The indexer adds or overwrites, so saving the same form type twice keeps only
                // the latest data.
                Instance.Items[form.GetType().FullName]
                    = new FormData(form);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SaveFormData(System.Windows.Forms.Form form)  ", ex);
            }
        }

        public static void LoadFormData(Form form)
        {
            try
            {
                // A form with no stored entry is left unchanged.
                if (Instance.Items.ContainsKey(form.GetType().FullName))
                {
                    var formData = Instance.Items[form.GetType().FullName];

                    if (formData != null)
                    {
                        formData.SetData(form);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" LoadFormData(System.Windows.Forms.Form form)  ", ex);
            }
        }

        /// <summary>
        /// Calls through the interface run the same save as the public Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IDisposable.Dispose()  ", ex);
            }
        }
    }
}
