/*
 * A Revit dynamic model updater that names newly added straight grids. RegisterUpdater registers
 * it as optional once per add-in id, with a trigger on the addition of Grid elements, and
 * UnregisterUpdater removes that registration. Execute runs in the transaction that added the
 * grids. For each added grid along X or Y, it finds the other grids of the same orientation, takes
 * the one with the largest origin coordinate, and names the new grid with the mark after that
 * grid's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{
    /// <summary>
    /// Names each grid drawn after the sorting went on: a vertical one the mark after the
    /// rightmost other vertical grid's, a horizontal one the mark after the topmost other
    /// horizontal grid's.
    /// </summary>
    public class GridUpdater : IUpdater
    {
        /// <summary>
        /// Fixed, so every instance builds the same UpdaterId; this lets Register and Unregister
        /// find the registration through a fresh instance.
        /// </summary>
        private static readonly Guid UpdaterGuid = new Guid("5E0C1B2A-6F4D-4C1E-9A7B-3D2F8E6A1C40");
        private readonly UpdaterId _updaterId;

        public GridUpdater(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, UpdaterGuid);
        }

        public static void RegisterUpdater(AddInId addInId)
        {
            GridUpdater updater = new GridUpdater(addInId);
            // Guards against registering the same updater id twice.
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                return;
            UpdaterRegistry.RegisterUpdater(updater, true);
            // The trigger fires only on element addition, so moving or renaming existing grids
            // does not rename anything.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), new ElementClassFilter(typeof(Grid)), Element.GetChangeTypeElementAddition());
        }

        public static void UnregisterUpdater(AddInId addInId)
        {
            UpdaterId id = new GridUpdater(addInId).GetUpdaterId();
            if (UpdaterRegistry.IsUpdaterRegistered(id))
                UpdaterRegistry.UnregisterUpdater(id);
        }

        public void Execute(UpdaterData data)
        {
            Document document = data.GetDocument();
            foreach (ElementId id in data.GetAddedElementIds())
            {
                // Arc grids and ids that are not grids yield null here and are skipped.
                Line line = (document.GetElement(id) as Grid)?.Curve as Line;
                if (line == null)
                    continue;
                // A direction with an X component under 1e-3 runs along Y, which counts as
                // vertical. Otherwise the Y component must be under 1e-3 for the grid to count as
                // horizontal; for example, direction (0.7, 0.7, 0) fails both tests and is
                // skipped.
                bool vertical = Math.Abs(line.Direction.X) < 1e-3;
                if (!vertical && Math.Abs(line.Direction.Y) >= 1e-3)
                    continue;
                // Other grids are filtered with the same tolerance and ordered by origin X
                // (vertical) or origin Y (horizontal), so the last one is the rightmost or the
                // topmost.
                Grid last = new FilteredElementCollector(document).OfClass(typeof(Grid)).Cast<Grid>()
                    .Where(g => g.Id.IntegerValue != id.IntegerValue && g.Curve is Line other && (vertical ? Math.Abs(other.Direction.X) < 1e-3 : Math.Abs(other.Direction.Y) < 1e-3))
                    .OrderBy(g => vertical ? ((Line)g.Curve).Origin.X : ((Line)g.Curve).Origin.Y).LastOrDefault();
                // With no other grid of that orientation, the new grid keeps the name Revit gave
                // it.
                if (last != null)
                    document.GetElement(id).Name = StringUtilities.getNextSymbolFromSymbol(last.Name);
            }
        }

        public string GetAdditionalInformation() => Mui.Localization.GetString("menuItemSortGrids");

        public ChangePriority GetChangePriority() => ChangePriority.Annotations;

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => Mui.Localization.GetString("menuItemSortGrids");
    }
}
