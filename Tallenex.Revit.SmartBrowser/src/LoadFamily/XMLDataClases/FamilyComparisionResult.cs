namespace LoadFamily.XMLDataClases
{
    /// <summary>
    /// How a parameter or type of a family differs from the library's copy: each flag is one
    /// difference found by oFamily's comparison; none set means no difference.
    /// </summary>
    public class FamilyComparisionResult
    {
        public bool differentIsInstance;
        public bool differentIsShared;
        public bool differentParameterGroup;
        public bool differentParameterNotFound;
        public bool differentParameterType;
        public bool differentBuiltInParameter;
        public bool differentTypeParameterValue;
        public bool differentSymbolCount;
        public bool typeNotFound;
    }
}
