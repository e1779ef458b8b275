/*
 * Finds and removes wall sweeps and reveals of two kinds: those defined in a wall type's
 * vertically compound structure, and placed WallSweep elements hosted on the wall.
 * HasSweepsOrReveals checks the type first and falls back to the placed elements.
 * RemoveSweepsAndReveals runs only when the static CheckForWallSeepsAndReveals flag is set. It
 * clears both kinds from a wall and from walls joined at its ends, and reports whether anything
 * was removed. Because removal changes the document and its wall types, it needs an open Revit
 * transaction.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.WallUtils
{
    public static class WallSweepUtils
    {
        /// <summary>
        /// This shared flag gates every removal and defaults to false, so RemoveSweepsAndReveals
        /// does nothing until a caller sets it.
        /// </summary>
        public static bool CheckForWallSeepsAndReveals;

        /// <summary>
        /// Получение вырезов/обрезок (обшивок) в конструкциях стен.
        /// </summary>
        public static List<WallSweep> GetSweepsOrRevealsInstances(HostObject wall)
        {
            List<WallSweep> sweepsInstances = new List<WallSweep>();
            if (wall != null)
            {
                // The bounding-box collector only narrows the candidates to sweeps near the wall,
                // which can include ones hosted by neighbouring walls.
                IEnumerable<Element> wallSweepsInstances = FilteredElementCollectorUtils.
                    GetFilteredElementCollectorByBoundingBoxXYZ(wall, true).
                    OfClass(typeof(WallSweep)).
                    ToElements();

                foreach (WallSweep wallSweepInstance in wallSweepsInstances)  // оставляем только элементы, относящиеся к данной стене
                {
                    if (wallSweepInstance.GetHostIds().Contains(wall.Id))
                    {
                        sweepsInstances.Add(wallSweepInstance);
                    }
                }
            }
            return sweepsInstances;
        }

        /// <summary>
        /// Проверка может ли в стене содержатся вырезы/обрезки (обшивки).
        /// </summary>
        public static bool HasSweepsOrReveals(Wall wall)
        {
            bool hasSweepsOrReveals = false;
            if (wall != null)
            {
                // The search for placed elements runs only when the type's structure defines no
                // sweeps or reveals. Only vertically compound structures are checked for them.
                CompoundStructure wallCs = CompoundStructureLayerUtils.GetCompoundStructure(
                    ElementInfoUtils.GetObjectTypeAsElement(wall, null) as HostObjAttributes);
                if (wallCs != null && wallCs.IsVerticallyCompound)
                {
                    hasSweepsOrReveals = wallCs.GetWallSweepsInfo(WallSweepType.Sweep).Any() ||
                                                     wallCs.GetWallSweepsInfo(WallSweepType.Reveal).Any();
                }
                if (!hasSweepsOrReveals)
                {
                    hasSweepsOrReveals = GetSweepsOrRevealsInstances(wall).Any();
                }
            }
            return hasSweepsOrReveals;
        }

        /// <summary>
        /// Удаление обрезок (обшивок) с данной стены и связанных с ней стен.
        /// </summary>
        public static bool RemoveSweepsAndReveals(HostObject wall)
        {
            bool sweepsRemoved = false;
            try
            {
                if (CheckForWallSeepsAndReveals)
                {
                    sweepsRemoved = RemoveInstanceAndTypeSweepsReveals(wall);
                    // Walls joined at either end are cleared too, and |= makes the result true if
                    // any one wall had something removed. An exception stops the loop but keeps
                    // the result gathered so far.
                    WallUtilities.GetJoinedWallsToEnds(wall).ForEachExt((HostObject joinedWall) =>
                    {
                        bool remWhWRev = RemoveInstanceAndTypeSweepsReveals(joinedWall);
                        sweepsRemoved |= remWhWRev;
                    });
                }
            }
            catch
            {
            }
            return sweepsRemoved;
        }

        /// <summary>
        /// Удаление обшивок/обрезок у экземпляра стены и типоразмера стен.
        /// </summary>
        private static bool RemoveInstanceAndTypeSweepsReveals(HostObject wall)
        {
            if (wall != null)
            {
                // Both removals run into locals before being combined, so a true from the type
                // does not skip the instances, as a short-circuit || would.
                bool CompoundStructureSweepsReveals = RemoveCompoundStructureSweepsReveals(wall);
                bool InstancesSweepsReveals = RemoveSweepsOrRevealsInstances(wall);
                return CompoundStructureSweepsReveals || InstancesSweepsReveals;
            }
            return false;
        }


        /// <summary>
        /// Удаление обшивок/обрезок у экземпляров стены.
        /// </summary>
        private static bool RemoveSweepsOrRevealsInstances(HostObject wall)
        {
            bool sweepsRemoved = false;

            if (wall != null)
            {
                List<WallSweep> sweepsInstances = GetSweepsOrRevealsInstances(wall);
                if (sweepsInstances.Any())
                {
                    // Returns true once anything was found, even if the second pass still finds
                    // leftovers.
                    sweepsRemoved = true;
                    DocumentUtils.DeleteElements(sweepsInstances, wall.Document);
                    // After regeneration the search is repeated and anything still hosted on the
                    // wall is deleted in a second pass; no third check follows.
                    wall.Document.Regenerate();
                    sweepsInstances = GetSweepsOrRevealsInstances(wall);
                    if (sweepsInstances.Any())
                    {
                        DocumentUtils.DeleteElements(sweepsInstances, wall.Document);
                    }

                }
            }
            return sweepsRemoved;
        }

        /// <summary>
        /// Удаление обшивок/обрезок у типоразмера стены.
        /// </summary>
        private static bool RemoveCompoundStructureSweepsReveals(HostObject wall)
        {
            bool sweepsRemoved = false;
            if (wall != null)
            {
                HostObjAttributes wallType = ElementInfoUtils.GetObjectTypeAsElement(wall, null) as HostObjAttributes;
                CompoundStructure wallCs = CompoundStructureLayerUtils.GetCompoundStructure(wallType);
                if (wallCs != null && wallCs.IsVerticallyCompound)
                {
                    // The flag is read before clearing, so the type is written back only when it
                    // actually had sweeps or reveals.
                    sweepsRemoved = wallCs.GetWallSweepsInfo(WallSweepType.Sweep).Any() ||
                                    wallCs.GetWallSweepsInfo(WallSweepType.Reveal).Any();
                    wallCs.ClearWallSweeps(WallSweepType.Sweep);
                    wallCs.ClearWallSweeps(WallSweepType.Reveal);
                    if (sweepsRemoved)
                    {
                        // The structure is changed on the type, so every wall of this type loses
                        // its type-defined sweeps and reveals, not just this wall.
                        wallType.SetCompoundStructure(wallCs);
                    }
                }
            }
            return sweepsRemoved;
        }
    }
}
