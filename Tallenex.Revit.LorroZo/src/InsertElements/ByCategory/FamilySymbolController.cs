/*
 * Supplies the default grouping, filter and selection setup used when inserting family types by
 * category, and attaches matching insert rules to an element's info. The filter defaults add the
 * insert rule and host type parameters as fields tied to the given group and save them to XML. The
 * default selection shows family, type and host type under one common group. The rules
 * configuration is loaded on first use, cached, and then filtered by the related category and
 * hosting behavior.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.InsertElements.ByCategory.RulesConfiguration;
using Tallenex.Revit.LorroZo.Utilities;
using System.Windows.Forms;
using Group = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.Group;
using ElementFilter = Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter;


namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory
{
    public class FamilySymbolController : ElementInfoControlerModify2, IModifyElementsController2
    {
        #region Fields
        
        /// <summary>
        /// Returned as the selected-parameters file for every request, whatever categories are
        /// passed.
        /// </summary>
        string _selectedParameters_FileName = "ie_SelectedParameters.xml";

        /// <summary>
        /// Passed to GetRules in SetRulesConfiguration, so it should be set before that method is
        /// called.
        /// </summary>
        public Category RelatedCategory;
        private RulesConfiguration.RulesConfiguration _rulesConfiguration;
        private ContextMenuStrip _contextMenuStripGrid;

        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {

        }
        /// <summary>
        /// The first two names become filter field names; the rules list name is the key for an
        /// additional property on element info.
        /// </summary>
        public static string InsertRule_ParameterName = "res_InsertRule";
        public static string HostType_ParameterName = "res_HostType";
        public static string ConfigurationRulesList_ParameterName = "ConfigurationRulesList";
        public static string SelectedConfigurationRule_ParameterName = "SelectedConfigurationRule";
        public static string RulesConfigurationFileName = "_RulesConfiguration1.xml";

        #endregion
        
        
        
        /// <summary>
        /// переналаштовуємо параметри вибарки при зміні типу даних
        /// наприклад категорії.
        /// При початковому запуску формується -перезаписується конфігурація вибірок, 
        /// якою є опції групування і фільтру.
        /// </summary>
        public override void SetDefaultSelectedParameters(Group
            groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            List<ParameterInfo> parametersInfo = new List<ParameterInfo>();

            parametersInfo.Add(new ParameterInfo(InsertRule_ParameterName, StorageType.String, "globalCaptionInsertRule"));
            parametersInfo.Add(new ParameterInfo(HostType_ParameterName, StorageType.String, "globalCaptionHostType"));

            foreach (ParameterInfo pi in parametersInfo)
            {
                // Each parameter becomes a filter field whose only group is the passed grouping,
                // so it appears under that group.
                Field f = new Field();
                f.Name = pi.Name;
                f.mlCode = pi.mlCode;
                f.GroupCollection = new List<string>();
                f.GroupCollection.Add(groupingSelectedParameters.Name);
                elementFilter.Fields.Add(f);
            }

            ApplicationData.SerializeXml(parametersInfo, selectedParametersFileName);
        }


        public override void SetDefaultFilterSelected(ElementFilter filter, ref  ElementFilterSelected filterSelected)
        {
            // Any selection passed in is replaced outright, not merged.
            filterSelected = new ElementFilterSelected();

            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");
            filterSelected.Fields.Add(FamilySymbolController.HostType_ParameterName);

            filterSelected.Groups.Add("Common");

            // Hands the new default selection to the filter for serialization.
            filter.SerializeSelected(filterSelected);
        }


        public override string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories,
            SelElementSet elements, ref  string selectedCategoriesName, ref string message, 
            ExternalCommandData commandData = null, HashSet<int> categoryIds = null)
        {
            // Every argument is ignored, so all category selections share one parameter list file.
            var fileName = _selectedParameters_FileName;
            return fileName;
        }


        public void SetRulesConfiguration(ref ElementInfoCS ei, FamilyHostingBehavior familyHostingBehavior)
        {
            // Deserialized once and then cached, so later calls reuse it without reading it again.
            if (this._rulesConfiguration == null)
            {
                this._rulesConfiguration = RulesConfiguration.RulesConfiguration.Deserialize();
            }

            List<RulesConfigurationItem> list = this._rulesConfiguration.GetRules(RelatedCategory, familyHostingBehavior);
            // Stores the filtered rules on the element info under the rules list key, adding the
            // entry or refreshing an existing one.
            ei.AddOrRefreshAdditionalProperty(FamilySymbolController.ConfigurationRulesList_ParameterName, list);
        }
    }
}
