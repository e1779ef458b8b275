using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// A system or an element in a system tree, under its parent (null at the root).
    /// </summary>
    public class SysElementModel : ChangingModel
    {
        private string _productName;
        private string _productId;
        private string _isoCategory;

        public SysElementModel(SysElementModel parent)
        {
            Parent = parent;
        }

        public SysElementModel Parent { get; }

        public string Id { get; set; }

        public string ProductID
        {
            get => _productId;
            set { _productId = value; OnPropertyChanged(); }
        }

        public string ProductName
        {
            get => _productName;
            set { _productName = value; OnPropertyChanged(); }
        }

        public string IsoCategory
        {
            get => _isoCategory;
            set { _isoCategory = value; OnPropertyChanged(); }
        }

        public ObservableCollection<SysElementModel> SubElements { get; set; } = new ObservableCollection<SysElementModel>();

        public string[] SubElementIds => SubElements.Select(x => x.Id).ToArray();

        /// <summary>This element and everything under it.</summary>
        public IEnumerable<string> AllElements => new[] { Id }.Concat(SubElements.SelectMany(x => x.AllElements));

        /// <summary>The number of elements under this one.</summary>
        public int ElementCount => AllElements.Count() - 1;
    }
}
