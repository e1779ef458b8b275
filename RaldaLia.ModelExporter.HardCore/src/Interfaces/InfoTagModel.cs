using System;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// A named preset of export columns, grouped by Category; one sheet of the export. Equality
    /// uses only Id, so a clone equals its source.
    /// </summary>
    public class InfoTagModel : ChangingModel
    {
        private string _title = string.Empty;
        private string _category;
        private string _description;
        private IParamHeader[] _columns = new IParamHeader[0];

        public Guid Id { get; set; } = Guid.NewGuid();

        public string Title
        {
            get => _title;
            set { _title = value; OnPropertyChanged(nameof(Title)); }
        }

        public string Category
        {
            get => _category;
            set { _category = value; OnPropertyChanged(nameof(Category)); }
        }

        public string Description
        {
            get => _description;
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }

        public IParamHeader[] Columns
        {
            get => _columns;
            set { _columns = value; OnPropertyChanged(nameof(Columns)); }
        }

        /// <summary>
        /// A copy with the same Id; the column array is copied, the headers are shared.
        /// </summary>
        public InfoTagModel Clone()
        {
            return new InfoTagModel { Id = Id, Title = Title, Category = Category, Description = Description, Columns = (IParamHeader[])Columns.Clone() };
        }

        public override bool Equals(object obj) => obj is InfoTagModel other && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
