using System;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums
{
    /// <summary>
    /// Enum describes solid profile shape for interference check
    /// </summary>
    public enum SolidProfileShape
    {
        /// <summary>
        /// Prism shape
        /// </summary>
        Prism = 1,

        /// <summary>
        /// Cilinder shape
        /// </summary>
        Cilinder = 2,

        /// <summary>
        /// Sphere shape
        /// </summary>
        Sphere = 3,

        /// <summary>
        /// Half sphere shape
        /// </summary>
        Halfsphere = 4,

        /// <summary>
        /// Element solid (uses element location curve)
        /// </summary>
        ElementSolid = 0,

        /// <summary>
        /// No proximity shape: the element's own solids (as ElementSolid)
        /// </summary>
        None = 0,

        /// <summary>
        /// Round shape: a sphere about the connector (as Sphere)
        /// </summary>
        Round = 3,

        /// <summary>
        /// Half of the round shape (as Halfsphere)
        /// </summary>
        Half = 4
    }
}
