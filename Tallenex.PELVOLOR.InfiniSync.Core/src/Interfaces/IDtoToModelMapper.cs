using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// One mapping per definition, offering the parameters of the elements; with a stored class
    /// mapping, its choices are preselected.
    /// </summary>
    public interface IDtoToModelMapper
    {
        MappingModel[] GetMappingModels(DefinitionDto[] definitions, string[] elementGuids);

        MappingModel[] GetMappingModels(DefinitionDto[] definitions, string[] elementGuids, ClassMappingDto classMapping);
    }
}
