/*
 * Builds the list of dimension types offered for frame dimension settings and hands it to the
 * config and to each of its items. The constructor collects the document's dimension types and
 * keeps the linear and linear-fixed ones that are not spot types and that expose the
 * arrowhead-flip parameter. It then adds a default entry with the invalid id and sorts the list by
 * name. With a null document the list stays empty, with no default entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM
{
    public class FrameDimensionConfigItemsVM
    {
        private FrameDimensionConfig _config;
        private List<ElementIdAndName> _allDimensionTypes;

        public FrameDimensionConfig Config
        {
            get { return this._config; }
            set { this._config = value; }
        }
        public List<ElementIdAndName> AllDimensionTypes
        {
            get { return this._allDimensionTypes; }
            set { this._allDimensionTypes = value; }
        }

        public FrameDimensionConfigItemsVM(Document doc, FrameDimensionConfig config)
        {
            _allDimensionTypes = new List<ElementIdAndName>();
            this._config = config;
            if (doc != null)
            {
                List<Element> dims = Utilities.FilteredElementCollectorUtilities.GetElementTypesOfClass(doc, typeof(DimensionType));
                List<DimensionType> dimType = new List<DimensionType>();
                if ((dims != null) && (dims.Count > 0))
                {
                    try
                    {
                        dimType = dims.Cast<DimensionType>().ToList();
                        // A failure in the cast or in either filter is caught, and dimType keeps
                        // whatever value it last received.
                        dimType = dimType.FindAll((DimensionType x) => { return (x != null) && ((x.StyleType == DimensionStyleType.Linear) || (x.StyleType == DimensionStyleType.LinearFixed)) && (!(x is SpotDimensionType)); }).ToList();
                        dimType = dimType.FindAll((DimensionType x) => HasLinearParameterVisible(x.Parameters)).ToList();
                    }
                    catch { }

                }
                if ((dimType != null) && (dimType.Count > 0))
                {
                    foreach (DimensionType dim in dimType)
                    {
                        AllDimensionTypes.Add(new ElementIdAndName(dim));
                    }
                }
                // The default entry carries InvalidElementId and is sorted by name along with the
                // rest, so its place in the list depends on its text.
                AllDimensionTypes.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- Default Dimension Type --"));
                AllDimensionTypes = AllDimensionTypes.OrderBy(x => x.Name).ToList();
            }
            // Sits outside any try, so config must not be null.
            _config.AllDimensionTypes = AllDimensionTypes;
            try
            {
                // If one item throws, the items after it are not given the list.
                _config.FrameDimensionsConfigItems.ForEach(x => x.SetDimensionTypes(AllDimensionTypes));
            }
            catch { }
        }

        /// <summary>
        /// Returns true as soon as a parameter's built-in definition is
        /// DIM_LINEAR_END_ARROWHEAD_FLIP_ON_EDIT; any exception during the scan ends it and returns
        /// false.
        /// </summary>
        public static bool HasLinearParameterVisible(ParameterSet ps)
        {
            try
            {
                foreach (Parameter param in ps)
                {
                    InternalDefinition definition = param.Definition as InternalDefinition;
                    if (definition.BuiltInParameter == BuiltInParameter.DIM_LINEAR_END_ARROWHEAD_FLIP_ON_EDIT)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
