using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// A class with static methods for working with Revit Area Volume Settings objects.
    /// </summary>
    public class AreaVolumeSettingsUtils
    {
        /// <summary>
        /// Gets Area Volume Calculation Setting.
        /// </summary>
        /// <param name="doc"> Current document. </param>
        /// <returns>Area Volume Calculation Setting.</returns>
        public static AreaVolumeSettings GetVolumeCalculationSetting(Document doc)
        {
            AreaVolumeSettings areaVolumeSettings = null;
            try
            {
                // The settings are read straight from the document; any failure is swallowed and
                // null is returned.
                return AreaVolumeSettings.GetAreaVolumeSettings(doc);
            }
            catch
            {
            }
            return areaVolumeSettings;
        }
        /// <summary>
        /// Gets Spatial Element Boundary Location.
        /// </summary>
        /// <param name="doc"> Current document. </param>
        /// <param name="spatialElementType"> Spatial Element Type. </param>
        /// <returns>SpatialElementBoundaryLocation.</returns>
        public static SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(Document doc, SpatialElementType spatialElementType)
        {
            // CoreBoundary is the fallback when the settings cannot be read, so callers always get
            // a value and never null.
            SpatialElementBoundaryLocation spatialElementBoundaryLocation = SpatialElementBoundaryLocation.CoreBoundary;
            AreaVolumeSettings volumeCalculationSetting = GetVolumeCalculationSetting(doc);
            if (volumeCalculationSetting != null)
            {
                spatialElementBoundaryLocation = volumeCalculationSetting.GetSpatialElementBoundaryLocation(spatialElementType);
            }
            return spatialElementBoundaryLocation;
        }
    }
}
