/*
 * Base class that raises INotifyPropertyChanged notifications for derived view models.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public abstract class ChangingModel : INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public virtual void OnPropertyChanged([CallerMemberName] string? propertyName=null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
