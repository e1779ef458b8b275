/*
 * Holds per-assembly-view-type settings and stores them as XML through ApplicationData under a
 * fixed file name. GetConfig is the entry point: it deserializes the stored config, hands the
 * document to each item through SetDoc, then runs SetAllViewTemplates. If loading throws or yields
 * null, it builds the defaults with InitDefault and runs the same template step.
 * SetAllViewTemplates gives any item that lacks a ViewTemplate a new one, then passes each item
 * the document's view templates sorted by name. Persist writes the current state back and ignores
 * errors; GroupName and IsVisible are left out of the XML.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.OperationManagerLD;
using System.Xml.Serialization;
using Tallenex.Revit.RuleLD.Extended;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    /// <summary>
    /// The item list is typed as the base AssemblyViewConfigItem, so XmlInclude is what lets the
    /// serializer write and read the AssemblyViewSheetConfigItem entry.
    /// </summary>
    [XmlInclude(typeof(AssemblyViewSheetConfigItem))]
    public class AssemblyViewConfig: IRuleParameterExtendedProvider
    {
        /// <summary>
        /// The XML serializer needs a parameterless constructor; the item list stays null until
        /// InitDefault runs or deserialization sets it.
        /// </summary>
        public AssemblyViewConfig()
        { }

        /// <summary>
        /// Replaces the list with ten items, one per view type. Only the sheet item takes the
        /// document and a null first argument. The local debug flag is false, so the first two
        /// items get false as their second argument.
        /// </summary>
        public void InitDefault(Document doc)
        {
            _assemblyViewConfigItems = new List<AssemblyViewConfigItem>();
            bool debug = false;
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.TreeDOrtho, debug, 20, AssemblyViewType.TreeDOrtho.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.PlanDetail, debug, 20, AssemblyViewType.PlanDetail.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.DetailSectionA, true, 20, AssemblyViewType.DetailSectionA.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.DetailSectionB, true, 20, AssemblyViewType.DetailSectionB.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.SchedulePartList, false, 20, AssemblyViewType.SchedulePartList.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.ScheduleMaterialakeoff, false, 20, AssemblyViewType.ScheduleMaterialakeoff.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewSheetConfigItem(null, AssemblyViewType.Sheet, true, 20, AssemblyViewType.Sheet.GetDescription(), doc));
            // Assembly Elevations
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.ElevationFront, true, 20, AssemblyViewType.ElevationFront.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.ElevationBack, false, 20, AssemblyViewType.ElevationBack.GetDescription()));
            _assemblyViewConfigItems.Add(new AssemblyViewConfigItem(AssemblyViewType.ElevationTop, true, 20, AssemblyViewType.ElevationTop.GetDescription()));
        }

        public void Persist()
        {
            try
            {
                // Any serialization error is swallowed, so the caller cannot tell whether the file
                // was written.
                ApplicationData.SerializeXml(this, _configFileName);
            }
            catch
            {
            }
        }

        static string _configFileName = @"AssemblyViewsConfig.xml";

        public List<AssemblyViewConfigItem> AssemblyViewConfigItems
        {
            get { return _assemblyViewConfigItems; }
            set { _assemblyViewConfigItems = value; }
        }

        /// <summary>
        /// Items with a null ViewTemplate get a fresh ViewTemplateConfigItem for their type first,
        /// because the ForEach below calls SetAllViewTemplates on every item's ViewTemplate. Any
        /// exception stops the pass silently.
        /// </summary>
        private void SetAllViewTemplates(Document doc)
        {
            try
            {
                List<ElementIdAndName> AllTemplates = new List<ElementIdAndName>();
                AllTemplates = InitAllViewTemplates(doc);
                var itemsWithNullViewTemplate =
                    _assemblyViewConfigItems.Where(x => x != null && x.ViewTemplate == null);
                if (itemsWithNullViewTemplate != null)
                {
                    foreach (var item in itemsWithNullViewTemplate)
                    {
                        item.ViewTemplate = new ViewTemplateConfigItem(item.AssemblieViewType, null, false);
                    }
                }
                _assemblyViewConfigItems.ForEach(x => x.ViewTemplate.SetAllViewTemplates(doc, AllTemplates));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collects templates with a non-blank name, adds a "-- No Template --" choice backed by
        /// InvalidElementId, and sorts the whole list by name.
        /// </summary>
        private static List<ElementIdAndName> InitAllViewTemplates(Document doc)
        {
            List<ElementIdAndName> allviews = new List<ElementIdAndName>();
            List<View> alltemplates = ViewUtilities.GetViewTemplatesInDocument(doc);
            if (alltemplates != null)
                if (alltemplates.Count > 0)
                    foreach (View view in alltemplates)
                    {
                        if (!string.IsNullOrWhiteSpace(view.Name))
                        {
                            allviews.Add(new ElementIdAndName(view.Id, view.Name));
                        }
                    }
            allviews.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));
            allviews = allviews.OrderBy(x => x.Name).ToList();
            return allviews;
        }

        public static AssemblyViewConfig GetConfig(Document doc)
        {
            try
            {
                AssemblyViewConfig loadedConfig = ApplicationData.DeserializeXml(typeof(AssemblyViewConfig), _configFileName) as AssemblyViewConfig;
                if (loadedConfig != null)
                {
                    try
                    {
                        // If SetDoc throws for one item, the remaining items are skipped, but the
                        // loaded config is still used.
                        loadedConfig.AssemblyViewConfigItems.ForEach(x => x.SetDoc(doc));
                    }
                    catch
                    {
                    }

                    loadedConfig.SetAllViewTemplates(doc);
                    return loadedConfig;
                }
            }
            catch
            {
            }
            AssemblyViewConfig defaultConfig = new AssemblyViewConfig();
            defaultConfig.InitDefault(doc);
            defaultConfig.SetAllViewTemplates(doc);
            return defaultConfig;
        }

        /// <summary>
        /// Always reports "Assembly"; assignments are ignored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string GroupName
        {
            get
            {
                return "Assembly";
            }
            set { }
        }

        bool _isVisible = true;
        /// <summary>
        /// IsVisible is not serialized, so a config that has just been loaded always starts
        /// visible.
        /// </summary>
        [XmlIgnore()]
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
            }
        }

        private List<AssemblyViewConfigItem> _assemblyViewConfigItems;

        /// <summary>
        /// Returns the first item of the given type. If no item matches or the list is null, First
        /// throws, and the catch turns that into null.
        /// </summary>
        public AssemblyViewConfigItem GetViewParameters(AssemblyViewType assemblyViewType)
        {
            try
            {
                return AssemblyViewConfigItems.First(x => x.AssemblieViewType == assemblyViewType);
            }
            catch
            {
                return null;
            }
        }
    }
}
