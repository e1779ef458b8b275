namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A sheet of the model; Guid is what ISheetProvider.GetSheetPdfAsync takes.
    /// </summary>
    public class SheetModel
    {
        public string Guid { get; set; }
        public string Name { get; set; }
    }
}
