using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions
{
    public static class ElementIdExtensions
    {
        /// <summary>
        /// The id's number as a long, whether the host keeps ids as int or as long.
        /// </summary>
        public static long IntOrLong(this ElementId id)
        {
            return id.IntegerValue;
        }
    }
}
