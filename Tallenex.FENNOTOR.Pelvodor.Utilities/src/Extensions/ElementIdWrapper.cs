using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions
{
    public static class ElementIdWrapper
    {
        /// <summary>
        /// An id from its number, for hosts that keep ids as int or as long.
        /// </summary>
        public static ElementId Create(long id)
        {
            return new ElementId((int)id);
        }
    }
}
