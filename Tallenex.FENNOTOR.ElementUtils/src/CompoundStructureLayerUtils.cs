namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class CompoundStructureLayerUtils
    {
        /// <summary>
        /// The layers of the type; null for a null type or one without layers.
        /// </summary>
        public static CompoundStructure GetCompoundStructure(HostObjAttributes hostType)
        {
            return hostType?.GetCompoundStructure();
        }
    }
}
