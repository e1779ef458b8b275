using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Finds resources among the resource managers the tools are given.
    /// </summary>
    public class ResourcesUtilities
    {
        /// <summary>
        /// The manager of the base name; null when none is given.
        /// </summary>
        public static ResourceManager GetResourceManager(List<ResourceManager> resourceManagers, string baseName)
        {
            return resourceManagers?.FirstOrDefault(manager => manager.BaseName == baseName);
        }
    }
}
