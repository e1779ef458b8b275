/*
 * Calls a refresh handler whenever any element in a chosen set of Revit elements is changed or
 * deleted. The caller fills _document, elementIds and callbackRefresh, then calls RegisterUpdater.
 * That registers with Revit and adds a change trigger and a deletion trigger on those elements in
 * that document. Revit then calls Execute, which checks the reported ids against the watched set
 * before invoking the handler. The updater id is fixed, so UnregisterUpdater can remove the
 * registration through a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities.TrigerUpdater
{
    /// <summary>
    /// Updater watching the elements of an interference check: a change or deletion of one of
    /// them calls callbackRefresh, which runs the check again.
    /// </summary>
    public class InterferenceCheckUpdater : IUpdater
    {
        private AddInId addinID;
        private UpdaterId updaterID;
        /// <summary>
        /// Both must be set before RegisterUpdater, which builds its triggers from them; Execute
        /// also reads elementIds on every call.
        /// </summary>
        public Document _document;
        public ICollection<ElementId> elementIds;
        /// <summary>
        /// May be null, in which case Execute never calls it.
        /// </summary>
        public EventHandler callbackRefresh;

        public InterferenceCheckUpdater(AddInId id)
        {
            addinID = id;
            // Fixed, so that unregistering finds the updater by a new instance.
            updaterID = new UpdaterId(addinID, new Guid("3d0f5c8e-2b1a-4f4e-9c61-6a0e2f7b9d15"));
        }

        public string GetAdditionalInformation()
        {
            return Tallenex.Mui.Localization.GetString("commandInterferenceCheck");
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return Tallenex.Mui.Localization.GetString("commandInterferenceCheck");
        }

        /// <summary>
        /// Registers the updater (once) with triggers on the watched elements.
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            // Triggers stay as first added: a later call with other elementIds returns here and
            // adds none.
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                return;
            }
            UpdaterRegistry.RegisterUpdater(updater, true);
            // The triggers take this instance's _document and elementIds, whichever updater is
            // passed in.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeAny());
            // Deletion is its own change type, so this second trigger lets the removal of a
            // watched element reach Execute too.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeElementDeletion());
        }

        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new InterferenceCheckUpdater(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        public void Execute(UpdaterData data)
        {
            try
            {
                // Ids are compared by integer value. For example, with watched {101, 205}, a
                // change to 205 fires the handler, but a change only to 300 does not.
                HashSet<int> watched = new HashSet<int>(elementIds.Select(id => id.IntegerValue));
                if (callbackRefresh != null && data.GetModifiedElementIds().Concat(data.GetDeletedElementIds()).Any(id => watched.Contains(id.IntegerValue)))
                {
                    callbackRefresh(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so a failing handler does not escape into
                // Revit's update.
                DebugUtilities.WriteLine(" InterferenceCheckUpdater.Execute  ", e);
            }
        }
    }
}
