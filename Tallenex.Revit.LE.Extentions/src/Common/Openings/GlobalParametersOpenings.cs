/*
 * Exposes one shared, reassignable static string holding a field name.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public static class GlobalParametersOpenings
    {
        public static string ChangeTypeOpeningFiledName = "ChangeTypeOpening";
    }
}
