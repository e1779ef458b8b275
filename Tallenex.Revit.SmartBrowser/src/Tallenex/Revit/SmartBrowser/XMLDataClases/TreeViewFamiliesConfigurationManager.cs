/*
 * Loads and saves the family browser's tree grouping configuration: a list of fields, each with a
 * caption, an ml code and a selected flag, stored as XML through ApplicationData. Reading falls
 * back to a default five-field list whenever the stored file cannot be read, and tries to write
 * that default back. Saving records the current order and check state of a ListView whose item
 * tags hold the field objects. A small class of purge option flags sits alongside.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Tallenex.Revit.SmartBrowser.Properties;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeViewFamiliesConfigurationManager
    {
        public TreeViewFamiliesConfigurationManager()
        { }

        /// <summary>
        /// Maps the five known ml codes to their localization keys. Any other code, such as
        /// "mlCustom", is returned unchanged, and a null code throws.
        /// </summary>
        public static string GetGlobalCaptionForMlCode(string mlCode)
        {
            string retVal = mlCode;
            if (mlCode.Equals("mlCategory"))
                retVal = "globalCaptionCategory";
            else if (mlCode.Equals("mlFolder"))
                retVal = "globalCaptionFolder";
            else if (mlCode.Equals("mlInsertType"))
                retVal = "globalCaptionInsertType";
            else if (mlCode.Equals("mlUnitSystem"))
                retVal = "globalCaptionUnitSystem";
            else if (mlCode.Equals("mlOmniClassTitle"))
                retVal = "globalCaptionOmniClassTitle";
            return retVal;
        }

        public static TreeConfigurationSettings GetTreeViewFamiliesConfiguration()
        {
            TreeConfigurationSettings obj = new TreeConfigurationSettings();
            try
            {
                // Any deserialization exception is handled like a missing file by setting obj to
                // null.
                obj = (TreeConfigurationSettings)(ApplicationData.DeserializeXml(obj.GetType(), Resources.Configutation_File, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct));
            }
            catch
            {
                obj = null;
            }
            if (obj == null)
            {
                // The default order is Category (the only field selected), Folder, Insert Type,
                // Unit System, OmniClass Title. Captions are localized when the default is built.
                obj = new TreeConfigurationSettings();
                obj.TreeConfigurationFields = new List<TreeViewConfigurationData>();
                TreeViewConfigurationData item1 = new TreeViewConfigurationData(Tallenex.Mui.Localization.GetString("globalCaptionCategory"), "mlCategory", true);
                TreeViewConfigurationData item2 = new TreeViewConfigurationData(Tallenex.Mui.Localization.GetString("globalCaptionFolder"), "mlFolder", false);
                TreeViewConfigurationData item3 = new TreeViewConfigurationData(Tallenex.Mui.Localization.GetString("globalCaptionInsertType"), "mlInsertType", false);
                TreeViewConfigurationData item4 = new TreeViewConfigurationData(Tallenex.Mui.Localization.GetString("globalCaptionUnitSystem"), "mlUnitSystem", false);
                TreeViewConfigurationData item5 = new TreeViewConfigurationData(Tallenex.Mui.Localization.GetString("globalCaptionOmniClassTitle"), "mlOmniClassTitle", false);
                obj.TreeConfigurationFields.Add(item1);
                obj.TreeConfigurationFields.Add(item2);
                obj.TreeConfigurationFields.Add(item3);
                obj.TreeConfigurationFields.Add(item4);
                obj.TreeConfigurationFields.Add(item5);
                try
                {
                    ApplicationData.SerializeXml(obj, Resources.Configutation_File, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
                }
                catch
                {
                    // If writing the default fails, the default is still returned, so the browser
                    // can work without a saved file.
                    return obj;
                }
            }
            return obj;
        }

        public static void SerializeList(System.Windows.Forms.ListView listViewFields)
        {
            TreeConfigurationSettings obj = new TreeConfigurationSettings();
            obj.TreeConfigurationFields = new List<TreeViewConfigurationData>();
            // The list's current item order becomes the saved field order.
            int itemsCount = listViewFields.Items.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                // Each item's Tag must be a TreeViewConfigurationData, or the cast throws.
                // FilterFieldSelected is set from the item's check state before the field is
                // added.
                TreeViewConfigurationData oComponent = (TreeViewConfigurationData)(listViewFields.Items[i].Tag);
                oComponent.FilterFieldSelected = listViewFields.Items[i].Checked;
                obj.TreeConfigurationFields.Add(oComponent);
            }
            // Save errors are shown in a message box and are not rethrown.
            try
            {
                ApplicationData.SerializeXml(obj, Resources.Configutation_File, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Plain XML-serializable flags with public setters; a new instance has every flag false.
    /// </summary>
    public class PurgeSettingsXML
    {
        public bool FillPatterns { get; set; }
        public bool LinePatterns { get; set; }
        public bool Materials { get; set; }
        public bool SubCategories { get; set; }
        public bool DeleteUnusedItems { get; set; }
    }
}
