namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Small reads and writes on host objects, called as their own members.
    /// </summary>
    public static class RevitElementExtensions
    {
        public static ElementType GetElementType(this Element element)
        {
            return CollectorUtils.GetObjectType(element);
        }

        /// <summary>
        /// INVALID for a parameter that is not built in.
        /// </summary>
        public static BuiltInParameter GetBuiltInParameterEnum(this Parameter parameter)
        {
            return (parameter.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
        }

        /// <summary>
        /// "Family: Type", as the host lists types.
        /// </summary>
        public static string GetFamilyAndTypeName(this FamilySymbol symbol)
        {
            return symbol.FamilyName + ": " + symbol.Name;
        }

        /// <summary>
        /// What the family's instances are hosted by, from its hosting parameter; None without it.
        /// </summary>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(this Family family)
        {
            return (FamilyHostingBehavior)ParameterUtilsAc.GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, (int)FamilyHostingBehavior.None);
        }

        /// <summary>
        /// The family instances the roof hosts.
        /// </summary>
        public static List<FamilyInstance> GetHostedFamilyInstanceElementsSimple(this RoofBase roof)
        {
            return HostUtils.FindElementsHostetByElement(roof, roof.Document).Cast<FamilyInstance>().ToList();
        }

        public static void SetCutPatternColor(this Material material, Color color)
        {
            material.CutForegroundPatternColor = color;
        }

        public static void SetSurfacePatternColor(this Material material, Color color)
        {
            material.SurfaceForegroundPatternColor = color;
        }

        /// <summary>
        /// Deletes the elements and returns the ids of all elements deleted with them.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Document document, ICollection<ElementId> elementIds)
        {
            return document.Delete(elementIds);
        }

        public static ICollection<ElementId> DeleteElement(this Document document, ElementId elementId)
        {
            return document.Delete(elementId);
        }
    }
}
