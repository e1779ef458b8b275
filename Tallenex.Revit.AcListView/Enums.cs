namespace Tallenex.Revit.AcListView
{
    /// <summary>How the list shows its items: a thumbnail grid or one row per item with columns.</summary>
    public enum View { Icons, Details }

    /// <summary>What a column shows: the item's thumbnail with its text, or a sub-item's text.</summary>
    public enum ColumnType { image, text }
}
