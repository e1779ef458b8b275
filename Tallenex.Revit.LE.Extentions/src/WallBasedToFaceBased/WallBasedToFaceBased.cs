/*
 * Converts a family to face-hosted through Revit's FamilyUtils and returns without changes when
 * Revit reports that the family cannot be converted.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.WallBasedToFaceBased
{
    public class WallBasedToFaceBased
    {
        #region ConvertToFaceBased
        public static void ConvertToFaceBased(Document document, Family family)
        {
            ElementId id = family.Id;

            if (!FamilyUtils.FamilyCanConvertToFaceHostBased(document, id))
            {
                return;
            }

            FamilyUtils.ConvertFamilyToFaceHostBased(document, id);
        }
        #endregion
    }
}
