namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A category of the model with the GUIDs of its elements; InternalId is the category's id.
    /// </summary>
    public class CategoryModel
    {
        public CategoryModel(string name, string builtInName, long internalId)
        {
            Name = name;
            BuiltInName = builtInName;
            InternalId = internalId;
        }

        public string Name { get; }
        public string BuiltInName { get; }
        public long InternalId { get; }
        public bool IsChecked { get; set; }
        public string[] ElementGuids { get; set; } = new string[0];
        public int ElementCount => ElementGuids?.Length ?? 0;
    }
}
