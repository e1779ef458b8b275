using System.Windows.Input;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// View model of the window that edits one class's definition-to-parameter map; the caller
    /// sets the commands.
    /// </summary>
    public class ParameterMapViewModel : ChangingModel
    {
        public ParameterMapViewModel(CategoryMapModel map)
        {
            Map = map;
        }

        public CategoryMapModel Map { get; }

        public ICommand Save { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand AddNewDefinition { get; set; }
    }
}
