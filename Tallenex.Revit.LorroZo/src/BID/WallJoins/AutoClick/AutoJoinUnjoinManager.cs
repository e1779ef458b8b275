/*
 * Runs repeated pick loops in the active Revit document. Each pick is resolved to a wall and the
 * point that was clicked, mapped to the nearer wall end, and passed to one WallJoinsManager
 * action: shorten, lengthen, reverse or change gap. Every loop prompts again after handling a
 * pick. A loop stops when the prompt gives no reference or the picked element is not a wall, and
 * the method returns if the pick has no point. The shorten, lengthen and change-gap loops read the
 * saved gap distance once, before the first pick. Of the four, only the change-gap loop runs its
 * edit inside the transaction it creates.
 */
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.BID.WallJoins.Configuration;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common.SelectionFilter;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Text;

namespace Tallenex.Revit.LorroZo.BID.WallJoins.AutoClick
{
    public class AutoJoinUnjoinManager
    {
        /// <summary>
        /// Supplies the active UI document for element lookup, transactions and selection prompts,
        /// and is handed to each WallJoinsManager.
        /// </summary>
        private readonly ExternalCommandData _commandData;
        private readonly List<Wall> _selectedWalls;

        public AutoJoinUnjoinManager(ExternalCommandData commandData, List<Wall> selectedWalls)
        {
            _commandData = commandData;
            _selectedWalls = selectedWalls;
        }

        public void StartShorten()
        {
            Reference r = null;
            // The first prompt runs before the loop, so if it returns no reference the loop body
            // never runs.
            r = GetWallEndFromSelection();

            // The gap is read once here, so a configuration saved while the loop is running is not
            // seen until the next call.
            var configuration = WallJoinsConfiguration.GetConfiguration();
            var trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (r != null)
            {
                Wall selectedWall = null;
                XYZ clickPoint = null;
                GetWallAndPoint(r, out selectedWall, out clickPoint);

                // Leaves the loop when the picked element is not a wall, ending the command
                // quietly.
                if (selectedWall == null)
                    break;

                if (clickPoint == null)
                    return;

                // The end is chosen from where the wall was clicked, so the user picks the start
                // or the end by clicking near it.
                var endType = WallUtilities.GetWallEndFromClickedPoint(selectedWall, clickPoint);

                wallJoinsManager.ClickOnWallShorthen(selectedWall, endType, configuration.GapDistanceInFeet);

                // Prompts again, so the user can keep clicking walls until the prompt returns
                // null.
                r = GetWallEndFromSelection();
            }
        }

        public void StartLengthen()
        {
            Reference r = null;
            r = GetWallEndFromSelection();

            var configuration = WallJoinsConfiguration.GetConfiguration();
            var trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (r != null)
            {
                Wall selectedWall = null;
                XYZ clickPoint = null;
                GetWallAndPoint(r, out selectedWall, out clickPoint);

                if (selectedWall == null)
                    break;

                if (clickPoint == null)
                    return;

                var endType = WallUtilities.GetWallEndFromClickedPoint(selectedWall, clickPoint);

                wallJoinsManager.ClickOnWallLengthen(selectedWall, endType, configuration.GapDistanceInFeet);

                r = GetWallEndFromSelection();
            }
        }

        public void StartReverse()
        {
            Reference r = null;
            r = GetWallEndFromSelection();

            var trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");

            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (r != null)
            {
                Wall selectedWall = null;
                XYZ clickPoint = null;
                GetWallAndPoint(r, out selectedWall, out clickPoint);

                if (selectedWall == null)
                    break;

                if (clickPoint == null)
                    return;

                var endType = WallUtilities.GetWallEndFromClickedPoint(selectedWall, clickPoint);

                // Reversing needs only the wall and its end, so this loop does not read the
                // configuration.
                wallJoinsManager.ClickOnWallReverse(selectedWall, endType);

                r = GetWallEndFromSelection();
            }
        }

        public void StartChangeGap()
        {
            Reference r = null;
            r = GetWallEndFromSelection();

            var configuration = WallJoinsConfiguration.GetConfiguration();

            var trans = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            WallJoinsManager wallJoinsManager = new WallJoinsManager(_commandData);

            while (r != null)
            {
                Wall selectedWall = null;
                XYZ clickPoint = null;
                GetWallAndPoint(r, out selectedWall, out clickPoint);

                if (selectedWall == null)
                    break;

                if (clickPoint == null)
                    return;

                var endType = WallUtilities.GetWallEndFromClickedPoint(selectedWall, clickPoint);

                // Each pick is committed on its own, so every gap change is a separate
                // transaction.
                trans.Start();
                wallJoinsManager.ChangeGapDistanceFromConfigClick(selectedWall, configuration.GapDistanceInFeet);
                trans.Commit();

                r = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// The wall is left null when the reference does not resolve to a Wall, but the point is
        /// always taken from the reference's GlobalPoint.
        /// </summary>
        private void GetWallAndPoint(Reference r, out Wall wall, out XYZ point)
        {
            wall = null;
            point = null;

            var element = _commandData.Application.ActiveUIDocument.Document.GetElement(r);

            if (element != null && element is Wall)
            {
                var w = element as Wall;
                wall = w;
            }

            point = r.GlobalPoint;
        }

        private Reference GetWallEndFromSelection()
        {
            // The prompt accepts only elements in the walls category and shows the localized
            // "select wall end" message.
            return Utilities.SelectionUtils.PromptUserToSelectInModelReference(_commandData, ObjectType.Element, new ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWallEnd"));
        }
    }
}
