using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Text helpers of the tools.
    /// </summary>
    public partial class StringUtilities
    {
        /// <summary>
        /// The parts of a list written with ';' between them, trimmed, without empty ones.
        /// </summary>
        public static List<string> GetParsedStringData(string data)
        {
            return (data ?? "").Split(';').Select(part => part.Trim()).Where(part => part.Length > 0).ToList();
        }
    }
}
