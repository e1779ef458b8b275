/*
 * Keeps one configuration item per assembly view type and stores them in the XML file
 * AssemblyViewsConfig.xml. GetConfig tries to deserialize that file; if that works, it hands the
 * document to each item and fills in view template choices. If the file is missing, unreadable or
 * of another type, it builds a default set instead, which is not saved until Persist is called.
 * Persist writes the current list to the same file name. GetViewParameters looks up an item by its
 * view type.
 */
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    /// <summary>
    /// The list is typed as the base item class but also holds an AssemblyViewSheetConfigItem, so
    /// XmlInclude is needed for the serializer to handle that subtype.
    /// </summary>
    [XmlInclude(typeof(AssemblyViewSheetConfigItem))]
    public class AssemblyViewConfig : IRuleParameterExtendedProvider
    {



        private List<AssemblyViewConfigItem> _assemblyViewConfigItems;

        public List<AssemblyViewConfigItem> AssemblyViewConfigItems
        {
            get { return _assemblyViewConfigItems; }
            set { _assemblyViewConfigItems = value; }
        } 

        private bool _isVisible = true;
        public AssemblyViewConfig()
        {
        }

        /// <summary>
        /// Replaces any existing list with ten items in a fixed order, each given 20 as its integer
        /// argument. The second argument is true only for DetailSectionA, DetailSectionB, Sheet,
        /// ElevationFront and ElevationTop. The Sheet entry is the one subtype item, and it is
        /// built with a null first argument and the document.
        /// </summary>
        public void InitDefault(Document doc)
        {
            _assemblyViewConfigItems = new List<AssemblyViewConfigItem>();

            bool useAsDefual = false;
            AssemblyViewConfigItem tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.TreeDOrtho, useAsDefual, Convert.ToInt32(20), AssemblyViewType.TreeDOrtho.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.PlanDetail, useAsDefual, Convert.ToInt32(20), AssemblyViewType.PlanDetail.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.DetailSectionA, true, Convert.ToInt32(20), AssemblyViewType.DetailSectionA.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.DetailSectionB, true, Convert.ToInt32(20), AssemblyViewType.DetailSectionB.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.SchedulePartList, useAsDefual, Convert.ToInt32(20), AssemblyViewType.SchedulePartList.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);

            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.ScheduleMaterialakeoff, useAsDefual, Convert.ToInt32(20), AssemblyViewType.ScheduleMaterialakeoff.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);

            AssemblyViewSheetConfigItem sheet = new AssemblyViewSheetConfigItem(null, AssemblyViewType.Sheet, true, Convert.ToInt32(20), AssemblyViewType.Sheet.GetDescription(), doc);

            _assemblyViewConfigItems.Add(sheet);

            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.ElevationFront, true, Convert.ToInt32(20), AssemblyViewType.ElevationFront.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.ElevationBack, useAsDefual, Convert.ToInt32(20), AssemblyViewType.ElevationBack.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);
            tempConfigItem = new AssemblyViewConfigItem(AssemblyViewType.ElevationTop, true, Convert.ToInt32(20), AssemblyViewType.ElevationTop.GetDescription());
            _assemblyViewConfigItems.Add(tempConfigItem);

        }

        /// <summary>
        /// Serialization errors are swallowed, so callers get no sign that saving failed.
        /// </summary>
        public void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, _configFileName);

            }
            catch (Exception)
            {
            }
        }



        public static AssemblyViewConfig GetConfig(Document doc)
        {

            try
            {
                AssemblyViewConfig config = ApplicationData.DeserializeXml(typeof(AssemblyViewConfig), _configFileName) as AssemblyViewConfig;
                if (config != null)
                {
                    try
                    {
                        // If SetDoc throws for one item, ForEach stops there, so the items after
                        // it are left without the document; the exception is ignored.
                        config.AssemblyViewConfigItems.ForEach(x => x.SetDoc(doc));
                    }
                        catch
                    {}
                    config.SetAllViewTemplates(doc);
                    return config;
                }
            }
            catch
            { 
            }

            AssemblyViewConfig assemblyViewConfig = new AssemblyViewConfig();

            // The defaults are built in memory only; nothing is written until Persist is called.
            assemblyViewConfig.InitDefault(doc);
            assemblyViewConfig.SetAllViewTemplates(doc);
            return assemblyViewConfig;

        }

        /// <summary>
        /// Gathers the document's view templates once. Items that have no ViewTemplate, for example
        /// ones loaded without it, get a new ViewTemplateConfigItem for their view type. Every item
        /// then receives the same shared template list. Any exception ends the work silently.
        /// </summary>
        private void SetAllViewTemplates(Document doc)
        {
            try
            {

                List<ElementIdAndName> AllTemplates = new List<ElementIdAndName>();
                AllTemplates = InitAllViewTemplates(doc);

                var query = this._assemblyViewConfigItems.Where(x => x != null && x.ViewTemplate == null);
                if (query != null)
                {
                    foreach (AssemblyViewConfigItem assemblyViewConfigItem in query)
                    {
                        assemblyViewConfigItem.ViewTemplate =
                            new ViewTemplateConfigItem(assemblyViewConfigItem.AssemblieViewType, null, false);
                    }
                }
                _assemblyViewConfigItems.ForEach(x => x.ViewTemplate.SetAllViewTemplates(doc, AllTemplates));

            }
            catch
            {}



           
        }

        /// <summary>
        /// Templates with blank names are skipped. A "-- No Template --" entry that uses
        /// InvalidElementId is always added, and the whole list is sorted by name with the default
        /// string comparer.
        /// </summary>
        static List<ElementIdAndName> InitAllViewTemplates(Document doc)
        {
            List<ElementIdAndName> AllTemplates = new List<ElementIdAndName>();

            List<View> templates = ViewUtilities.GetViewTemplatesInDocument(doc);
            if (templates != null && templates.Count > 0)
            {
                foreach (View template in templates)
                {
                    if (!string.IsNullOrWhiteSpace(template.Name))
                    {
                        AllTemplates.Add(new ElementIdAndName(template.Id, template.Name));
                    }
                }
            }
            AllTemplates.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));
            AllTemplates =AllTemplates.OrderBy(x => x.Name).ToList();
            return AllTemplates;
        }

        static string _configFileName = "AssemblyViewsConfig.xml";




        /// <summary>
        /// Always reads "Assembly"; assignments are discarded, and XmlIgnore keeps it out of the
        /// file.
        /// </summary>
        [XmlIgnoreAttribute]
        public string GroupName
        {
            get { return "Assembly"; }
            set { }
        }


        [XmlIgnoreAttribute]
        public bool IsVisible
        {
            get { return this._isVisible; }
            set { this._isVisible = value; }
        }





     

        /// <summary>
        /// First throws when no item matches or when the list is null; that exception is caught and
        /// null is returned. If several items share a type, the first one in list order wins.
        /// </summary>
        public AssemblyViewConfigItem GetViewParameters(AssemblyViewType assemblyViewType)
        {

            try
            {
                return this.AssemblyViewConfigItems.First(x => x.AssemblieViewType == assemblyViewType);
            }
            catch (Exception)
            {

                 
            }
            return null;
        }
    }

}
