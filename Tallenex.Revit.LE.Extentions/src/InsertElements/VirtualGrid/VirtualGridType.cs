namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// What a virtual grid places: supply or return air terminals, diffusers, sprinklers.
    /// </summary>
    public enum VirtualGridType
    {
        Supply,
        Return,
        Diffuser,
        Sprinkler
    }
}
