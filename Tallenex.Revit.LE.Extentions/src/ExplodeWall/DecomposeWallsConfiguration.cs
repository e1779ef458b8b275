using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    /// <summary>
    /// The user's setting for exploding compound walls, kept as XML in the application data.
    /// </summary>
    public class DecomposeWallsConfiguration
    {
        private const string XmlFileName = "DecomposeWallsConfiguration.xml";

        public DecomposeWallConfigurationType ConfigurationType { get; set; } = DecomposeWallConfigurationType.PutOpeningsToStructuralLayer;

        /// <summary>
        /// The saved setting, or the default (openings to the structural layer) when none is saved.
        /// </summary>
        public static DecomposeWallsConfiguration GetConfiguration()
        {
            return ApplicationData.DeserializeXml(typeof(DecomposeWallsConfiguration), XmlFileName, true) as DecomposeWallsConfiguration
                ?? new DecomposeWallsConfiguration();
        }
    }
}
