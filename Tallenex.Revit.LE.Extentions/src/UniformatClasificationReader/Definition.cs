
namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader {
    /// <summary>
    /// Definitions
    /// </summary>
    public enum Definition
    {
        /// <summary>
        /// Class definition
        /// </summary>
        CLASS = 0,
        /// <summary>
        /// Subclass definition
        /// </summary>
        SUBCLASS = 1,
         /// <summary>
        /// Synonim definition
        /// </summary>
        SYNONIM = 2,
    }
}
