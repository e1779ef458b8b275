using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// A class of a project's classification table, at a depth of the tree, with the elements
    /// classified in it.
    /// </summary>
    public class ClassModel : ChangingModel
    {
        public ClassModel(int level, string tableId, ObservableCollection<ClassModel> children)
        {
            Level = level;
            TableId = tableId;
            Children = children;
        }

        public int Level { get; }

        /// <summary>The id of the project's table (ClassifierTableModel.ID) the class is in.</summary>
        public string TableId { get; }

        public ObservableCollection<ClassModel> Children { get; }

        public FlatClassDto Dto { get; set; }

        public ObservableCollection<string> ElementGuids { get; set; } = new ObservableCollection<string>();

        /// <summary>Only a class without sub-classes takes elements.</summary>
        public bool IsBottom => Children.Count == 0;

        /// <summary>The class's elements and those of all its sub-classes.</summary>
        public IEnumerable<string> AllElements => ElementGuids.Concat(Children.SelectMany(x => x.AllElements));

        public int ElementCount => AllElements.Count();
    }
}
