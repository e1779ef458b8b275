using System;
using System.Collections.Generic;

namespace Tallenex.PELVOLOR.CommonInterfaces.BaseClasses
{
    /// <summary>
    /// Base of the dialog view models: errors shown by the view per property name, a hook for the
    /// loaded view, and a Close request the view answers by closing with the given result.
    /// </summary>
    public abstract class ViewModelBaseWithUIValidation : BindableBase
    {
        protected readonly Dictionary<string, string> _uiErrors = new Dictionary<string, string>();

        public event Action<bool> Close;

        protected void AddUIValidationError(string propertyName, string error)
        {
            _uiErrors[propertyName] = error;
        }

        protected void RemoveUIValidationError(string propertyName)
        {
            _uiErrors.Remove(propertyName);
        }

        public virtual void ViewLoaded()
        {
        }

        public virtual bool CanClose(object parameter)
        {
            return true;
        }

        public void CloseView(bool result)
        {
            Close?.Invoke(result);
        }
    }
}
