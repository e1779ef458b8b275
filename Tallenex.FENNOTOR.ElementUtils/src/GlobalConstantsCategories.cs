namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Category ids compared with element category ids.
    /// </summary>
    public static class GlobalConstantsCategories
    {
        public const long StructuralFraming = (long)BuiltInCategory.OST_StructuralFraming;
    }
}
