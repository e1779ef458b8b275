using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// One project definition and the model parameter chosen, out of Parameters, to fill it.
    /// </summary>
    public class MappingModel : ChangingModel
    {
        private string _selectedParameter;

        public DefinitionDto Definition { get; set; }

        public string[] Parameters { get; set; }

        public string SelectedParameter
        {
            get => _selectedParameter;
            set
            {
                if (value == _selectedParameter) return;
                _selectedParameter = value;
                OnPropertyChanged();
            }
        }

        public ParameterMappingDto ToDto()
        {
            return new ParameterMappingDto { Key = Definition.Key, Name = Definition.Name, Code = Definition.Code, Parameter = SelectedParameter };
        }
    }
}
