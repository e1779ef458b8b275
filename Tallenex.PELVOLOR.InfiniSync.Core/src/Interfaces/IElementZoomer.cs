namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Zooms the host's view to the selected elements.
    /// </summary>
    public interface IElementZoomer
    {
        void FocusCurrentSelection();
    }
}
