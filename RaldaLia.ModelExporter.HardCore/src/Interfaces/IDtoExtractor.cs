using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Reads elements, given by GUID, into the records that are synchronised with the cloud.
    /// </summary>
    public interface IDtoExtractor
    {
        event EventHandler<ProgressEventArgs> Progress;
        Task<ModelSyncDto> GetSyncDataAsync(IEnumerable<string> guids, CancellationTokenSource token);
        ModelSyncDto GetImportData(IEnumerable<string> guids, CancellationTokenSource tokenSource);
        ModelSyncDto GetSyncData(Dictionary<string, SyncAction> delta);
    }
}
