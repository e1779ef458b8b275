// Stand-in for the CAD host's API type FamilyUtils.
namespace Autodesk.Revit.DB
{
    /// <summary>A family's hosting is its FAMILY_HOSTING_BEHAVIOR parameter here (a
    /// FamilyHostingBehavior value).</summary>
    public static class FamilyUtils
    {
        /// <summary>Families hosted by walls, floors, ceilings or roofs can become face-hosted.</summary>
        public static bool FamilyCanConvertToFaceHostBased(Document document, ElementId familyId)
        {
            Parameter hosting = document.GetElement(familyId)?.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            int behavior = hosting?.AsInteger() ?? 0;
            return behavior >= (int)FamilyHostingBehavior.Wall && behavior <= (int)FamilyHostingBehavior.Roof;
        }

        public static void ConvertFamilyToFaceHostBased(Document document, ElementId familyId)
        {
            if (!FamilyCanConvertToFaceHostBased(document, familyId))
                throw new Exceptions.ArgumentException("The family cannot be made face-hosted.");
            Family family = (Family)document.GetElement(familyId);
            family.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).Set((int)FamilyHostingBehavior.Face);
            family.FamilyPlacementType = FamilyPlacementType.WorkPlaneBased;
        }
    }
}
