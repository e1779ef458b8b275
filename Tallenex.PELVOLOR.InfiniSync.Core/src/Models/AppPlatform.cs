namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// The CAD program the sync runs in; a mapping file is made for one of them.
    /// </summary>
    public enum AppPlatform
    {
        Revit,
        Navisworks
    }
}
