/*
 * A category sent with a model sync: its two names and numeric id.
 */
namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    public class CategoryDto
    {
        public string Name { get; set; }
        public string BuildInName { get; set; }
        public long CategoryId { get; set; }
    }
}
