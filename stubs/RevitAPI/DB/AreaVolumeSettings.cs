// Stand-in for the CAD host's API type AreaVolumeSettings.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>How the document measures rooms, areas and spaces: at the wall finish unless set.</summary>
    public class AreaVolumeSettings
    {
        private readonly Dictionary<SpatialElementType, SpatialElementBoundaryLocation> locations = new Dictionary<SpatialElementType, SpatialElementBoundaryLocation>();
        /// <summary>
        /// Settings are held per Document object in a static map for as long as the process runs,
        /// not kept as an element of the document as in the host.
        /// </summary>
        private static readonly Dictionary<Document, AreaVolumeSettings> settings = new Dictionary<Document, AreaVolumeSettings>();

        public static AreaVolumeSettings GetAreaVolumeSettings(Document document)
        {
            if (!settings.TryGetValue(document, out AreaVolumeSettings s))
                settings[document] = s = new AreaVolumeSettings();
            return s;
        }

        public SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(SpatialElementType spatialElementType)
            => locations.TryGetValue(spatialElementType, out SpatialElementBoundaryLocation l) ? l : SpatialElementBoundaryLocation.Finish;

        public void SetSpatialElementBoundaryLocation(SpatialElementBoundaryLocation spatialElementBoundaryLocation, SpatialElementType spatialElementType)
            => locations[spatialElementType] = spatialElementBoundaryLocation;
    }
}
