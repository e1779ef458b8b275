/*
 * Lays out an assembly's views on its sheet by copying the arrangement of a configured template
 * sheet, and hides view markers across the assembly's detail views. ApplySheetTemplate resolves
 * the template and target sheets and copies each template view's scale and detail level onto the
 * matching assembly view. It then calls CreateUpdateViewsOnSheet, which places the top elevation
 * first, records its left edge, and then adds or moves every other matched view and schedule.
 * Views are matched between the two sheets by AssemblyViewType, and positions carry over by
 * aligning bounding-box top-left corners, shifted by the offset between the two sheets'
 * title-block corners. HideViewsInAllAssemblyViews uses a trial delete to find the marker elements
 * tied to each detail view, then hides the combined set in every configured detail view.
 */
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Sheet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Autodesk.Revit.DB;
    using Migrate2013.SheetDimensionManager.WorkShop;

    /// <summary>
    /// Represents the sheet manager.
    /// </summary>
    public static class SheetManager
    {
        /// <summary>
        /// Applies the sheet template.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="assViews">The ass views.</param>
        /// <param name="assemblyConfig">The assembly config.</param>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no matter" )]
        public static void ApplySheetTemplate( AssemblyInstance assembly, List<View> assViews,
            AssemblyViewConfig assemblyConfig )
        {
            // Any exception in this block ends the method silently, so a failure partway through
            // leaves behind whatever scales, detail levels or placements were already applied.
            try
            {
                // The template sheet comes from the document's sheet template configuration, not
                // from the assembly.
                var sheetTemplateId = SheetTemplateConfigItem.GetConfig( assembly.Document )
                    .GetTemplate( assembly.Document )
                    .Id;

                // If the element is not a ViewSheet the cast yields null, and the null check below
                // skips all further work.
                var templateSheet = ElementInfoCS.GetElement( assembly.Document, sheetTemplateId ) as ViewSheet;

                // The target is the first assembly view whose configured type is Sheet; if no view
                // has that type, nothing is placed.
                var targetSheet = assViews.Find( x =>
                            AssemblyViewConfigItem.GetViewType( x ) == AssemblyViewType.Sheet ) as
                        ViewSheet;

                if (targetSheet != null && templateSheet != null)
                {
                    var templateSheetViews = SheetUtilities.GetViewsOnSheet( templateSheet );

                    if (templateSheetViews != null)
                    {
                        // Stays 0 when the assembly has no top elevation or its dimensions cannot
                        // be read; it is then passed to layout as the reference sheeting offset.
                        var detailTopDeltaY = 0.0;

                        try
                        {
                            // This searches the assembly's own views, not the template sheet, so
                            // the reference offset is the SheetingOffset of the assembly's top
                            // elevation.
                            var templateTopDetailView =
                                assViews.Find( x =>
                                            AssemblyViewConfigItem.GetViewType( x ) ==
                                            AssemblyViewType.ElevationTop );
                            if (templateTopDetailView != null)
                            {
                                var viewConfiguration =
                                    ViewDimensions.GetViewDimensions( templateTopDetailView );
                                detailTopDeltaY = viewConfiguration.SheetingOffset;

                                var viewSheets =
                                    SheetUtilities.GetViewsOnSheet( targetSheet );
                            }
                        }
                        catch
                        {
                            // no matter if cannot put top view first 
                        }


                        var sheetingViews = new List<View>();
                        if (templateSheetViews != null)
                        {
                            // Only template views with a valid assembly type take part; each is
                            // paired with the first assembly view of the same type.
                            foreach (var tempViewOnSheet in templateSheetViews)
                            {
                                var projViewType =
                                    AssemblyViewConfigItem.GetViewType( tempViewOnSheet );
                                if (projViewType !=
                                        AssemblyViewType.Invalid)
                                {
                                    var assView =
                                        assViews.Find( x => AssemblyViewConfigItem.GetViewType( x ) == projViewType );
                                    if (assView != null)
                                    {
                                        sheetingViews.Add( assView );
                                        // Scale is set before layout because the placement code
                                        // measures each viewport's box after placing it, so the
                                        // measured size must already reflect the template scale.
                                        assView.SetViewScale( tempViewOnSheet.Scale );
                                        AssemblyViewConfigItem.CopyDetailLevel( assView, tempViewOnSheet );
                                    }
                                }
                            }
                        }

                        // Layout runs last; each view's scale and detail level are set from its
                        // template counterpart before it is placed.
                        CreateUpdateViewsOnSheet( assembly, assViews, templateSheet, targetSheet, templateSheetViews,
                            detailTopDeltaY );
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creatus the update views on sheet.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="assViews">The ass views.</param>
        /// <param name="templateSheet">The template sheet.</param>
        /// <param name="newSheet">The new sheet.</param>
        /// <param name="templateSheetViews">The template sheet views.</param>
        /// <param name="topSheetingOffset">The top sheeting offset.</param>
        private static void CreateUpdateViewsOnSheet( AssemblyInstance assembly, List<View> assViews,
            ViewSheet templateSheet,
            ViewSheet newSheet, List<View> templateSheetViews, double topSheetingOffset )
        {
            // This snapshot of the views already on the target sheet decides, per type, whether
            // CreatuUpdateView moves an existing viewport or adds a new one.
            var sheetViews = SheetUtilities.GetViewsOnSheet( newSheet );

            // The top elevation on the template sheet is the reference for aligning other views
            // horizontally.
            var topViewOnTemplateSheet =
                templateSheetViews.Find(
                    x => AssemblyViewConfigItem.GetViewType( x ) == AssemblyViewType.ElevationTop );

            BoundingBoxXYZ topViewBoundingBox = null;
            if (topViewOnTemplateSheet != null)
            {
                // The top view's box, without its label, is kept for IsPushNeeded; it stays null
                // when the template has no top elevation, and IsPushNeeded then returns false for
                // every view.
                var viewPort = SheetUtilities.GetViewport( topViewOnTemplateSheet, templateSheet );
                topViewBoundingBox = SheetUtilities.GetBoundingBoxWithoutLabel( viewPort, templateSheet );
                var center = topViewBoundingBox.GetBoundingBoxMidPoint();
            }

            // The offset from the template title block's top-left corner to the new sheet's; it is
            // added to every template position to map it onto the new sheet.
            var deltaBetweenTopLefts = GetDeltaBetweenTopLefts( newSheet, templateSheet );

            // Starts at 20 and keeps that value if the title block or its parameter cannot be
            // read.
            var titleBlockScale = 20;
            try
            {
                titleBlockScale =
                    SheetUtilities.GetTitleBlockInstance( newSheet ).GetParameterValueAsInteger(
                        BuiltInParameter.SHEET_SCALE, titleBlockScale );
                SheetUtilities.GetTitleBlockInstance( newSheet ).GetParameterValueAsInteger(
                    BuiltInParameter.VIEW_SCALE, titleBlockScale );
            }
            catch
            {
            }

            // -999 marks that no top view has been placed yet; CreatuUpdateView ignores topX while
            // it still holds this value.
            var topX = -999.0; // max value cannot achieve normally

            // first calculation
            if (topViewOnTemplateSheet != null)
            {
                try
                {
                    // The top elevation is placed before any other view so that its final left
                    // edge is known when later views align to it.
                    var topAssView = assViews.Find( x =>
                            AssemblyViewConfigItem.GetViewType( x ) == AssemblyViewType.ElevationTop );
                    var view = CreatuUpdateView( templateSheet, newSheet, topSheetingOffset, sheetViews,
                        deltaBetweenTopLefts,
                        topViewOnTemplateSheet,
                        AssemblyViewType.ElevationTop, topAssView, topX, titleBlockScale );
                    var viewTopLeft =
                        GetBoundingBoxTopLeft( SheetUtilities.GetBoundingBoxWithoutLabel( view, newSheet ) );
                    // U of the placed viewport's top-left corner, in new-sheet coordinates,
                    // becomes the left edge that later pushed views line up with.
                    topX = viewTopLeft.U;
                }
                catch
                {
                }
            }

            // Re-read after placing the top view so that the loop below finds it on the sheet and
            // updates it rather than adding a second viewport.
            sheetViews = SheetUtilities.GetViewsOnSheet( newSheet );

            // Each valid template view is processed in template order, the top elevation included,
            // so the top view goes through the update path a second time.
            foreach (var tempViewOnSheet in
                templateSheetViews.Where(
                    currentView =>
                        AssemblyViewConfigItem.GetViewType( currentView ) != AssemblyViewType.Invalid ))
            {
                var projViewType =
                    AssemblyViewConfigItem.GetViewType( tempViewOnSheet );
                if (projViewType !=
                        AssemblyViewType.Invalid)
                {
                    var neededViewOnSheet =
                        assViews.Find( x => AssemblyViewConfigItem.GetViewType( x ) == projViewType );
                    if (neededViewOnSheet != null)
                    {
                        // A view is pushed when it sits vertically in line with the top view on
                        // the template; pushed views take the top view's left edge as their own.
                        var push = IsPushNeeded( tempViewOnSheet, templateSheet, topViewBoundingBox );
                        CreatuUpdateView( templateSheet, newSheet, topSheetingOffset, sheetViews,
                            deltaBetweenTopLefts,
                            tempViewOnSheet,
                            projViewType, neededViewOnSheet, topX, titleBlockScale, push );
                    }
                }
            }

            // Schedules
            var templateSchedules = SheetUtilities.GetScheduleViewsOnSheet( templateSheet );
            // Schedules are placed as schedule instances rather than viewports, so they are
            // handled separately from the view loop.
            if (templateSchedules != null)
            {
                foreach (var templateSchedule in templateSchedules)
                {
                    if (templateSchedule != null)
                    {
                        // find template view
                        var view =
                            ElementInfoCS.GetElement( assembly.Document, templateSchedule.ScheduleId ) as ViewSchedule;

                        // The assembly schedule is matched to the template schedule by configured
                        // view type; without a match the template schedule is skipped.
                        var sheetingView =
                            assViews.Find( x =>
                                        AssemblyViewConfigItem.GetViewType( x ) ==
                                        AssemblyViewConfigItem.GetViewType( view ) );


                        if (sheetingView != null)
                        {
                            ScheduleSheetInstance neededScheduleView = null;
                            // exist?
                            try
                            {
                                // Looks for a schedule instance of the same type already on the
                                // new sheet; if the lookup throws, the result stays null and a new
                                // instance is created.
                                var viewSheets =
                                    SheetUtilities.GetScheduleViewsOnSheet( newSheet );
                                neededScheduleView =
                                    viewSheets.Find( x =>
                                                AssemblyViewConfigItem.GetViewType(
                                                    ElementInfoCS.GetElement( assembly.Document, x.ScheduleId ) as View ) ==
                                                AssemblyViewConfigItem.GetViewType( view ) );
                            }
                            catch
                            {
                            }

                            if (neededScheduleView == null)
                            {
                                var viewBox = templateSchedule.get_BoundingBox( templateSheet );
                                var viewLocationTopLeft = GetBoundingBoxTopLeft( viewBox );
                                var viewLocationCenter = GetBoundingBoxCenter( viewBox );
                                var deltaX = GetDeltaX( viewLocationCenter, viewLocationTopLeft );

                                // The placement point is the template schedule's top-left corner
                                // shifted by the title-block offset.
                                viewLocationCenter = viewLocationTopLeft + deltaBetweenTopLefts;

                                ScheduleSheetInstance.Create( assembly.Document, newSheet.Id, sheetingView.Id,
                                    new XYZ( viewLocationCenter.U, viewLocationCenter.V, 0 ) );
                            }
                            else
                            {
                                var templateSchedulePos = templateSchedule.get_BoundingBox( templateSheet );
                                var templateScheduleTopLeft = GetBoundingBoxTopLeft( templateSchedulePos );

                                var neededScheduleTopLeft =
                                    GetBoundingBoxTopLeft( neededScheduleView.get_BoundingBox( newSheet ) );

                                // Moving by template top-left minus current top-left plus the
                                // sheet offset puts the top-left at template top-left plus offset;
                                // with template (1,2), current (3,5) and offset (0.5,0), the move
                                // is (-1.5,-3) and the corner lands at (1.5,2).
                                var diff = GetDeltaX( templateScheduleTopLeft, neededScheduleTopLeft ) +
                                           deltaBetweenTopLefts;

                                neededScheduleView.MoveElement( new XYZ( diff.U, diff.V, 0 ), assemblyViews: false );
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Creatus the update view.
        /// </summary>
        /// <param name="templateSheet">The template sheet.</param>
        /// <param name="newSheet">The new sheet.</param>
        /// <param name="topSheetingOffset">The top sheeting offset.</param>
        /// <param name="sheetViews">The sheet views.</param>
        /// <param name="deltaBetweenTopLefts">The delta between top lefts.</param>
        /// <param name="viewOnTemplateSheet">The view on template sheet.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="neededViewOnSheet">The needed view on sheet.</param>
        /// <param name="topX">The top X.</param>
        /// <param name="titleBlockScale">The title block scale.</param>
        /// <param name="useTopViewLeftCornerX">if set to <c>true</c> [use top view left corner X].</param>
        /// <returns>Element.</returns>
        private static Element CreatuUpdateView( ViewSheet templateSheet, ViewSheet newSheet,
            double topSheetingOffset, List<View> sheetViews, UV deltaBetweenTopLefts,
            View viewOnTemplateSheet,
            AssemblyViewType viewType, View neededViewOnSheet, double topX, int titleBlockScale,
            bool useTopViewLeftCornerX = false )
        {
            // Schedule types are placed by CreateUpdateViewsOnSheet's schedule pass, so here they
            // return null without touching the sheet.
            if (viewType != AssemblyViewType.SchedulePartList && viewType != AssemblyViewType.ScheduleMaterialakeoff)
            {
                // Offsets are compared as magnitudes; the reference offset and the view's own
                // offset are both made non-negative.
                topSheetingOffset = Math.Abs( topSheetingOffset );
                // Non-null when a viewport of this type is already on the new sheet, which selects
                // the update path instead of adding.
                var sheetView = sheetViews.Find( x => AssemblyViewConfigItem.GetViewType( x ) == viewType );

                var viewOnSheet =
                    SheetUtilities.GetViewport( viewOnTemplateSheet, templateSheet );

                // The template viewport's box without its label is the source of the target
                // top-left corner.
                var viewLocation = SheetUtilities.GetBoundingBoxWithoutLabel( viewOnSheet, templateSheet );

                var additionalSheetingOffsetValue = 0.0;
                try
                {
                    // the delta between detail sheeting view and sheet
                    var viewConfiguration =
                        ViewDimensions.GetViewDimensions( neededViewOnSheet );
                    // For the top elevation this reads the same view the reference offset came
                    // from, so the two cancel unless one read failed; a failed read leaves 0.
                    additionalSheetingOffsetValue = Math.Abs( viewConfiguration.SheetingOffset );
                }
                catch
                {
                }

                var viewLocationTopLeft = GetBoundingBoxTopLeft( viewLocation );
                var viewLocationCenter = GetBoundingBoxCenter( viewLocation );
                var deltaX = GetDeltaX( viewLocationCenter, viewLocationTopLeft );
                // Adding center minus top-left to the top-left gives the center, so the view is
                // first added at the template box's center; with box X 0..2 and Y 0..4 that point
                // is (1,2).
                viewLocationTopLeft = viewLocationTopLeft + deltaX;

                // new view
                if (sheetView == null)
                {
                    // This first position is provisional; the viewport is measured and moved to
                    // its final place below.
                    ViewUtilities.AddView( newSheet, neededViewOnSheet, viewLocationTopLeft );

                    neededViewOnSheet.MoveElement( XYZ.Zero, assemblyViews: false );

                    var viewPort = SheetUtilities.GetViewport( neededViewOnSheet, newSheet );

                    // The viewport takes the template viewport's type and then its scale and label
                    // settings, so its box is measured with the template's appearance.
                    viewPort.ChangeTypeId( viewOnSheet.GetTypeId() );
                    CopyViewScale( viewPort, viewOnSheet );
                    neededViewOnSheet.MoveElement( XYZ.Zero, assemblyViews: false );

                    var viewPortPos = SheetUtilities.GetCenterPoint(
                        SheetUtilities.GetBoundingBoxWithoutLabel( viewPort, newSheet ) );
                    var posViewPort = GetBoundingBoxTopLeft(
                        SheetUtilities.GetBoundingBoxWithoutLabel( viewPort, newSheet ) );
                    // Center minus top-left of the new viewport, for example (0.1,-0.1) for a box
                    // 0.2 wide and 0.2 high; it turns a target top-left into the matching center.
                    var d0 = GetDeltaX( viewPortPos, posViewPort );
                    var deltaX1 = GetDeltaX( GetBoundingBoxTopLeft( viewLocation ), posViewPort );

                    // Top-left plus (template top-left minus top-left) is simply the template
                    // viewport's top-left corner.
                    var prevViewDelta = posViewPort + deltaX1;

                    var posPrevView = GetBoundingBoxTopLeft( viewLocation );
                    var prevViewCenter = posPrevView + d0;

                    // When pushed and the top view was placed, U is set so that adding the sheet
                    // offset back yields exactly topX, which lines the left edge up with the top
                    // view.
                    if (useTopViewLeftCornerX && topX != -999)
                        prevViewDelta = new UV( topX - deltaBetweenTopLefts.U, prevViewDelta.V );

                    // The difference of the offsets is divided by the view's scale; for example a
                    // reference of 12, a view offset of 4 and scale 8 shift the view by 1 along U.
                    var additionalSheetingOffset =
                        (topSheetingOffset - additionalSheetingOffsetValue) / neededViewOnSheet.Scale;

                    prevViewDelta = new UV( prevViewDelta.U + additionalSheetingOffset,
                        prevViewDelta.V );

                    // Target top-left plus half-size plus sheet offset is the wanted center; with
                    // template top-left (0.2,0.8), d0 (0.1,-0.1), offset (0.1,0) and current
                    // center (0.5,0.5), the move is (-0.1,0.2), putting the top-left at (0.3,0.8).
                    var tempDelta = prevViewDelta + d0 + deltaBetweenTopLefts;
                    viewPort.Location.Move( new XYZ( tempDelta.U - viewPortPos.U, tempDelta.V - viewPortPos.V, 0 ) );
                    return viewPort;
                }
                // The update path runs the same alignment on the existing viewport without adding
                // a view, so an existing view's size is kept while its top-left corner is
                // realigned.
                var sheetViewPort = SheetUtilities.GetViewport( sheetView, newSheet );

                sheetViewPort.ChangeTypeId( viewOnSheet.GetTypeId() );
                CopyViewScale( sheetViewPort, viewOnSheet );

                neededViewOnSheet.MoveElement( XYZ.Zero, assemblyViews: false );

                var sheetViewPortPos = SheetUtilities.GetCenterPoint(
                    SheetUtilities.GetBoundingBoxWithoutLabel( sheetViewPort, newSheet ) );
                var sheetPosViewPort = GetBoundingBoxTopLeft(
                    SheetUtilities.GetBoundingBoxWithoutLabel( sheetViewPort, newSheet ) );
                var sheetPosN = GetDeltaX( sheetViewPortPos, sheetPosViewPort );
                var deltaX2 = GetDeltaX( GetBoundingBoxTopLeft( viewLocation ), sheetPosViewPort );
                var prevSheetViewDelta = sheetPosViewPort + deltaX2;

                // The same top-view alignment as for a new view applies when pushed and topX has
                // been set.
                if (useTopViewLeftCornerX && topX != -999)
                    prevSheetViewDelta = new UV( topX - deltaBetweenTopLefts.U, prevSheetViewDelta.V );

                var additionalSheetingOffsetDeltaX =
                    (topSheetingOffset - additionalSheetingOffsetValue) / neededViewOnSheet.Scale;

                prevSheetViewDelta = new UV( prevSheetViewDelta.U + additionalSheetingOffsetDeltaX,
                    prevSheetViewDelta.V );

                // The wanted center on the new sheet; the viewport is moved by its difference from
                // the current center.
                var sheetTempDelta = prevSheetViewDelta + sheetPosN + deltaBetweenTopLefts;
                sheetViewPort.Location.Move( new XYZ( sheetTempDelta.U - sheetViewPortPos.U,
                    sheetTempDelta.V - sheetViewPortPos.V, 0 ) );
                return sheetViewPort;
            }

            return null;
        }


        /// <summary>
        /// Gets the delta between top lefts.
        /// </summary>
        /// <param name="newSheet">The new sheet.</param>
        /// <param name="templateSheet">The template sheet.</param>
        /// <returns>UV.</returns>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no matter" )]
        private static UV GetDeltaBetweenTopLefts( ViewSheet newSheet,
            ViewSheet templateSheet )
        {
            try
            {
                // Without either sheet or either title block the offset is (0,0), which places
                // views at the template's raw coordinates.
                if (newSheet != null && templateSheet != null)
                {
                    var newTitleBlockInstance = SheetUtilities.GetTitleBlockInstance( newSheet );
                    var templateTitleBlockInstance =
                        SheetUtilities.GetTitleBlockInstance( templateSheet );
                    if (newTitleBlockInstance != null && templateTitleBlockInstance != null)
                    {
                        var newSheetTopLeft = GetSheetTopLeft( newSheet, newTitleBlockInstance );
                        var templateSheetTopLeft =
                            GetSheetTopLeft( templateSheet, templateTitleBlockInstance );
                        // New minus template corner; with new (0.1,1.9) and template (0,2) the
                        // result is (0.1,-0.1).
                        var dif =
                            GetDeltaX( newSheetTopLeft,
                                templateSheetTopLeft );
                        return dif;
                    }
                }
            }
            catch
            {
            }

            return new UV( 0, 0 );
        }

        /// <summary>
        /// Gets the sheet top left.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="titleBlock">The title block.</param>
        /// <returns>UV.</returns>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no matter" )]
        private static UV GetSheetTopLeft( ViewSheet sheet, FamilyInstance titleBlock )
        {
            try
            {
                // The title block's box is taken in the sheet's own view; any failure here, such
                // as a missing box, falls back to (0,0).
                var boundingBoxXYZ = titleBlock.get_BoundingBox( sheet );
                return GetBoundingBoxTopLeft( boundingBoxXYZ );
            }

            catch
            {
            }

            return new UV( 0, 0 );
        }

        /// <summary>
        /// Copies the view scale between 2 viewports.
        /// </summary>
        /// <param name="newViewPort">The new view port.</param>
        /// <param name="viewPort">The view port.</param>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "may be no param" )]
        private static void CopyViewScale( Element newViewPort, Element viewPort )
        {
            // Each parameter is copied in its own try so that a missing scale parameter does not
            // stop the label setting from being copied.
            try
            {
                // If the source scale cannot be read, 20 is written instead.
                newViewPort.SetParameterValue( BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC,
                    viewPort.GetParameterValueAsInteger(
                        BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC, 20 ) );
            }
            catch
            {
                
            }

            try
            {
                // If the source label setting cannot be read, 3 is written instead.
                newViewPort.SetParameterValue( BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL,
                    viewPort.GetParameterValueAsInteger(
                        BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL, 3 ) );
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Hides the views in all assembly views.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="assemblyConfig">The assembly config.</param>
        /// <param name="assViews">The ass views.</param>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no matter" )]
        [SuppressMessage( "System", "Diagnostics.CodeAnalysis.Suppress( \"IDT017\" )",
            Justification = "no matter" )]
        public static void HideViewsInAllAssemblyViews( AssemblyInstance assembly,
            AssemblyViewConfig assemblyConfig, List<View> assViews = null )
        {
            // hide views

            var targetViews = new List<View>();
            // Kept index-aligned with targetViews: each accepted view adds one entry to both
            // lists.
            var configItems = new List<AssemblyViewConfigItem>();
            if (assViews == null)
            {
                // With no views given, every view of the assembly is examined.
                assViews = assembly.GetAllAssemblyViews();
            }

            foreach (var view in assViews)
            {
                // Only views of Revit's Detail view type are considered; sheets, schedules and
                // other view types are ignored.
                if (view != null && view.ViewType == ViewType.Detail)
                {
                    var viewType = AssemblyViewConfigItem.GetViewType( view );
                    if (viewType != AssemblyViewType.Invalid)
                    {
                        var sectionConfig =
                            assemblyConfig.GetViewParameters(
                                viewType );
                        // Views whose type has no parameters in the assembly configuration are
                        // left out of both passes.
                        if (sectionConfig != null)
                        {
                            targetViews.Add( view );
                            configItems.Add( sectionConfig );
                        }
                    }
                }
            }

            var views = new List<Element>();

            // The first pass only gathers marker elements; hiding waits until every target view
            // has contributed, so each view hides the markers of all the others.
            foreach (var sectionConfig in configItems)
            {
                try
                {
                    if (sectionConfig != null)
                    {
                        // Find returns the first view of the configured type, so when two detail
                        // views share a type the same view is processed twice and the second is
                        // never used.
                        var targetView =
                            targetViews.Find(
                                x =>
                                    AssemblyViewConfigItem.GetViewType( x ) ==
                                    sectionConfig.AssemblieViewType );
                        if (targetView != null)
                        {
                            try
                            {
                                List<ElementId> deletedIds = null;
                                try
                                {
                                    // The view is deleted inside a sub-transaction only to learn
                                    // which elements depend on it; SubTransaction.Start needs an
                                    // open Transaction, and if it throws, deletedIds stays null
                                    // and this view adds nothing.
                                    var tempRevitTransaction =
                                        new SubTransaction( targetView.Document );
                                    tempRevitTransaction.Start();
                                    try
                                    {
                                        deletedIds =
                                            targetView.DeleteElement().
                                                ToList();
                                    }
                                    finally
                                    {
                                        // Rolling back in finally restores the view and its
                                        // dependents even when the delete throws, so nothing is
                                        // actually removed.
                                        tempRevitTransaction.RollBack();
                                    }
                                }
                                catch
                                {
                                }

                                if (deletedIds != null)
                                {
                                    var selfId = targetView.Id.IntegerValue;
                                    var name = targetView.Name;

                                    foreach (var deleted in deletedIds)
                                    {
                                        try
                                        {
                                            // The view's own id is among the deleted ids and is
                                            // skipped so the view is not hidden inside itself.
                                            if (deleted != null && deleted.IntegerValue != selfId)
                                            {
                                                var element =
                                                    ElementInfoCS.GetElement( assembly.Document,
                                                        deleted );
                                                // Only elements of the OST_Viewers category, the
                                                // view marker category, are collected; other
                                                // dependents of the view are ignored.
                                                if (element != null && element.Category != null &&
                                                    element.Category.Id.IntegerValue ==
                                                    (int) BuiltInCategory.OST_Viewers)
                                                {
                                                    views.Add( element );
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // The second pass hides the markers collected from every target view in each target
            // view.
            foreach (var sectionConfig in configItems)
            {
                try
                {
                    if (sectionConfig != null)
                    {
                        var targetView =
                            targetViews.Find(
                                x =>
                                    AssemblyViewConfigItem.GetViewType( x ) ==
                                    sectionConfig.AssemblieViewType );
                        if (targetView != null)
                        {
                            try
                            {
                                if (views != null)
                                {
                                    // The whole collected list is passed, so a view also receives
                                    // markers of other views from the same pass.
                                    sectionConfig.HideViewsInView( views, targetView );
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets the delta x.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="newLocCenter">The new loc center.</param>
        /// <returns>UV.</returns>
        private static UV GetDeltaX( UV center, UV newLocCenter )
        {
            // Subtracts component by component; for (3,5) and (1,2) the result is (2,3).
            return center - newLocCenter;
        }

        /// <summary>
        /// Gets the bounding box center.
        /// </summary>
        /// <param name="templateViewLocation">The template view location.</param>
        /// <returns>UV.</returns>
        private static UV GetBoundingBoxCenter( BoundingBoxXYZ templateViewLocation )
        {
            // Only X and Y are used, since sheet positions are two-dimensional; Z is ignored.
            var templateViewSize =
                new UV( templateViewLocation.Max.X - templateViewLocation.Min.X,
                    templateViewLocation.Max.Y - templateViewLocation.Min.Y );

            // Half the size added to the minimum gives the midpoint; for Min (1,2) and Max (3,6)
            // the result is (2,4).
            var moveBaseDown = new UV( templateViewSize.U / 2 + templateViewLocation.Min.X,
                templateViewSize.V / 2 + templateViewLocation.Min.Y );
            return moveBaseDown;
        }

        /// <summary>
        /// Gets the bounding box top left.
        /// </summary>
        /// <param name="templateViewLocation">The template view location.</param>
        /// <returns>UV.</returns>
        private static UV GetBoundingBoxTopLeft( BoundingBoxXYZ templateViewLocation )
        {
            // On a sheet Y grows upward, so the top-left corner is the smallest X with the largest
            // Y; a null box throws here and is handled by the callers' try blocks.
            var moveBaseDown = new UV( templateViewLocation.Min.X,
                templateViewLocation.Max.Y );
            return moveBaseDown;
        }

        /// <summary>
        /// Gets the views for dimension.
        /// </summary>
        /// <param name="assViews">The ass views.</param>
        /// <returns>List&lt;View&gt;.</returns>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no matter" )]
        [SuppressMessage( "Microsoft.Usage", "CA2209:DeclareEntryPointsCorrectly", Justification = "no matter" )]
        private static List<View> GetViewsForDimension( List<View> assViews )
        {
            // An empty list is returned when the input is null or processing throws; entries added
            // before an exception are kept.
            var views = new List<View>();
            try
            {
                if (assViews != null)
                {
                    foreach (var currentView in
                        assViews.Where(
                            currentView => currentView != null ))
                    {
                        var viewType = AssemblyViewConfigItem.GetViewType( currentView );
                        // Only the seven listed view types are collected; every other type is
                        // skipped.
                        switch (viewType)
                        {
                            case AssemblyViewType.DetailSectionA:
                            case AssemblyViewType.ElevationFront:
                            case AssemblyViewType.ElevationFrontSheeting:
                            case AssemblyViewType.ElevationBackSheeting:
                            case AssemblyViewType.ElevationBack:
                            case AssemblyViewType.ElevationTop:
                            case AssemblyViewType.PlanDetail:
                                views.Add( currentView );
                                break;
                        }
                    }
                }
            }
            catch
            {
            }

            return views;
        }

        /// <summary>
        /// Hides the views in all assembly views.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="createdAssemblies">The created assemblies.</param>
        /// <param name="assemblyConfig">The assembly config.</param>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "no param" )]
        internal static void HideViewsInAllAssemblyViews( Document doc, List<ElementId> createdAssemblies,
            AssemblyViewConfig assemblyConfig )
        {
            // One try wraps the whole loop, so an exception for one assembly stops processing of
            // the remaining ids.
            try
            {
                if (createdAssemblies != null)
                {
                    foreach (var elementId in createdAssemblies)
                    {
                        // Ids that do not resolve to an AssemblyInstance are skipped.
                        var current = ElementInfoCS.GetElement( doc, elementId ) as AssemblyInstance;
                        if (current != null)
                        {
                            // No view list is passed, so the overload fetches all views of each
                            // assembly itself.
                            HideViewsInAllAssemblyViews( current, assemblyConfig );
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies the template to the schedule.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="template">The template.</param>
        /// <param name="schedule">The schedule.</param>
        public static void ApplyTemplateToSchedule( Document doc, ViewSchedule template, ViewSchedule schedule )
        {
        }

        /// <summary>
        /// Is the pushing the needed.
        /// </summary>
        /// <param name="viewOnTemplateSheet">The view on template sheet.</param>
        /// <param name="templateSheet">The template sheet.</param>
        /// <param name="topViewBoundingBox">The top view bounding box.</param>
        /// <returns>bool.</returns>
        private static bool IsPushNeeded( View viewOnTemplateSheet, ViewSheet templateSheet,
            BoundingBoxXYZ topViewBoundingBox )
        {
            try
            {
                // The viewport of the view being tested is measured on the template sheet, without
                // its label, as the top view's box was.
                var topViewMidle =
                    SheetUtilities.GetViewport(
                        viewOnTemplateSheet,
                        templateSheet );
                var topViewMidleBoundingBox =
                    SheetUtilities.GetBoundingBoxWithoutLabel( topViewMidle,
                        templateSheet );
                var midMiddlePoint =
                    topViewMidleBoundingBox.GetBoundingBoxMidPoint();

                // A null top view box throws here and the method returns false, so nothing is
                // pushed when the template has no top elevation.
                var topOutline = new Outline( topViewBoundingBox.Min,
                    topViewBoundingBox.Max );

                //Use extended verticle profile outline
                var scale = 1000;

                // A zero-width vertical segment 1000 units up and down from the view's midpoint,
                // far taller than any sheet, tests only whether the horizontal positions overlap.
                var outline = new Outline(
                    midMiddlePoint +
                    XYZ.BasisY.Negate() * scale,
                    midMiddlePoint +
                    XYZ.BasisY * scale );

                // True when that segment crosses the top view's box within 0.01; with the top box
                // spanning X 0.5 to 1.5, a midpoint at X 1.0 is pushed and one at X 2.0 is not.
                var intersects = topOutline.Intersects( outline, 0.01 );

                return intersects;
            }
            catch
            {
            }

            return false;
        }
    }
}
