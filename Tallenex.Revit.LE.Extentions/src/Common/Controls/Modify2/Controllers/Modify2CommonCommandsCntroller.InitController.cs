/*
 * Builds the browser grid's context menu for this controller. InitController lets the base
 * controller set up GridContextMenu first. It then creates each command's ToolStripMenuItem, gives
 * it a name, size and label, binds its Click event to a handler, and inserts it at a fixed
 * absolute index. The first eight commands are placed so that five base items stay between them,
 * and the rest follow one another from index 14 to 33. The item fields keep the created items
 * reachable after setup. The inserts must run in this order, since each index is only right for
 * the number of items already in the menu.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Form = System.Windows.Forms.Form;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Menu items are kept as fields so the click handlers, in other parts of this partial
        /// class, can reach them after InitController has inserted them into the grid's context
        /// menu.
        /// </summary>
        private ToolStripMenuItem menuItemInsertGravityPoint;
        /// <summary>
        /// After InitController this item sits at index 2, below the gravity point item and the
        /// first base item.
        /// </summary>
        private ToolStripMenuItem menuItemCalculateAreas;
        /// <summary>
        /// Ends at index 4, with the second base item between it and Calculate Areas.
        /// </summary>
        private ToolStripMenuItem menuItemSortMark;
      
        /// <summary>
        /// Placed at index 5, directly after Sort Mark with no base item between them.
        /// </summary>
        private ToolStripMenuItem menuItemChangeValue;
        /// <summary>
        /// With the next field, forms the pair at indexes 7 and 8, below the third base item.
        /// </summary>
        private ToolStripMenuItem menuItemReplaceType;
        private ToolStripMenuItem menuItemChangeType;

        /// <summary>
        /// The allow and disallow items take indexes 10 and 11, right after the fourth base item.
        /// </summary>
        private ToolStripMenuItem menuItemAllowWallJoinsAtEnd;
        private ToolStripMenuItem menuItemDisallowWallJoinsAtEnd;

        /// <summary>
        /// These three take indexes 13 to 15, after the fifth base item; from here on no base item
        /// is placed between the commands.
        /// </summary>
        private ToolStripMenuItem menuItemWriteHandFlipOrientation;
        private ToolStripMenuItem menuItemCalculateOrientation;
        private ToolStripMenuItem menuItemSetSwingDirection;

        /// <summary>
        /// Explode Walls ends at 16 and Copy Host Element Mark at 17, the start of the run without
        /// gaps.
        /// </summary>
        private ToolStripMenuItem menuItemExplodeWall;
        private ToolStripMenuItem menuItemCopyHostElementMark;





        /// <summary>
        /// The Start, plain and End items land at indexes 28, 29 and 30, each with its own handler.
        /// </summary>
        private ToolStripMenuItem menuItemSetFramingLocationMarkStart;
        private ToolStripMenuItem menuItemSetFramingLocationMark;
        private ToolStripMenuItem menuItemSetFramingLocationMarkEnd;

        /// <summary>
        /// The last inserted items, at indexes 31 to 33; any base items past the fifth are pushed
        /// below them.
        /// </summary>
        private ToolStripMenuItem ReplaceWindow;
        private ToolStripMenuItem ReplaceDoor;
        private ToolStripMenuItem ReplaceCurtainWall;

        /// <summary>
        /// Runs the base setup first, so that GridContextMenu exists and already holds the base
        /// items before these are inserted at fixed positions.
        /// </summary>
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // Must stay first: every Insert below indexes into the menu the base controller
            // builds.
            base.InitController(ref elementBrowser);

            //
            // menuItemInsertGravityPoint
            //
            menuItemInsertGravityPoint = new ToolStripMenuItem();
            // Name is the key that string lookups on the item collection, such as Find or the
            // string indexer, match against; the user never sees it.
            menuItemInsertGravityPoint.Name = "menuItemInsertGravityPoint";
            // Same 203 by 22 size as every item created in this method.
            menuItemInsertGravityPoint.Size = new System.Drawing.Size(203, 22);
            // Text is the label the user sees in the context menu.
            menuItemInsertGravityPoint.Text = "Insert Gravity Point";
            // The handler runs when the user picks this entry from the grid's context menu.
            menuItemInsertGravityPoint.Click += new EventHandler(menuItemInsertGravityPoint_Click);
            // Index 0 puts this item at the very top, ahead of the base controller's items; later
            // inserts at low indexes shift it and the base items down.
            GridContextMenu.Items.Insert(0, menuItemInsertGravityPoint);
            

            //
            // menuItemCalculateAreas
            //
            menuItemCalculateAreas = new ToolStripMenuItem();
            menuItemCalculateAreas.Name = "menuItemCalculateAreas";
            menuItemCalculateAreas.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateAreas.Text = "Calculate Areas";
            // Before this call the menu holds the gravity point item at 0 and the base items from
            // 1, so index 2 leaves the first base item at 1 and needs at least one base item.
            menuItemCalculateAreas.Click += new EventHandler(menuItemCalculateAreas_ClickTask);
            // Insert positions are absolute, so each index depends on how many items sit before it
            // at that moment; indexes 1, 3, 6, 9 and 12 are skipped and leave base items between
            // these commands.
            GridContextMenu.Items.Insert(2, menuItemCalculateAreas);

            //
            // menuItemSortMark
            //
            menuItemSortMark = new ToolStripMenuItem();
            menuItemSortMark.Name = "menuItemSortMark";
            menuItemSortMark.Size = new System.Drawing.Size(203, 22);
            menuItemSortMark.Text = "Sort Mark";
            menuItemSortMark.Click += new EventHandler(menuItemSortMark_ClickTask);
            // Trace: gravity point 0, base item 1, Calculate Areas 2, base item 3, so index 4 puts
            // Sort Mark after the second base item and needs at least two base items.
            GridContextMenu.Items.Insert(4, menuItemSortMark);

            //
            // menuItemChangeValue
            //
            menuItemChangeValue = new ToolStripMenuItem();
            menuItemChangeValue.Name = "menuItemChangeValue";
            menuItemChangeValue.Size = new System.Drawing.Size(203, 22);
            menuItemChangeValue.Text = "Change Value";
            menuItemChangeValue.Click += new EventHandler(menuItemChangeValue_ClickTask);
            // Index 5 is the slot right after Sort Mark, so the two items sit together with no
            // base item between them.
            GridContextMenu.Items.Insert(5, menuItemChangeValue);

            //
            // menuItemReplaceType
            //
            menuItemReplaceType = new ToolStripMenuItem();
            // Every item repeats the same pattern: create, set Name, Size and Text, bind Click,
            // then insert.
            menuItemReplaceType.Name = "menuItemReplaceType";
            menuItemReplaceType.Size = new System.Drawing.Size(203, 22);
            menuItemReplaceType.Text = "Replace Type";
            menuItemReplaceType.Click += new EventHandler(menuItemReplaceType_Click);
            // Adding or removing an item above this point moves every later item by one place, so
            // the later indexes must be shifted to keep the same order.
            GridContextMenu.Items.Insert(7, menuItemReplaceType);

            //
            // menuItemChangeType
            //
            menuItemChangeType = new ToolStripMenuItem();
            // This item shares its Name with menuItemReplaceType, so a lookup of the menu items by
            // name finds whichever of the two comes first.
            menuItemChangeType.Name = "menuItemReplaceType";
            menuItemChangeType.Size = new System.Drawing.Size(203, 22);
            // The label reads Select Type, and the click goes to a different handler than Replace
            // Type's, even though both items share one Name.
            menuItemChangeType.Text = "Select Type";
            menuItemChangeType.Click += new EventHandler(menuItemChangeType_ClickTask);
            // Index 8 is directly after Replace Type at 7, with the third base item left at 6.
            GridContextMenu.Items.Insert(8, menuItemChangeType);
            
            //
            // menuItemAllowWallJoinsAtEnd
            //
            menuItemAllowWallJoinsAtEnd = new ToolStripMenuItem();
            menuItemAllowWallJoinsAtEnd.Name = "menuItemAllowWallJoinsAtEnd";
            menuItemAllowWallJoinsAtEnd.Size = new System.Drawing.Size(203, 22);
            // The label says Walls Joins, so code that matches items by Text must use this exact
            // string.
            menuItemAllowWallJoinsAtEnd.Text = "Allow Walls Joins At End";
            menuItemAllowWallJoinsAtEnd.Click += new EventHandler(menuItemAllowWallJoinsAtEnd_Click);
            // Insert throws ArgumentOutOfRangeException if the index is larger than the current
            // item count, so the base menu must already hold enough items for index 10 and above.
            GridContextMenu.Items.Insert(10, menuItemAllowWallJoinsAtEnd);

            //
            // menuItemDisallowWallJoinsAtEnd
            //
            menuItemDisallowWallJoinsAtEnd = new ToolStripMenuItem();
            menuItemDisallowWallJoinsAtEnd.Name = "menuItemDisallowWallJoinsAtEnd";
            menuItemDisallowWallJoinsAtEnd.Size = new System.Drawing.Size(203, 22);
            menuItemDisallowWallJoinsAtEnd.Text = "Disallow Walls Joins At End";
            menuItemDisallowWallJoinsAtEnd.Click += new EventHandler(menuItemDisallowWallJoinsAtEnd_ClickTask);
            // Index 11 keeps Disallow directly after Allow, both after the fourth base item at 9.
            GridContextMenu.Items.Insert(11, menuItemDisallowWallJoinsAtEnd);

            //
            // menuItemWriteHandFlipOrientation
            //
            menuItemWriteHandFlipOrientation = new ToolStripMenuItem();
            menuItemWriteHandFlipOrientation.Name = "menuItemWriteHandFlipOrientation";
            menuItemWriteHandFlipOrientation.Size = new System.Drawing.Size(203, 22);
            menuItemWriteHandFlipOrientation.Text = "Write Hand Flip Orientation";
            menuItemWriteHandFlipOrientation.Click += new EventHandler(menuItemWriteHandFlipOrientation_ClickTask);
            // Count check: eight items are already inserted here, so with N base items the menu
            // holds 8 + N items, and index 13 needs N of at least 5; the fifth base item stays at
            // 12.
            GridContextMenu.Items.Insert(13, menuItemWriteHandFlipOrientation);

            //
            // menuItemCalculateOrientation
            //
            menuItemCalculateOrientation = new ToolStripMenuItem();
            menuItemCalculateOrientation.Name = "menuItemCalculateOrientation";
            menuItemCalculateOrientation.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateOrientation.Text = "Calculate Orientation";
            menuItemCalculateOrientation.Click += new EventHandler(menuItemCalculateOrientation_ClickTask);
            // At this point the count is 9 + N, so with exactly five base items this call appends
            // to the end; with more, the sixth base item and those after it move down.
            GridContextMenu.Items.Insert(14, menuItemCalculateOrientation);

            //
            // menuItemSetSwingDirection
            //
            menuItemSetSwingDirection = new ToolStripMenuItem();
            menuItemSetSwingDirection.Name = "menuItemSetSwingDirection";
            menuItemSetSwingDirection.Size = new System.Drawing.Size(203, 22);
            menuItemSetSwingDirection.Text = "Set Swing Direction";
            menuItemSetSwingDirection.Click += new EventHandler(menuItemSetSwingDirection_ClickTask);
            // Each insert from here on also pushes any base items past the fifth one place further
            // down.
            GridContextMenu.Items.Insert(15, menuItemSetSwingDirection);

            //
            // menuItemExplodeWall
            //
            menuItemExplodeWall = new ToolStripMenuItem();
            menuItemExplodeWall.Name = "menuItemExplodeWall";
            menuItemExplodeWall.Size = new System.Drawing.Size(203, 22);
            menuItemExplodeWall.Text = "Explode Walls";
            menuItemExplodeWall.Click += new EventHandler(menuItemExplodeWall_ClickTask);
            // Explode Walls lands at 16, right after Set Swing Direction.
            GridContextMenu.Items.Insert(16, menuItemExplodeWall);

            //
            // menuItemCopyHostElementMark
            //
            menuItemCopyHostElementMark = new ToolStripMenuItem();
            menuItemCopyHostElementMark.Name = "menuItemCopyHostElementMark";
            menuItemCopyHostElementMark.Size = new System.Drawing.Size(203, 22);
            menuItemCopyHostElementMark.Text = "Copy Host Element Mark";
            menuItemCopyHostElementMark.Click += new EventHandler(menuItemCopyHostElementMark_ClickTask);
            // From here on the indexes run without gaps from 17 to 33, so each new item lands
            // directly after the one inserted before it.
            GridContextMenu.Items.Insert(17, menuItemCopyHostElementMark);

            ///
            /// Elevations to model
            ///
            {
                // The braces only group related items into a block; they do not change scope for
                // the fields.
                menuItemCalculateElevationsProjectTop = new ToolStripMenuItem();
                menuItemCalculateElevationsProjectTop.Name = "menuItemCalculateElevationsProjectTop";
                // Name matches the field name, as for most items, so a lookup by that string finds
                // this item.
                menuItemCalculateElevationsProjectTop.Size = new System.Drawing.Size(203, 22);
                // Project elevations come first and shared elevations second, each with Top before
                // Bottom; the handler chosen decides which reference and which end is written.
                menuItemCalculateElevationsProjectTop.Text = "Calculate Elevation Project To Model: Top";
                menuItemCalculateElevationsProjectTop.Click += new EventHandler(menuItemCalculateElevationsProjectTop_ClickTask);
                // Index 18 continues the run directly after Copy Host Element Mark at 17.
                GridContextMenu.Items.Insert(18, menuItemCalculateElevationsProjectTop);

                menuItemCalculateElevationsProjectBottom = new ToolStripMenuItem();
                menuItemCalculateElevationsProjectBottom.Name = "menuItemCalculateElevationsProjectBottom";
                menuItemCalculateElevationsProjectBottom.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateElevationsProjectBottom.Text = "Calculate Elevation Project To Model: Bottom";
                menuItemCalculateElevationsProjectBottom.Click += new EventHandler(menuItemCalculateElevationsProjectBottom_ClickTask);
                // Bottom follows Top at 19, so the project pair fills 18 and 19.
                GridContextMenu.Items.Insert(19, menuItemCalculateElevationsProjectBottom);



                menuItemCalculateElevationsSharedTop = new ToolStripMenuItem();
                menuItemCalculateElevationsSharedTop.Name = "menuItemCalculateElevationsSharedTop";
                menuItemCalculateElevationsSharedTop.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateElevationsSharedTop.Text = "Calculate Elevation Shared: Top";
                menuItemCalculateElevationsSharedTop.Click += new EventHandler(menuItemCalculateElevationsSharedTop_ClickTask);
                // The shared pair takes 20 and 21, and its label omits To Model, unlike the
                // project pair above.
                GridContextMenu.Items.Insert(20, menuItemCalculateElevationsSharedTop);

                menuItemCalculateElevationsSharedBottom = new ToolStripMenuItem();
                menuItemCalculateElevationsSharedBottom.Name = "menuItemCalculateElevationsSharedBottom";
                menuItemCalculateElevationsSharedBottom.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateElevationsSharedBottom.Text = "Calculate Elevation Shared: Bottom";
                menuItemCalculateElevationsSharedBottom.Click += new EventHandler(menuItemCalculateElevationsSharedBottom_ClickTask);
                // Last of the elevation block; the coordinate blocks continue at 22.
                GridContextMenu.Items.Insert(21, menuItemCalculateElevationsSharedBottom);
            }

            ///
            /// Calculate Coordinates to shared parameters
            ///
            {
                // Each group has three items, for the start point, middle point and end point of
                // an element, and is bound to its own handler.
                menuItemCalculateCoordinatesSharedByStartPoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesSharedByStartPoint.Name = "menuItemCalculateCoordinatesSharedByStartPoint";
                menuItemCalculateCoordinatesSharedByStartPoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesSharedByStartPoint.Text = "Calculate Coordinates Shared: By StartPoint";
                menuItemCalculateCoordinatesSharedByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByStartPoint_ClickTask);
                // Shared coordinates fill 22 to 24 in start, middle, end order.
                GridContextMenu.Items.Insert(22, menuItemCalculateCoordinatesSharedByStartPoint);

                menuItemCalculateCoordinatesSharedByMiddlePoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesSharedByMiddlePoint.Name = "menuItemCalculateCoordinatesSharedByMiddlePoint";
                menuItemCalculateCoordinatesSharedByMiddlePoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesSharedByMiddlePoint.Text = "Calculate Coordinates Shared: By MiddlePoint";
                menuItemCalculateCoordinatesSharedByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask);
                // The middle point sits between start and end, so the menu reads in point order.
                GridContextMenu.Items.Insert(23, menuItemCalculateCoordinatesSharedByMiddlePoint);

                menuItemCalculateCoordinatesSharedByEndPoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesSharedByEndPoint.Name = "menuItemCalculateCoordinatesSharedByEndPoint";
                menuItemCalculateCoordinatesSharedByEndPoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesSharedByEndPoint.Text = "Calculate Coordinates Shared: By EndPoint";
                menuItemCalculateCoordinatesSharedByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByEndPoint_ClickTask);
                GridContextMenu.Items.Insert(24, menuItemCalculateCoordinatesSharedByEndPoint);
            }

            ///
            /// Calculate Coordinates to Project parameters
            ///
            {
                // Same three-point layout as the shared block, but the labels and handlers are for
                // project coordinates.
                menuItemCalculateCoordinatesProjectByStartPoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesProjectByStartPoint.Name = "menuItemCalculateCoordinatesProjectByStartPoint";
                menuItemCalculateCoordinatesProjectByStartPoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesProjectByStartPoint.Text = "Calculate Coordinates Project: By StartPoint";
                menuItemCalculateCoordinatesProjectByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByStartPoint_ClickTask);
                // Project coordinates fill 25 to 27, directly after the shared block.
                GridContextMenu.Items.Insert(25, menuItemCalculateCoordinatesProjectByStartPoint);

                menuItemCalculateCoordinatesProjectByMiddlePoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesProjectByMiddlePoint.Name = "menuItemCalculateCoordinatesProjectByMiddlePoint";
                menuItemCalculateCoordinatesProjectByMiddlePoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesProjectByMiddlePoint.Text = "Calculate Coordinates Project: By MiddlePoint";
                menuItemCalculateCoordinatesProjectByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask);
                GridContextMenu.Items.Insert(26, menuItemCalculateCoordinatesProjectByMiddlePoint);

                menuItemCalculateCoordinatesProjectByEndPoint = new ToolStripMenuItem();
                menuItemCalculateCoordinatesProjectByEndPoint.Name = "menuItemCalculateCoordinatesProjectByEndPoint";
                menuItemCalculateCoordinatesProjectByEndPoint.Size = new System.Drawing.Size(203, 22);
                menuItemCalculateCoordinatesProjectByEndPoint.Text = "Calculate Coordinates Project: By EndPoint";
                menuItemCalculateCoordinatesProjectByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByEndPoint_ClickTask);
                // The end point is the last coordinate item, at 27.
                GridContextMenu.Items.Insert(27, menuItemCalculateCoordinatesProjectByEndPoint);
            }


            ///
            /// Banatlash: Set FramingLocationMark
            ///
            {
                menuItemSetFramingLocationMarkStart = new ToolStripMenuItem();
                menuItemSetFramingLocationMarkStart.Name = "menuItemSetFramingLocationMarkStart";
                menuItemSetFramingLocationMarkStart.Size = new System.Drawing.Size(203, 22);
                // The label starts with Banatlash as shown, while Name keeps only the field name.
                menuItemSetFramingLocationMarkStart.Text = "Banatlash: Set FramingLocationMark Start";
                menuItemSetFramingLocationMarkStart.Click += new EventHandler(menuItemSetFramingLocationMarkStart_ClickTask);
                // The three framing mark items take 28 to 30: Start, then the plain one, then End.
                GridContextMenu.Items.Insert(28, menuItemSetFramingLocationMarkStart);

                menuItemSetFramingLocationMark = new ToolStripMenuItem();
                menuItemSetFramingLocationMark.Name = "menuItemSetFramingLocationMark";
                menuItemSetFramingLocationMark.Size = new System.Drawing.Size(203, 22);
                menuItemSetFramingLocationMark.Text = "Banatlash: Set FramingLocationMark";
                menuItemSetFramingLocationMark.Click += new EventHandler(menuItemSetFramingLocationMark_ClickTask);
                GridContextMenu.Items.Insert(29, menuItemSetFramingLocationMark);

                menuItemSetFramingLocationMarkEnd = new ToolStripMenuItem();
                menuItemSetFramingLocationMarkEnd.Name = "menuItemSetFramingLocationMarkEnd";
                menuItemSetFramingLocationMarkEnd.Size = new System.Drawing.Size(203, 22);
                menuItemSetFramingLocationMarkEnd.Text = "Banatlash: Set FramingLocationMark End";
                menuItemSetFramingLocationMarkEnd.Click += new EventHandler(menuItemSetFramingLocationMarkEnd_ClickTask);
                // The End item sits at 30, and the replace items follow from 31.
                GridContextMenu.Items.Insert(30, menuItemSetFramingLocationMarkEnd);
            }



            //
            // Replace Window, Doors, CurtainWalls
            //
            ReplaceWindow = new ToolStripMenuItem();
            // Unlike the other items, Name here holds the display text with spaces, so any code
            // looking these items up by name has to use these strings.
            ReplaceWindow.Name = "Replace Window";
            ReplaceWindow.Size = new System.Drawing.Size(203, 22);
            ReplaceWindow.Text = "Replace Window";
            ReplaceWindow.Click += new EventHandler(ReplaceWindowClickTask);
            // Replace Window goes to 31, the first of the three replace items.
            GridContextMenu.Items.Insert(31, ReplaceWindow);

            ReplaceDoor = new ToolStripMenuItem();
            ReplaceDoor.Name = "Replace Door";
            ReplaceDoor.Size = new System.Drawing.Size(203, 22);
            ReplaceDoor.Text = "Replace Door";
            ReplaceDoor.Click += new EventHandler(ReplaceDoorClickTask);
            // Replace Door goes to 32, between the window and curtain wall items.
            GridContextMenu.Items.Insert(32, ReplaceDoor);

            ReplaceCurtainWall = new ToolStripMenuItem();
            ReplaceCurtainWall.Name = "Replace Curtain Wall";
            ReplaceCurtainWall.Size = new System.Drawing.Size(203, 22);
            ReplaceCurtainWall.Text = "Replace Curtain Wall";
            // Bound like the others; its handler takes the standard sender and EventArgs pair that
            // EventHandler requires.
            ReplaceCurtainWall.Click += new EventHandler(ReplaceCurtainWallClickTask);
            // Index 33 is the last fixed position, and 29 items have now been inserted, so the
            // menu holds 29 + N items, with any base items past the fifth at 34 and beyond.
            GridContextMenu.Items.Insert(33, ReplaceCurtainWall);


        }
    }
}
