namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// How a range pipe is fed: from its middle or from one side.
    /// </summary>
    public enum RangeConnectionType
    {
        Unknown,
        Centerd,
        Sided
    }

    /// <summary>
    /// The part a pipe plays in a sprinkler system.
    /// </summary>
    public enum PipeAssignedType
    {
        Unknown,
        Distribution,
        Range
    }

    /// <summary>
    /// The part a fitting plays in a sprinkler system.
    /// </summary>
    public enum FittingType
    {
        Distribution,
        Range,
        OnRange,
        Sprinkler
    }
}
