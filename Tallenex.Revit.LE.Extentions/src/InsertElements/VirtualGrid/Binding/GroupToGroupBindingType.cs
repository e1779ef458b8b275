namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// Which way a binding goes: the grid's placeholders drive the placed objects, or the objects
    /// drive the placeholders.
    /// </summary>
    public enum GroupToGroupBindingType
    {
        PlaceHolderToObject,
        ObjectToPalceHolder
    }
}
