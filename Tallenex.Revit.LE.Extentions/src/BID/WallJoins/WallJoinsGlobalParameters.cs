namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    /// <summary>
    /// Identifier of the extensible storage schema holding wall join data. Changing it detaches
    /// data already stored in models.
    /// </summary>
    public static class WallJoinsGlobalParameters
    {
        public static string SchemaGuid = "7C3F9E21-5A4B-4C8D-9E2F-1B6A0D3C8E47";
    }
}
