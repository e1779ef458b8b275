/*
 * Moves the spaces selected in a DataGridView into a Revit zone and keeps the caller's zone list
 * in step. The string overload creates a zone on the level and phase of the first selected space,
 * names it, lists it and hands it to the zone overload. That overload resolves each selected row's
 * "Id" cell to a space and takes it out of its current zone. It adds all found spaces to the
 * target in one call, then deletes source zones left empty unless they are the default zone.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class SetZone
    {
        /// <summary>
        /// Used when moving space from one zone to different one. Target zone
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="zones"></param>
        /// <param name="dgElements"></param>
        /// <param name="commandData"></param>
        private void ChangeSpaceZone(Autodesk.Revit.DB.Mechanical.Zone zone, ref List<Autodesk.Revit.DB.Mechanical.Zone> zones, DataGridView dgElements, ExternalCommandData commandData)
        {
            var selectedCells = dgElements.SelectedCells.Cast<DataGridViewCell>();

            // Rows are taken from the selected cells and de-duplicated, so a row with several
            // selected cells is moved once.
            var selectedRows = selectedCells.Select(cell => cell.OwningRow).Distinct().ToList();

            //list of sources
            var movedSpaces = new List<Autodesk.Revit.DB.Mechanical.Zone>();
            var spacesAdded = new Autodesk.Revit.DB.Mechanical.SpaceSet();


            foreach (DataGridViewRow dr in selectedRows)
            {
                // The "Id" cell must hold an integer; a value Convert.ToInt32 cannot read throws
                // here, outside any catch.
                var spaceId = new Autodesk.Revit.DB.ElementId(System.Convert.ToInt32(dr.Cells["Id"].Value));

                var space = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, spaceId) as Autodesk.Revit.DB.Mechanical.Space;

                if (space != null)
                {
                    spacesAdded.Insert(space);

                    Autodesk.Revit.DB.Mechanical.SpaceSet srcSet = new Autodesk.Revit.DB.Mechanical.SpaceSet();
                    srcSet.Insert(space);

                    try
                    {
                        // Each source zone is recorded once, with duplicates judged by
                        // ElementComparer. Exceptions from recording or removing are swallowed,
                        // and the space stays in spacesAdded for the target zone.
                        if (!movedSpaces.Contains(space.Zone, ElementComparer<Autodesk.Revit.DB.Mechanical.Zone>.Instance))
                        {
                            movedSpaces.Add(space.Zone);
                        }

                        space.Zone.RemoveSpaces(srcSet);
                    }
                    catch
                    {

                    }
                }
            }
            
            zone.AddSpaces(spacesAdded);


            foreach (var z in movedSpaces.Select(zn => zn))
            {
                // A source zone is deleted only when it ends with no spaces and is not the default
                // zone.
                if (z != null)
                    if (z.Spaces.Size == 0 && !z.IsDefaultZone)
                    {
                        // delete zone
                        var localZ = z;

                        // Single requires exactly one list entry with this integer id and throws
                        // otherwise; the entry leaves the list before the element is deleted.
                        var zoneInList = zones.Where(zn => zn.Id.IntegerValue == localZ.Id.IntegerValue).Single();

                        zones.Remove(zoneInList);


                        ElementInfoCS.DeleteElement(commandData.Application.ActiveUIDocument.Document, z);
                    }
            }

        }

        /// <summary>
        /// Creates a new zone and moves the selected spaces into it.
        /// </summary>
        /// <param name="newZoneName"></param>
        /// <param name="dgElements"></param>
        /// <param name="zones"></param>
        /// <param name="commandData"></param>
        private void ChangeSpaceZone(string newZoneName, DataGridView dgElements, ref List<Autodesk.Revit.DB.Mechanical.Zone> zones, ExternalCommandData commandData)
        {
            var selectedCells = dgElements.SelectedCells.Cast<DataGridViewCell>();

            var selectedRows = selectedCells.Select(cell => cell.OwningRow).Distinct().ToList();

            if (selectedRows.Count > 0)
            {
                // Only the first selected row decides level and phase; all selected rows, this one
                // included, are moved by the call below.
                var dr = selectedRows.First();

                var spaceId = new Autodesk.Revit.DB.ElementId(System.Convert.ToInt32(dr.Cells["Id"].Value));

                var space = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, spaceId) as Autodesk.Revit.DB.Mechanical.Space;

                if (space != null)
                {

                    // spaceId is reused to hold the phase id read from the space's ROOM_PHASE
                    // parameter.
                    spaceId = space.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE).AsElementId();

                    var phase = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, spaceId) as Autodesk.Revit.DB.Phase;

                    var newZone = commandData.Application.ActiveUIDocument.Document.Create.NewZone(space.Level, phase);

                    newZone.Name = newZoneName;

                    // The list gains the zone only when that zone is not listed yet.
                    if (!zones.Any(x => x.Id.IntegerValue == newZone.Id.IntegerValue))
                    {
                        zones.Add(newZone);
                    }

                    ChangeSpaceZone(newZone, ref zones, dgElements, commandData);
                }
            }
        }
    }
}
