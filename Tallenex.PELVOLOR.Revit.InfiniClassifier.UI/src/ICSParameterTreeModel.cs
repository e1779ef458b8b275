/*
 * Holds the state behind the parameter tree window: the array of class entries it shows, the entry
 * currently selected, and a command the window invokes to report a choice. Both setters ignore an
 * unchanged value and otherwise raise change notification, so bindings refresh only on real
 * changes.
 */
using System.Windows.Input;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI
{
    public class ICSParameterTreeModel : ChangingModel
    {
        private ClassDto[] parameters;
        private ClassDto selectedProperty;

        public ClassDto SelectedProperty
        {
            get { return selectedProperty; }
            set
            {
                if (Equals(value, selectedProperty))
                {
                    return;
                }

                selectedProperty = value;
                OnPropertyChanged();
            }
        }

        public ClassDto[] Parameters
        {
            get { return parameters; }
            set
            {
                if (Equals(value, parameters))
                {
                    return;
                }

                parameters = value;
                OnPropertyChanged();
            }
        }

        public ICommand UpdateClassSelection { get; set; }
    }
}
