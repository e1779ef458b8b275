using System.Windows.Input;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Systems
{
    /// <summary>
    /// View model of the dialog that names a system type; the caller sets the commands.
    /// </summary>
    public class SystemTypeViewModel : ChangingModel
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public ICommand Action { get; set; }
        public ICommand Cancel { get; set; }
    }
}
