/*
 * Holds a numeric id and a name for one opening category.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class PelreLiaOpeningCategory
    {
        public int Id;
        public string Name;
    }
}
