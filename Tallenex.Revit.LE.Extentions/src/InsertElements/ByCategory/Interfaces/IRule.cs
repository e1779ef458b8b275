namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.Interfaces
{
    /// <summary>
    /// An insertion rule, ready to place its elements.
    /// </summary>
    public interface IRule
    {
        bool Execute();
    }
}
