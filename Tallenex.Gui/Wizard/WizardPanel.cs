using System;
using System.Windows.Forms;

namespace Tallenex.Gui.Wizard
{
    /// <summary>
    /// One step of a wizard. The host shows it, calls ButtonNextClicked on Next and then creates
    /// NextPanelClass with the same IWizardData.
    /// </summary>
    public class WizardPanel : UserControl
    {
        private Type _nextPanelClass;
        private bool _isFinalStep;

        public WizardPanel()
        {
        }

        public WizardPanel(IWizardData wizardData)
        {
            WizardData = wizardData;
        }

        public IWizardData WizardData { get; private set; }

        /// <summary>When false, the host keeps no way back to this step once it has left it.</summary>
        public bool AllowToReturnToThisStep { get; set; } = true;

        public bool AllowToGoBack { get; set; } = true;

        public bool IsFinalStep
        {
            get { return _isFinalStep; }
            set { _isFinalStep = value; OnStateChanged(); }
        }

        /// <summary>The panel type Next leads to; null keeps Next disabled.</summary>
        public Type NextPanelClass
        {
            get { return _nextPanelClass; }
            set { _nextPanelClass = value; OnStateChanged(); }
        }

        /// <summary>Replaces the text of the host's Cancel button while this panel is shown.</summary>
        public string ButtonCancelCustomText { get; set; }

        /// <summary>Raised when Next's target or the final step changes, so the host updates its buttons.</summary>
        public event EventHandler StateChanged;

        /// <summary>Runs the step's work; false keeps the wizard on this panel.</summary>
        public virtual bool ButtonNextClicked()
        {
            return true;
        }

        private void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
