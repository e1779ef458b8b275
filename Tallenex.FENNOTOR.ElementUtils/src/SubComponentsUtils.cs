namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// The nested family instances of a family instance.
    /// </summary>
    public static class SubComponentsUtils
    {
        /// <summary>
        /// The direct sub-components; empty for null.
        /// </summary>
        public static List<Element> GetSubComponents(FamilyInstance familyInstance)
        {
            if (familyInstance == null)
            {
                return new List<Element>();
            }
            return familyInstance.GetSubComponentIds().Select(id => familyInstance.Document.GetElement(id)).Where(e => e != null).ToList();
        }

        public static ElementSet GetSubComponentsAsElementSet(FamilyInstance familyInstance)
        {
            ElementSet set = new ElementSet();
            foreach (Element element in GetSubComponents(familyInstance))
            {
                set.Insert(element);
            }
            return set;
        }

        /// <summary>
        /// Adds the direct sub-components to the list.
        /// </summary>
        public static void GetAllSubcomonents(FamilyInstance familyInstance, ref List<Element> result)
        {
            result.AddRange(GetSubComponents(familyInstance));
        }

        /// <summary>
        /// Adds the sub-components that have none of their own, each once by id, descending through
        /// the others. An instance without sub-components adds itself when addSelfWhenNoSubComponents is set.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(FamilyInstance familyInstance, ref List<Element> result, bool addSelfWhenNoSubComponents)
        {
            List<Element> subComponents = GetSubComponents(familyInstance);
            if (subComponents.Count == 0)
            {
                if (addSelfWhenNoSubComponents && familyInstance != null && !result.Any(x => x.Id == familyInstance.Id))
                {
                    result.Add(familyInstance);
                }
                return;
            }
            foreach (Element element in subComponents)
            {
                if (element is FamilyInstance fi && GetSubComponents(fi).Count > 0)
                {
                    GetAllLowestLevelSubcomonents(fi, ref result, addSelfWhenNoSubComponents);
                }
                else if (!result.Any(x => x.Id == element.Id))
                {
                    result.Add(element);
                }
            }
        }
    }
}
