/*
 * Plain record of an opening object type: numeric Id, string uId and Name.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class PelreLiaOpeningObjectType
    {
        public int Id;
        public string uId;

        public string Name;
    }
}
