using System.Collections.Generic;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Writes the values of the service into the model element with the unique id; throws
    /// KeyNotFoundException when the model has no such element.
    /// </summary>
    public interface IParamRecorder
    {
        void Record(string uniqueId, ParamDto[] parameters, Dictionary<string, DefinitionDto> definitions);
    }
}
