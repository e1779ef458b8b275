using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// A classification table of the project: ID is the project's own id of it, SystemId and
    /// TableId those of the classifier service it was taken from.
    /// </summary>
    public class ClassifierTableModel
    {
        public string ID { get; set; }

        public string TableName { get; set; }

        public int SystemId { get; set; }

        public int TableId { get; set; }

        public string SystemName { get; set; }

        public ObservableCollection<ClassModel> Classes { get; set; } = new ObservableCollection<ClassModel>();

        /// <summary>Every class of the tree, parents before their children.</summary>
        public IEnumerable<ClassModel> FlatClasses => Classes.SelectMany(Flatten);

        public IEnumerable<ClassModel> BottomClasses => FlatClasses.Where(x => x.IsBottom);

        private static IEnumerable<ClassModel> Flatten(ClassModel model) => new[] { model }.Concat(model.Children.SelectMany(Flatten));
    }
}
