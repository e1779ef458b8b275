/*
 * The categories and elements sent together in one model sync.
 */
namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    public class ModelSyncDto
    {
        public CategoryDto[] Categories { get; set; }
        public ElementDto[] Elements { get; set; }
    }
}
