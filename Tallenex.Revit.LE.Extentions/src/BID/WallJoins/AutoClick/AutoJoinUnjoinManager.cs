/*
 * Runs repeated click loops that edit walls one pick at a time. Each Start method prompts for a
 * wall, resolves the picked wall and its clicked point, and works out which end of the wall was
 * hit. It hands the result to a WallJoinsManager action, then prompts again. A loop ends when the
 * prompt returns null, the picked element is not a Wall, or the reference has no global point. The
 * shorten, lengthen and change-gap loops read the gap distance from WallJoinsConfiguration once
 * before the first pick, so every click in one run uses that same value.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Configuration;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.AutoClick
{
    public class AutoJoinUnjoinManager
    {
        /// <summary>
        /// This supplies the active document, and the UI context used by every pick prompt.
        /// </summary>
        private readonly ExternalCommandData _commandData;
        private readonly List<Wall> _selectedWalls;

        public AutoJoinUnjoinManager(ExternalCommandData commandData, List<Wall> selectedWalls)
        {
            _commandData = commandData;
            _selectedWalls = selectedWalls;
        }

        /// <summary>
        /// Each click shortens the chosen end of the picked wall by way of
        /// WallJoinsManager.ClickOnWallShorthen, until the user stops picking.
        /// </summary>
        public void StartShorten()
        {
            Reference reference = null;

            reference = GetWallEndFromSelection();

            // The configuration is read once, so a change to the gap setting during the loop is
            // not picked up until the next call.
            var config = WallJoinsConfiguration.GetConfiguration();

            Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            var wallJoinManager = new WallJoinsManager(_commandData);

            while (reference != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(reference, out wall, out point);

                // A non-wall pick and a pick without a point both end the loop, one through break
                // and the other through return.
                if (wall == null)
                    break;

                if (point == null)
                    return;

                // The wall end is chosen from where along the wall the pick landed, not from the
                // order of the selection.
                WallEndType wet = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                // The gap goes in as a distance in feet, taken from the configuration.
                wallJoinManager.ClickOnWallShorthen(wall, wet, config.GapDistanceInFeet);

                reference = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// This works like StartShorten but calls ClickOnWallLengthen for each picked wall end.
        /// </summary>
        public void StartLengthen()
        {
            Reference reference = null;

            reference = GetWallEndFromSelection();

            var config = WallJoinsConfiguration.GetConfiguration();

            Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            var wallJoinManager = new WallJoinsManager(_commandData);

            while (reference != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(reference, out wall, out point);

                if (wall == null)
                    break;

                if (point == null)
                    return;

                WallEndType wet = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                wallJoinManager.ClickOnWallLengthen(wall, wet, config.GapDistanceInFeet);

                reference = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// Reverse needs no gap, so no configuration is read. Only the wall and the clicked end go
        /// to ClickOnWallReverse.
        /// </summary>
        public void StartReverse()
        {
            Reference reference = null;

            reference = GetWallEndFromSelection();

            Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            var wallJoinManager = new WallJoinsManager(_commandData);

            while (reference != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(reference, out wall, out point);

                if (wall == null)
                    break;

                if (point == null)
                    return;

                WallEndType wet = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                wallJoinManager.ClickOnWallReverse(wall, wet);

                reference = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// This is the only loop that wraps its edit in a transaction. Each click starts and
        /// commits its own transaction, so one pick's change is committed before the next prompt
        /// appears.
        /// </summary>
        public void StartChangeGap()
        {
            Reference reference = null;

            reference = GetWallEndFromSelection();

            var config = WallJoinsConfiguration.GetConfiguration();

            Transaction trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            var wallJoinManager = new WallJoinsManager(_commandData);

            while (reference != null)
            {
                Wall wall = null;
                XYZ point = null;
                GetWallAndPoint(reference, out wall, out point);

                if (wall == null)
                    break;

                if (point == null)
                    return;

                WallEndType wet = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                trans.Start();

                // The gap is applied to the whole picked wall, and the computed wall end is not
                // passed in.
                wallJoinManager.ChangeGapDistanceFromConfigClick(wall, config.GapDistanceInFeet);

                trans.Commit();
                reference = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// wall stays null when the element is not a Wall. point is read from the reference
        /// whatever the element turns out to be.
        /// </summary>
        private void GetWallAndPoint(Reference r, out Wall wall, out XYZ point)
        {
            wall = null;
            point = null;

            Element e = _commandData.Application.ActiveUIDocument.Document.GetElement(r);
            if (e != null && e is Wall)
                wall = e as Wall;

            point = r.GlobalPoint;
        }

        /// <summary>
        /// The prompt is limited to elements in the walls category, and its message comes from the
        /// localization key for selecting a wall end.
        /// </summary>
        private Reference GetWallEndFromSelection()
        {
            return
                SelectionUtils.PromptUserToSelectInModelReference(_commandData, ObjectType.Element,
                                                                  new Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false),
                                                                  Localization.GetString("messageSelectWallEnd"));
        }
    }
}
