/*
 * Builds the list of dimension types offered for frame dimension settings and hands it to a
 * FrameDimensionConfig. The constructor collects the document's dimension types and keeps linear
 * and linear-fixed styles that are not spot types. Of those it keeps the ones carrying the length
 * parameter checked by HasLinearParameterVisible. It then adds a placeholder entry for the default
 * type and sorts the list by name. Finally it assigns the list to the config and passes it to each
 * config item through SetDimensionTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM
{
    public class FrameDimensionConfigItemsVM
    {

        #region Fields

        FrameDimensionConfig _config;

        List<ElementIdAndName> _allDimensionTypes;

        #endregion Fields

        #region Properties

        public FrameDimensionConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }

        public List<ElementIdAndName> AllDimensionTypes
        {
            get { return _allDimensionTypes; }
            set { _allDimensionTypes = value; }
        }

        #endregion Properties

        #region Methods

        public FrameDimensionConfigItemsVM(Document doc, FrameDimensionConfig config)
        {
            _allDimensionTypes = new List<ElementIdAndName>();

            _config = config;

            // With a null document the list stays empty, without even the default entry, and is
            // still assigned to the config.
            if (doc != null)
            {
                var allDimTypesCol = doc.GetElementTypesOfClass(typeof(DimensionType));
                var allDimTypes = new List<DimensionType>();

                if (allDimTypesCol != null && allDimTypesCol.Count > 0)
                {
                    // If the cast throws, allDimTypes remains the empty list, so only the default
                    // entry is offered.
                    try
                    {
                        allDimTypes = allDimTypesCol.Cast<DimensionType>().ToList();
                        allDimTypes = allDimTypes.FindAll(x =>
                        {
                            if (x != null)
                            {
                                if (x.StyleType == DimensionStyleType.Linear || x.StyleType == DimensionStyleType.LinearFixed)
                                {
                                    return !(x is SpotDimensionType);
                                }
                            }

                            return false;
                        }).ToList();

                        allDimTypes = allDimTypes.FindAll(x => HasLinearParameterVisible(x.Parameters)).ToList();
                    }
                    catch { }
                }

                if (allDimTypes != null && allDimTypes.Count > 0)
                {
                    foreach (var item in allDimTypes)
                    {
                        AllDimensionTypes.Add(new ElementIdAndName(item));
                    }
                }

                // InvalidElementId marks the entry meaning the default type rather than a real
                // element.
                AllDimensionTypes.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- Default Dimension Type --"));

                // Sorting after the placeholder is added places it among the real types by its
                // name.
                AllDimensionTypes = AllDimensionTypes.OrderBy(x => x.Name).ToList();

            }

            _config.AllDimensionTypes = AllDimensionTypes;

            try
            {
                // Failures while handing the list to the items are swallowed; items processed
                // before the failure keep the new list.
                _config.FrameDimensionsConfigItems.ForEach(x => x.SetDimensionTypes(AllDimensionTypes));
            }
            catch { }
        }

        /// <summary>
        /// INFO: Checks if the given parameter set contains any parameter defintion with the builtinparameter that represents a visible dimension (length). it conatins no logic to check is the parameter is visible.
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static bool HasLinearParameterVisible(ParameterSet ps)
        {
            // Matching is on the parameter's built-in identity only. Any exception, such as a
            // definition that is not an InternalDefinition, ends the scan and returns false.
            try
            {
                foreach (Parameter parameter in ps)
                {
                    if ((parameter.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.DIM_STYLE_LINEAR_SHOW_REF_SYMBOL_LENGTH)
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        #endregion Methods
    }
}
