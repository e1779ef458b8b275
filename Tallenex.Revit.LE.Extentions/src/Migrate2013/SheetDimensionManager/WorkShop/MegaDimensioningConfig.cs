/*
 * Holds the dimensioning settings for three assembly views: framing front, sheeting front and
 * sheeting top, each loaded from the document through FrameDimensionConfig.GetConfig. The
 * constructor gathers the document's linear dimension types and hands one sorted list to every
 * configuration item. GetDmensionsConfig maps a view type to one of the three configurations.
 * Persist first copies each framing-front item's dimension type and distance settings onto
 * matching items in the other two, then saves all three, so framing front is the source for those
 * shared settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using System.Windows;
using Tallenex;

using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    public class MegaDimensioningConfig
    {
        public static string FRAMING_FRONT_CONFIG = "FramingFrontConfig.xml";
        public static string SHEETING_FRONT_CONFIG = "SheetingFrontConfig.xml";
        public static string SHEETING_TOP_CONFIG = "SheetingTopConfig.xml";
        public static string FRAMING_BACK_CONFIG = "FramingBackConfig.xml";
        public static string SHEETING_BACK_CONFIG = "SheetingBackConfig.xml";

        /// <summary>
        /// Extra dimension style value accepted alongside Linear when filtering types; the number
        /// is cast straight to the enum.
        /// </summary>
        private const DimensionStyleType AdditionalLinearStyleType = (DimensionStyleType)7;
        private const BuiltInParameter LinearDimensionParameter = (BuiltInParameter)(-1006467);

        private FrameDimensionConfig _framingFrontConfig;
        private FrameDimensionConfig _sheetingTopConfig;
        private FrameDimensionConfig _sheetingFrontConfig;

        public FrameDimensionConfig SheetingTopConfig
        {
            get { return _sheetingTopConfig; }
            set { _sheetingTopConfig = value; }
        }

        public FrameDimensionConfig FramingFrontConfig
        {
            get { return _framingFrontConfig; }
            set { _framingFrontConfig = value; }
        }

        public FrameDimensionConfig SheetingFrontConfig
        {
            get { return _sheetingFrontConfig; }
            set { _sheetingFrontConfig = value; }
        }

        /// <summary>
        /// All three configurations are fetched before doc is checked; when doc is null they
        /// receive no dimension type list.
        /// </summary>
        public MegaDimensioningConfig(Document doc)
        {
            _framingFrontConfig = FrameDimensionConfig.GetConfig(doc, AssemblyViewType.ElevationFront);
            _sheetingTopConfig = FrameDimensionConfig.GetConfig(doc, AssemblyViewType.ElevationTop);
            _sheetingTopConfig.IMAGE = @"Resources\Images\WorkShop\FrameTopDrawing.png";

            _sheetingFrontConfig = FrameDimensionConfig.GetConfig(doc, AssemblyViewType.ElevationFrontSheeting);
            _sheetingFrontConfig.IMAGE = @"Resources\Images\WorkShop\SheetingDimensions.png";


            if (doc != null)
            {
                // Keeps types whose style is Linear or AdditionalLinearStyleType, that are not
                // spot dimension types and that carry LinearDimensionParameter. If the cast or
                // filtering throws, dimTypes keeps its empty value, because it is assigned only
                // after the whole chain completes.
                List<Element> ldims = FilteredElementCollectorUtilities.GetElementTypesOfClass(doc, typeof(DimensionType));
                var dimTypes = new List<DimensionType>();
                if (ldims != null && ldims.Count > 0)
                {
                    try
                    {
                        dimTypes = ldims.Cast<DimensionType>().ToList()
                                                              .FindAll(x => x != null && (x.StyleType == DimensionStyleType.Linear
                                                                        || x.StyleType == AdditionalLinearStyleType) && !(x is SpotDimensionType))
                                                              .ToList()
                                                              .FindAll(x => HasLinearParameterVisible(x.Parameters)).ToList();
                    }
                    catch { }
                }
                var AllDimensionTypes = new List<ElementIdAndName>();
                if (dimTypes != null && dimTypes.Count > 0)
                    foreach (var o in dimTypes)
                        AllDimensionTypes.Add(new ElementIdAndName(o));

                // This entry is always added, so the list is never empty. With two matching types,
                // for example, it holds three entries, all sorted by name together.
                AllDimensionTypes.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- Default Dimension Type --"));

                AllDimensionTypes = AllDimensionTypes.OrderBy(x => x.Name).ToList();

                try
                {
                    // Each item receives the same list. An exception in any ForEach silently skips
                    // the remaining assignments.
                    _framingFrontConfig.FrameDimensionsConfigItems.ForEach(x => x.SetDimensionTypes(AllDimensionTypes));
                    _sheetingFrontConfig.FrameDimensionsConfigItems.ForEach(x => x.SetDimensionTypes(AllDimensionTypes));
                    _sheetingTopConfig.FrameDimensionsConfigItems.ForEach(x => x.SetDimensionTypes(AllDimensionTypes));
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true on the first parameter whose built-in id equals LinearDimensionParameter.
        /// Any exception during the scan, such as a definition that is not an InternalDefinition,
        /// ends it with false, even if a later parameter would match.
        /// </summary>
        public static bool HasLinearParameterVisible(ParameterSet ps)
        {
            try
            {
                foreach (Parameter p in ps)
                {
                    if ((p.Definition as InternalDefinition).BuiltInParameter == LinearDimensionParameter)
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Copying runs before saving, so the sheeting configurations are stored with framing-front
        /// values. An exception anywhere stops the remaining saves without being reported.
        /// </summary>
        internal void Persist(Document doc)
        {
            try
            {
                CopyFramingFrontToOthers();

                _framingFrontConfig.Persist(doc);
                _sheetingFrontConfig.Persist(doc);
                _sheetingTopConfig.Persist(doc);
            }
            catch { }
        }

        /// <summary>
        /// Front and right elevations share a configuration. For example, ElevationRightSheeting
        /// returns the sheeting front settings and Plan returns the sheeting top settings; any
        /// other type falls back to framing front.
        /// </summary>
        public FrameDimensionConfig GetDmensionsConfig(AssemblyViewType assViewType)
        {
            try
            {
                switch (assViewType)
                {
                    case AssemblyViewType.ElevationFront:
                    case AssemblyViewType.ElevationRight:
                        return FramingFrontConfig;

                    case AssemblyViewType.ElevationFrontSheeting:
                    case AssemblyViewType.ElevationRightSheeting:
                        return SheetingFrontConfig;

                    case AssemblyViewType.ElevationTop:
                    case AssemblyViewType.Plan:
                        return SheetingTopConfig;

                    default:
                        return FramingFrontConfig;
                }

            }
            catch { }
            return FramingFrontConfig;
        }

        /// <summary>
        /// Items are matched by FrameDimensioningType. A framing item with no match in a sheeting
        /// configuration is skipped there, and sheeting items with no framing counterpart keep
        /// their values.
        /// </summary>
        internal void CopyFramingFrontToOthers()
        {
            try
            {
                foreach (var config in FramingFrontConfig.FrameDimensionsConfigItems)
                {
                    FrameDimensionConfigItem foundConfig;
                    foundConfig = SheetingFrontConfig.FrameDimensionsConfigItems.Find(x => x.FrameDimensioningType == config.FrameDimensioningType);
                    if (foundConfig != null)
                    {
                        CloneConfig(foundConfig, config);
                    }
                    foundConfig = SheetingTopConfig.FrameDimensionsConfigItems.Find(x => x.FrameDimensioningType == config.FrameDimensioningType);
                    if (foundConfig != null)
                    {
                        CloneConfig(foundConfig, config);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies dimension type and distance settings from config onto foundConfig; its other
        /// properties stay as they were. If a setter throws, properties assigned before it keep
        /// their new values.
        /// </summary>
        private void CloneConfig(FrameDimensionConfigItem foundConfig, FrameDimensionConfigItem config)
        {
            try
            {
                foundConfig.AllDimensionTypes = config.AllDimensionTypes;
                foundConfig.DimensionTypeID = config.DimensionTypeID;
                foundConfig.DimensionTypeId = config.DimensionTypeId;
                foundConfig.DimensionTypeName = config.DimensionTypeName;
                foundConfig.DimensionTypeUID = config.DimensionTypeUID;
                foundConfig.DistanceFromFrame = config.DistanceFromFrame;
                foundConfig.DistanceFromFrameProjectUnits = config.DistanceFromFrameProjectUnits;
            }
            catch { }
        }
    }
}
