/*
 * Describes parameters and categories for syncing, and a cache that records a SyncAction per
 * string key in DeltaMap, takes changes as a GUID list or a whole map, and turns them into a
 * ModelSyncDto.
 */
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface ISyncParameter
    {
        string DataType { get; }
        string Units { get; }
        string Name { get; }
        string Id { get; }
    }

    public interface ISyncCategory
    {
        string Name { get; }

        ISyncParameter[] Parameters { get; }
    }

    public interface ISyncCache
    {
        Dictionary<string, SyncAction> DeltaMap { get; }

        void AddChanges(IEnumerable<string> guids, SyncAction action);

        void MergeChanges(Dictionary<string, SyncAction> map);

        ModelSyncDto GetDeltaModel();
    }

}
