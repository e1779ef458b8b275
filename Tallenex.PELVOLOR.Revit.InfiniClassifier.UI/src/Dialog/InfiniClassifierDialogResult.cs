/*
 * Carries the outcome of the classifier dialog: the chosen class code and title, a dialog result
 * that defaults to Cancel, and two parameter settings, each with a parameter name, a value pattern
 * and an auto-number start.
 */
using System.Windows.Forms;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog
{
    public class InfiniClassifierDialogResult
    {
        public string FullCode { get; set; }
        public string Title { get; set; }
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;
        public ParamValues ParamValues1 { get; set; } = new ParamValues();
        public ParamValues ParamValues2 { get; set; } = new ParamValues();
    }

    public class ParamValues
    {
        public string SelectedParameter { get; set; }

        public string ValuePattern { get; set; }

        public int AutoNumberStart { get; set; }
    }
}
