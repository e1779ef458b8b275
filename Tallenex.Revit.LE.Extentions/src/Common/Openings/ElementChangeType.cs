namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    /// <summary>
    /// What happened to an element (an opening, its host or the window it is cut for) since it was
    /// recorded.
    /// </summary>
    public enum ElementChangeType
    {
        None,
        INVALID,
        NotFound,
        Add,
        New,
        NewInstalled,
        NewPrewiew,
        CreateNew,
        Delete,
        ChangePosition,
        ChangeDimension,
        ChangeShape,
        ChangeHost,
        ChangeCutOffset,
        ChangeInsulThick,
        Unjoin,
        Split,
        OpeningMoved,
        OpeningResized,
        OpeningDimensinUP,
        OpeningDimensinDOWN,
        WindowOpeningNew,
        AGAOpeningNew,
        AGAOpeningEdit
    }
}
