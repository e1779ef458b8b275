/*
 * Supplies the insert-by-category element browser with its family-symbol defaults. It registers
 * two string parameters, the insert rule and the host type, as fields under a given group, and by
 * default selects the Family, Type and host-type fields in the Common group. It also loads the
 * rules configuration once and caches it, then attaches the rules that match the related category
 * and a hosting behavior to an element's additional properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using WinForms = System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration;
using Group = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Group;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using ParameterInfo = Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
    public class FamilySymbolController : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Passed to GetRules in SetRulesConfiguration, so it should be set before that method
        /// runs; it starts as null.
        /// </summary>
        public Category RelatedCategory = null;

        /// <summary>
        /// Returned by GetCategorySelectedParameterXmlFile whatever arguments it receives.
        /// </summary>
        String _selectedParameters_FileName = "ie_SelectedParameters.xml";

        /// <summary>
        /// Names of the two string parameters that SetDefaultSelectedParameters adds as fields; the
        /// host-type name is also selected by default.
        /// </summary>
        public static string InsertRule_ParameterName = "res_InsertRule";
        public static string HostType_ParameterName = "res_HostType";

        /// <summary>
        /// Key under which SetRulesConfiguration stores the matching rule list on the element info.
        /// </summary>
        public static string ConfigurationRulesList_ParameterName = "ConfigurationRulesList";
        public static string SelectedConfigurationRule_ParameterName = "SelectedConfigurationRule";

        public static string RulesConfigurationFileName = "_RulesConfiguration1.xml";

        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
        }

        public override void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            // The captions are passed as codes, not text, and are copied to each field's mlCode.
            List<ParameterInfo> list = new List<ParameterInfo>();
            list.Add(new ParameterInfo(InsertRule_ParameterName, StorageType.String, "globalCaptionInsertRule"));
            list.Add(new ParameterInfo(HostType_ParameterName, StorageType.String, "globalCaptionHostType"));
            foreach (ParameterInfo info in list)
            {
                Field field = new Field();
                field.Name = info.Name;
                field.mlCode = info.mlCode;
                field.GroupCollection = new List<string>();
                // Each field belongs only to the grouping group passed in.
                field.GroupCollection.Add(groupingSelectedParameters.Name);
                elementFilter.Fields.Add(field);
            }
            // Writes the same two entries to XML after they are added to the filter.
            ApplicationData.SerializeXml(list, selectedParametersFileName);
        }

        public override void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // Discards whatever selection was passed in and builds a new one.
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");
            filterSelected.Fields.Add(HostType_ParameterName);
            filterSelected.Groups.Add("Common");
            // Persists the default selection through the filter.
            filter.SerializeSelected(filterSelected);
        }

        public override String GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements, ref string selectedCategoriesName, ref string message, ExternalCommandData commandData = null, HashSet<int> categoryIds = null)
        {
            return _selectedParameters_FileName;
        }

        /// <summary>
        /// Stays null until the first SetRulesConfiguration call and is reused after that.
        /// </summary>
        RulesConfiguration.RulesConfiguration _rulesConfiguration = null;

        public void SetRulesConfiguration(ref ElementInfoCS ei, FamilyHostingBehavior familyHostingBehavior)
        {
            if(_rulesConfiguration == null)
            {
                _rulesConfiguration = RulesConfiguration.RulesConfiguration.Deserialize();
            }
            List<RulesConfigurationItem> configRules = _rulesConfiguration.GetRules(RelatedCategory, familyHostingBehavior);            
            // Using add-or-refresh means a repeat call replaces the earlier list instead of
            // failing on the existing key.
            ei.AddOrRefreshAdditionalProperty(FamilySymbolController.ConfigurationRulesList_ParameterName, configRules);
        }

        private System.Windows.Forms.ContextMenuStrip _contextMenuStripGrid;
    }
}
