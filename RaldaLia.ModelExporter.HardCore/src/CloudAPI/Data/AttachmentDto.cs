namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    /// <summary>
    /// A file attached to an element in the cloud; Url downloads it.
    /// </summary>
    public class AttachmentDto
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
