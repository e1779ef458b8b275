namespace Tallenex.Gui.Wizard
{
    /// <summary>
    /// The data a wizard's panels share; the host hands it to each panel it creates.
    /// </summary>
    public interface IWizardData
    {
    }
}
