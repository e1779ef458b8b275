using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class ElementInfoCS
    {
        /// <summary>
        /// FullId is made from the element's document and id whenever it is read, so there is
        /// nothing to store here.
        /// </summary>
        public void SetFullId()
        {
        }

        /// <summary>
        /// How deep the family instance is nested in other instances (0: not nested).
        /// </summary>
        public static int GetNestLevel(Element element)
        {
            int level = 0;
            for (FamilyInstance instance = element as FamilyInstance; instance != null && instance.SuperComponent is FamilyInstance; instance = (FamilyInstance)instance.SuperComponent)
                level++;
            return level;
        }
    }
}
