/*
 * Implements a Revit dynamic model updater, identified by a fixed GUID under the caller's add-in
 * id, that reports its name and a free-standing-components change priority. The static
 * RegisterUpdater registers a new ModifyModlessTriger by its id. The instance overload registers
 * the updater it is given and attaches triggers for wall and window additions, deletions and any
 * change in _document. Execute has an empty body, so triggered changes cause no action here. The
 * public fields, including _document, are assigned by the caller, and _document must be set before
 * the instance RegisterUpdater is called.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class OpeningModlessTrigger : IUpdater
    {
        public static bool m_updateActive = false;
        AddInId addinID;
        UpdaterId updaterID;
        public Document _document;
        public ExternalCommandData _commandData;
        public MODIFY2_TEST modifyFormModless;
        public ICollection<ElementId> elementIds;
        public EventHandler callbackRefresh;
        UIDocument _uidoc;

        /// <summary>
        /// Every instance built with the same AddInId gets the same UpdaterId, so a fresh instance
        /// can be used to look up or unregister one that is already registered.
        /// </summary>
        public OpeningModlessTrigger(AddInId id)
        {
            addinID = id;
            updaterID = new UpdaterId(addinID, new Guid("1BA88564-2703-4E60-955C-6876740764B5"));
        }

        public string GetAdditionalInformation()
        {
            return "Monitors element changes for Cut Opening tool";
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
            return "Cut Opening element Updater";
        }

        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new ModifyModlessTriger(addInId);
            // The check avoids registering the same id twice, which UpdaterRegistry rejects. The
            // true argument registers the updater as optional.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        public void RegisterUpdater(IUpdater updater)
        {
            // Triggers are added only when the id was not registered yet, so a second call adds no
            // duplicate triggers. The false argument means the filter matches the listed
            // categories rather than excluding them.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
                List<ElementId> categories = new List<ElementId>();
                categories.Add(new ElementId((int)BuiltInCategory.OST_Windows));
                categories.Add(new ElementId((int)BuiltInCategory.OST_Walls));

                ElementFilter filter = new ElementMulticategoryFilter(categories, false);
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, 
                    filter, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, 
                    filter, Element.GetChangeTypeElementDeletion());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document,
                    filter, Element.GetChangeTypeAny());
            }
        }

        /// <summary>
        /// A throwaway instance is built only to rebuild the fixed UpdaterId. Unregistering also
        /// removes the triggers attached to that id.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new OpeningModlessTrigger(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        public void Execute(UpdaterData data)
        {
        }
    }
}
