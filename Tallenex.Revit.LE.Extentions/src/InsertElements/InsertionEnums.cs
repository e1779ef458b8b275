namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    /// <summary>
    /// The insertion rules a family type can be set to follow.
    /// </summary>
    public enum ElementInserRulesType
    {
        UnderWindowsPower
    }

    /// <summary>
    /// Which end of a curve a point or an extension refers to (the host's end indexes).
    /// </summary>
    public enum SEPoint
    {
        Start = 0,
        End = 1
    }

    /// <summary>
    /// Which ends of an inserted run are extended.
    /// </summary>
    public enum SEExtensionOption
    {
        None,
        Start,
        End,
        Both
    }

    /// <summary>
    /// Which end of a run insertion is measured from.
    /// </summary>
    public enum Justification
    {
        Start,
        End
    }

    /// <summary>
    /// The distribution and layout settings of an insertion rule (kept with the rule; no value is
    /// named by the code yet).
    /// </summary>
    public enum DistributionBy
    {
    }

    public enum DistributionOn
    {
    }

    public enum LayoutDirection
    {
    }

    public enum LayoutRule
    {
    }
}
