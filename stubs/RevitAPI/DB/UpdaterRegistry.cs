// Stand-in for the CAD host's API type UpdaterRegistry.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The updaters registered with the host and their triggers; the host runs them
    /// when elements change, which nothing does here.</summary>
    public static class UpdaterRegistry
    {
        private static readonly List<IUpdater> updaters = new List<IUpdater>();
        private static readonly List<(UpdaterId id, Document document, ElementFilter filter, ChangeType change)> triggers = new List<(UpdaterId, Document, ElementFilter, ChangeType)>();

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            if (IsUpdaterRegistered(updater.GetUpdaterId()))
                throw new Exceptions.ArgumentException("The updater is already registered.");
            updaters.Add(updater);
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => updaters.Any(u => Same(u.GetUpdaterId(), id));

        public static void UnregisterUpdater(UpdaterId id)
        {
            updaters.RemoveAll(u => Same(u.GetUpdaterId(), id));
            triggers.RemoveAll(t => Same(t.id, id));
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => triggers.Add((id, document, filter, change));

        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elementIds, ChangeType change) => triggers.Add((id, document, null, change));

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => triggers.Add((id, null, filter, change));

        /// <summary>Stand-in only: how many triggers the updater has.</summary>
        public static int GetTriggerCount(UpdaterId id) => triggers.Count(t => Same(t.id, id));

        private static bool Same(UpdaterId a, UpdaterId b) => a.Guid == b.Guid;
    }
}
