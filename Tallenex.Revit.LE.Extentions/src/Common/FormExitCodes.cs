namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// How a tool's form was closed, and what the caller is to do next.
    /// </summary>
    public enum FormExitCodes
    {
        Undefined,
        NotDefined,
        Ok,
        AdjustView,
        RefreshData,
        PickElement,
        FemaleConnection
    }
}
