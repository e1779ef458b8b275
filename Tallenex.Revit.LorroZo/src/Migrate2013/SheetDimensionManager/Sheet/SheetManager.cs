/*
 * Lays out an assembly's views and schedules on its sheet so that each one matches its counterpart
 * on a template sheet, and hides one category of element across the assembly's detail views.
 * ApplySheetTemplate finds the template sheet and the assembly's own sheet, and reads the top
 * elevation's sheeting offset. CreateUpdateViewsOnSheet then adds or moves each viewport and
 * schedule so that its top-left corner matches the template, shifted by the difference between the
 * two title blocks' top-left corners. After that, each view takes the template view's scale and
 * detail level. The top elevation is placed first so that its left edge (topX) can be reused by
 * views that sit vertically in line with it on the template. Most steps swallow exceptions, so a
 * failure leaves a partly updated layout rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Sheet
{
    /// <summary>
    /// Stateless helpers that change the document. They need an open Transaction, and the
    /// SubTransaction used when hiding elements can only start inside one.
    /// </summary>
    public static class SheetManager
    {
        /// <summary>
        /// Does nothing unless both the template sheet and the assembly's sheet are found. Every
        /// exception is caught here, including any that escape CreateUpdateViewsOnSheet, so a
        /// failure part way through leaves the sheet partly arranged.
        /// </summary>
        public static void ApplySheetTemplate(AssemblyInstance assembly, List<View> assViews, AssemblyViewConfig assemblyConfig)
        {
            try
            {
                // Get template sheet from the sheet template config
                ElementId tempId = SheetTemplateConfigItem.GetConfig(assembly.Document).GetTemplate(assembly.Document).Id;
                // The as-cast yields null when the element is not a sheet, and the null check
                // below then skips all the work.
                ViewSheet templateSheet = ElementInfoCS.GetElement(assembly.Document, tempId) as ViewSheet;
                // The assembly's sheet is found among assViews by its assembly view type, not by
                // the Revit view type.
                ViewSheet newSheet = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == AssemblyViewType.Sheet) as ViewSheet;
                if (newSheet != null && templateSheet != null)
                {
                    List<View> templateSheetViews = templateSheet.GetViewsOnSheet();
                    if (templateSheetViews != null)
                    {
                        //get offset for Top view from  Sections on current sheet.
                        double topSheetingOffset = 0;
                        // If there is no top elevation, or its dimensions cannot be read, the
                        // offset stays 0. That 0 then feeds the topDelta shift in
                        // CreatuUpdateView.
                        try
                        {
                            View topSection = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == AssemblyViewType.ElevationTop);
                            if (topSection != null)
                            {
                                ViewDimensions topDim = ViewDimensions.GetViewDimensions(topSection);
                                topSheetingOffset = topDim.SheetingOffset;
                                List<View> vd = newSheet.GetViewsOnSheet();
                                
                            }
                        }
                        catch{}

                        // Viewports are positioned first. The loop below then sets each matched
                        // view's scale and detail level from the view of the same type on the
                        // template.
                        CreateUpdateViewsOnSheet(assembly, assViews, templateSheet, newSheet, templateSheetViews, topSheetingOffset);

                        List<View> sheetViews = new List<View>();
                        if (templateSheetViews != null)  
                        {
                            // Template views with an Invalid type are skipped. If two assembly
                            // views share a type, Find returns the first one.
                            foreach (View viewOnTemplateSheet in templateSheetViews)
                            {
                                AssemblyViewType viewType = AssemblyViewConfigItem.GetViewType(viewOnTemplateSheet);
                                if (viewType == AssemblyViewType.Invalid)
                                    continue;

                                View neededViewOnSheet = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == viewType);
                                if (neededViewOnSheet != null)
                                {
                                    sheetViews.Add(neededViewOnSheet);
                                    neededViewOnSheet.SetViewScale(viewOnTemplateSheet.Scale);
                                    AssemblyViewConfigItem.CopyDetailLevel(neededViewOnSheet, viewOnTemplateSheet);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Order matters here. The top elevation is placed first to obtain topX. The sheet's views
        /// are then re-read, every template view is added or moved, and schedules are handled last.
        /// Any exception that is not caught locally propagates to ApplySheetTemplate.
        /// </summary>
        private static void CreateUpdateViewsOnSheet(AssemblyInstance assembly, List<View> assViews, ViewSheet templateSheet, ViewSheet newSheet, List<View> templateSheetViews, double topSheetingOffset)
        {
            // A snapshot taken before any additions, used only by the top-view call below.
            List<View> sheetViews = newSheet.GetViewsOnSheet();
            View topTemplateView = templateSheetViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == AssemblyViewType.ElevationTop);
            // Stays null when the template has no top elevation. IsPushNeeded then fails inside
            // its try and returns false, so no view is aligned to topX.
            BoundingBoxXYZ topViewBoundingBox = null;
            if (topTemplateView != null)
            {
                Element topViewport = topTemplateView.GetViewport(templateSheet);
                topViewBoundingBox = topViewport.GetBoundingBoxWithoutLabel(templateSheet);
                topViewBoundingBox.GetBoundingBoxMidPoint();
            }
            // Maps template sheet coordinates onto the new sheet. For example, a new title block
            // top-left of (1.0, 2.0) and a template top-left of (0.5, 2.0) give (0.5, 0), so every
            // item lands 0.5 further right.
            UV deltaBetweenTopLefts = GetDeltaBetweenTopLefts(newSheet, templateSheet);
            // This fallback of 20 is kept when the title block parameter cannot be read.
            int titleBlockScale = 20;
            try
            {
                titleBlockScale = newSheet.GetTitleBlockInstance().GetParameterValueAsInteger((BuiltInParameter)(-1007402), titleBlockScale);
                newSheet.GetTitleBlockInstance().GetParameterValueAsInteger((BuiltInParameter)(-1005204), titleBlockScale);
            }
            catch{}

            // -999 is a sentinel meaning that no top-view left edge is known. CreatuUpdateView
            // ignores topX while it holds this value, so the first call cannot align the top view
            // to itself.
            double topX = -999;
            if (topTemplateView != null)
            {
                try
                {
                    View topNeededViewOnSheet = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == AssemblyViewType.ElevationTop);
                    Element topViewElement = CreatuUpdateView(templateSheet, newSheet, topSheetingOffset, sheetViews, deltaBetweenTopLefts, topTemplateView, AssemblyViewType.ElevationTop, topNeededViewOnSheet, topX, titleBlockScale);
                    // topX becomes the minimum X of the placed top viewport's box without its
                    // label. If placement fails or returns null, the catch leaves topX at -999.
                    UV po = (GetBoundingBoxTopLeft(topViewElement.GetBoundingBoxWithoutLabel(newSheet)));
                    topX = po.U;
                }
                catch { }
            }

            // Re-read so that a viewport added by the top-view call is found and moved in the
            // loop, not added a second time.
            sheetViews = newSheet.GetViewsOnSheet();
            foreach (View viewOnTemplateSheet in templateSheetViews)
            {
                AssemblyViewType viewType = AssemblyViewConfigItem.GetViewType(viewOnTemplateSheet);
                if (viewType == AssemblyViewType.Invalid)
                    continue;

                View neededViewOnSheet = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == viewType);
                if (neededViewOnSheet != null)
                {
                    // True when a vertical line through this template viewport's centre crosses
                    // the top view's box. The top view itself always qualifies, because its own
                    // centre lies inside its box, so it is realigned to its own left edge.
                    bool pushNeeded = IsPushNeeded(viewOnTemplateSheet, templateSheet, topViewBoundingBox);
                    CreatuUpdateView(templateSheet, newSheet, topSheetingOffset, sheetViews, deltaBetweenTopLefts, viewOnTemplateSheet, viewType, neededViewOnSheet, topX, titleBlockScale, pushNeeded);
                }
            }

            // Schedules
            List<ScheduleSheetInstance> templateSchedules = SheetUtilities.GetScheduleViewsOnSheet(templateSheet);
            if (templateSchedules != null)
            {
                // For each schedule on the template, the assembly's view of the same type is
                // either created on the new sheet or, if already there, moved.
                foreach (ScheduleSheetInstance scheduleSheetInstance in templateSchedules)
                {
                    if (scheduleSheetInstance != null)
                    {
                        ViewSchedule schedule = ElementInfoCS.GetElement(assembly.Document, scheduleSheetInstance.ScheduleId) as ViewSchedule;
                        AssemblyViewType viewType = AssemblyViewConfigItem.GetViewType(schedule);
                        View neededViewOnSheet = assViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == viewType);
                        if (neededViewOnSheet != null)
                        {
                            ScheduleSheetInstance existingScheduleOnSheet = null;
                            try
                            {
                                List<ScheduleSheetInstance> schedulesOnSheet = SheetUtilities.GetScheduleViewsOnSheet(newSheet);
                                // If the lookup throws, existingScheduleOnSheet stays null and a
                                // new instance is created.
                                existingScheduleOnSheet = schedulesOnSheet.Find(x => AssemblyViewConfigItem.GetViewType(ElementInfoCS.GetElement(assembly.Document, x.ScheduleId) as View) == viewType);
                            }
                            catch
                            { 
                                
                            }
                            if (existingScheduleOnSheet == null)
                            {
                                BoundingBoxXYZ location = scheduleSheetInstance.get_BoundingBox(templateSheet);
                                UV topLeft = GetBoundingBoxTopLeft(location);
                                UV center = GetBoundingBoxCenter(location);
                                UV delta = GetDeltaX(center, topLeft);
                                // The new instance's point is the template schedule's top-left
                                // plus the title-block offset.
                                UV newLocation = topLeft + deltaBetweenTopLefts;

                                ScheduleSheetInstance.Create(assembly.Document, newSheet.Id, neededViewOnSheet.Id, new XYZ(newLocation.U, newLocation.V, 0));
                            }
                            else 
                            {
                                BoundingBoxXYZ location = scheduleSheetInstance.get_BoundingBox(templateSheet);
                                UV topLeft = GetBoundingBoxTopLeft(location);
                                UV newTopLeft = GetBoundingBoxTopLeft(existingScheduleOnSheet.get_BoundingBox(newSheet));
                                // The move takes the current top-left onto the template top-left
                                // plus the offset. For example, template (1, 3), current (2, 2)
                                // and offset (0.5, 0) give a move of (-0.5, 1.5), ending at (1.5,
                                // 3.5).
                                UV delta = GetDeltaX(topLeft, newTopLeft) + deltaBetweenTopLefts;
                                ElementTransformUtilities.MoveElement(existingScheduleOnSheet, new XYZ(delta.U, delta.V, 0), false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the viewport it added or moved, or null for the two schedule types, which are
        /// handled with the schedules instead. The target is a top-left equal to the template
        /// viewport's top-left, with U replaced by topX when useTopViewLeftCornerX is set, shifted
        /// right by topDelta and then by the title-block offset. The move is computed between
        /// centres.
        /// </summary>
        private static Element  CreatuUpdateView(ViewSheet templateSheet, ViewSheet newSheet, double topSheetingOffset, List<View> sheetViews, UV deltaBetweenTopLefts, View viewOnTemplateSheet, AssemblyViewType viewType, View neededViewOnSheet, double topX, int titleBlockScale, bool useTopViewLeftCornerX = false)
        {

            if (viewType != AssemblyViewType.SchedulePartList && viewType != AssemblyViewType.ScheduleMaterialakeoff)
            {
                // Absolute values make topDelta independent of the sign of either sheeting offset.
                topSheetingOffset = Math.Abs(topSheetingOffset);
                // A null result here means the view is not yet on the new sheet, so it is added.
                // Otherwise its existing viewport is moved.
                View sheetreadyView = sheetViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == viewType);
                Element viewTemplateViewPortOnSheet = viewOnTemplateSheet.GetViewport(templateSheet);
                BoundingBoxXYZ templateViewLocation = viewTemplateViewPortOnSheet.GetBoundingBoxWithoutLabel(templateSheet);
                double topOffsetFromSheet = 0;
                try
                { 
                    ViewDimensions topDim = ViewDimensions.GetViewDimensions(neededViewOnSheet);
                    topOffsetFromSheet = Math.Abs(topDim.SheetingOffset);
                }
                catch{ }

                // Despite the names, templateViewCenter holds the template box's top-left corner
                // and deltaX holds its centre.
                UV templateViewCenter = GetBoundingBoxTopLeft(templateViewLocation);
                UV deltaX = GetBoundingBoxCenter(templateViewLocation);

                UV delta1X= GetDeltaX(deltaX, templateViewCenter);
                // The sum equals the template viewport's centre. This is only the initial position
                // for AddView; the final move below corrects it.
                UV new1ViewLocationCenter = templateViewCenter + delta1X;
                if (sheetreadyView == null)
                {
                    newSheet.AddView(neededViewOnSheet, new1ViewLocationCenter);
                    ElementTransformUtilities.MoveElement(neededViewOnSheet, XYZ.Zero, false);
                    Element newViewPort = neededViewOnSheet.GetViewport(newSheet);
                    // The type and scale are copied before measuring, so that the centre and
                    // corner measured next reflect the viewport's final size.
                    newViewPort.ChangeTypeId(viewTemplateViewPortOnSheet.GetTypeId());
                    CopyViewScale(newViewPort, viewTemplateViewPortOnSheet);
                    ElementTransformUtilities.MoveElement(neededViewOnSheet, XYZ.Zero, false);
                    UV ninewViewCenter = newViewPort.GetBoundingBoxWithoutLabel(newSheet).GetCenterPoint();
                    UV newLocationCenter = GetBoundingBoxTopLeft(newViewPort.GetBoundingBoxWithoutLabel(newSheet));
                    // delta is the viewport's centre minus its top-left. It is added back later to
                    // turn the target top-left into a target centre.
                    UV delta = GetDeltaX(ninewViewCenter, newLocationCenter);
                    UV ddeltaX = GetDeltaX(GetBoundingBoxTopLeft(templateViewLocation), newLocationCenter);
                    // currentTopLeft + (templateTopLeft - currentTopLeft) equals the template
                    // top-left.
                    UV new2ViewLocation1 = newLocationCenter + ddeltaX;
                    UV new2ViewLocation2 = GetBoundingBoxTopLeft(templateViewLocation);
                    UV new1ViewLocation = new2ViewLocation2 + delta;

                    // Applied only to views lying vertically in line with the top view, and only
                    // once topX is known.
                    if (useTopViewLeftCornerX && topX != -999)
                        new2ViewLocation1 = new UV(topX, new2ViewLocation1.V);
                    
                    // Get values for moving Views (including top view)
                    double topDelta = (topSheetingOffset - topOffsetFromSheet) / neededViewOnSheet.Scale;
                    new2ViewLocation1 = new UV(new2ViewLocation1.U + topDelta, new2ViewLocation1.V);
                    UV new1ViewLocation2 = new2ViewLocation1 + delta + deltaBetweenTopLefts;
                    // For example, a target top-left of (1.0, 2.0), delta (0.3, -0.2) and offset
                    // (0.5, 0) give a centre of (1.8, 1.8). The viewport moves by that centre
                    // minus its current centre.
                    newViewPort.Location.Move(new XYZ(new1ViewLocation2.U - ninewViewCenter.U, new1ViewLocation2.V - ninewViewCenter.V, 0));
                    return newViewPort;
                }
                else
                {
                    // This path mirrors the add path, but reuses the viewport already on the new
                    // sheet.
                    Element viewPortOnSheed = sheetreadyView.GetViewport(newSheet);
                    viewPortOnSheed.ChangeTypeId(viewTemplateViewPortOnSheet.GetTypeId());
                    CopyViewScale(viewPortOnSheed, viewTemplateViewPortOnSheet);
                    ElementTransformUtilities.MoveElement(neededViewOnSheet, XYZ.Zero, false);
                    UV newLocationCenter = viewPortOnSheed.GetBoundingBoxWithoutLabel(newSheet).GetCenterPoint();
                    UV newLocationTC = GetBoundingBoxTopLeft(viewPortOnSheed.GetBoundingBoxWithoutLabel(newSheet));
                    UV delta = GetDeltaX(newLocationCenter, newLocationTC); // Get current center delta from top left corner
                    UV dDeltaX = GetDeltaX(GetBoundingBoxTopLeft(templateViewLocation), newLocationTC);
                    UV newLocation11 = newLocationTC + dDeltaX;
                    // Get new location of vew port
                      if (useTopViewLeftCornerX && topX != -999)
                        newLocation11 = new UV(topX, newLocation11.V);

                    double topDelta = (topSheetingOffset - topOffsetFromSheet) / neededViewOnSheet.Scale;
                    newLocation11 = new UV(newLocation11.U + topDelta, newLocation11.V);
                    UV newLocation2 = newLocation11 + delta + deltaBetweenTopLefts;
                    viewPortOnSheed.Location.Move(new XYZ(newLocation2.U - newLocationCenter.U, newLocation2.V - newLocationCenter.V, 0));
                    return viewPortOnSheed;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the new sheet's title-block top-left minus the template's. It returns (0, 0)
        /// when either sheet or title block is missing or a read fails, so items then keep their
        /// template coordinates.
        /// </summary>
        private static UV GetDeltaBetweenTopLefts(ViewSheet newSheet, ViewSheet templateSheet)
        {
            try
            {
                if (newSheet != null && templateSheet != null)
                {
                    FamilyInstance titleBlocknewSheet = newSheet.GetTitleBlockInstance();
                    FamilyInstance titleBlocktemplateSheet = templateSheet.GetTitleBlockInstance();
                    if (titleBlocknewSheet != null && titleBlocktemplateSheet != null)
                    {
                        UV topPointOnnewSheet = GetSheetTopLeft(newSheet, titleBlocknewSheet);
                        UV topPointOntemplateSheet = GetSheetTopLeft(templateSheet, titleBlocktemplateSheet);
                        UV resDelta = GetDeltaX(topPointOnnewSheet, topPointOntemplateSheet);
                        return resDelta;
                    }
                }
            }
            catch { }
            return new UV(0,0);
        }

        /// <summary>
        /// Uses the title block's bounding box in the sheet's own view. It returns (0, 0) if that
        /// box cannot be read.
        /// </summary>
        private static UV GetSheetTopLeft(ViewSheet sheet, FamilyInstance titleBlock)
        {
            try
            {
                BoundingBoxXYZ titleBlockLocationOntemplateSheet = titleBlock.get_BoundingBox(sheet);
                return GetBoundingBoxTopLeft(titleBlockLocationOntemplateSheet);
            }
            catch { }
            return new UV(0, 0);
        }

        /// <summary>
        /// Scale and detail level are copied independently, so a failure on one does not stop the
        /// other. 20 and 3 are the fallback values passed to the reader.
        /// </summary>
        private static void CopyViewScale(Element newViewPort, Element viewPort)
        {
            try
            {
                newViewPort.SetParameterValue(BuiltInParameter.VIEW_SCALE, viewPort.GetParameterValueAsInteger(BuiltInParameter.VIEW_SCALE, 20));
            }
            catch{}
            try
            {
                newViewPort.SetParameterValue(BuiltInParameter.VIEW_DETAIL_LEVEL, viewPort.GetParameterValueAsInteger(BuiltInParameter.VIEW_DETAIL_LEVEL, 3));
            }
            catch{}
        }

        /// <summary>
        /// Only views of Revit type Detail with a valid assembly view type and a config entry take
        /// part. Elements are gathered from all of them first, so each view then hides the combined
        /// list, including elements found in other views.
        /// </summary>
        public static void HideViewsInAllAssemblyViews(AssemblyInstance assembly, AssemblyViewConfig assemblyConfig, List<View> assViews = null)
        {
            List<View> neededViews = new List<View>();
            List<AssemblyViewConfigItem> neededAssemblyConfigItem = new List<AssemblyViewConfigItem>();
            // When no list is given, the assembly's views are fetched from the assembly itself.
            if (assViews == null)
                assViews = assembly.GetAllAssemblyViews();
            foreach (View v in assViews)
            {
                if (v == null || v.ViewType != ViewType.Detail)
                    continue;

                AssemblyViewType viewType = AssemblyViewConfigItem.GetViewType(v);
                if (viewType == AssemblyViewType.Invalid)
                    continue;

                AssemblyViewConfigItem viewParam = assemblyConfig.GetViewParameters(viewType);
                if (viewParam != null)
                {
                    neededViews.Add(v);
                    neededAssemblyConfigItem.Add(viewParam);
                }
            }
            List<Element> allElementsOnViews = new List<Element>();
            foreach (AssemblyViewConfigItem sectionConfig in neededAssemblyConfigItem)
            {
                try
                {
                    if (sectionConfig != null)
                    {
                        // The view is looked up again by type. If two detail views share a type,
                        // the first is used for both config entries.
                        View section = neededViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == sectionConfig.AssemblieViewType);
                        if (section != null)
                        {
                            try
                            {
                                IList<ElementId> DeletedElements = null;
                                try
                                {
                                    // The deletion is always rolled back, in the finally block
                                    // even if it throws, so the document is unchanged and only the
                                    // reported ids are kept.
                                    Autodesk.Revit.DB.SubTransaction t = new SubTransaction(section.Document);
                                    t.Start();
                                    try
                                    {
                                        DeletedElements = section.DeleteElement().ToList();
                                    }
                                    finally
                                    {
                                        t.RollBack();
                                    }
                                }
                                catch
                                {
                                }
                                if (DeletedElements != null)
                                {
                                    int intSection = section.Id.IntegerValue;
                                    string nameSection = section.Name;
                                    foreach (ElementId eltId in DeletedElements)
                                    {
                                        try
                                        {
                                            // The view's own id is excluded from the collected
                                            // elements.
                                            if (eltId == null || eltId.IntegerValue == intSection)
                                            {
                                                continue;
                                            }
                                            Element tmpelt = ElementInfoCS.GetElement(assembly.Document, eltId);
                                            // Keeps only elements of the single built-in category
                                            // whose id is compared here. Elements without a
                                            // category are skipped.
                                            if (tmpelt != null && tmpelt.Category != null && tmpelt.Category.Id.IntegerValue == -2000278)
                                                allElementsOnViews.Add(tmpelt);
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
            // Hide in views
            foreach (AssemblyViewConfigItem sectionConfig in neededAssemblyConfigItem)
            {
                try
                {
                    if (sectionConfig != null)
                    {
                        View section = neededViews.Find(x => AssemblyViewConfigItem.GetViewType(x) == sectionConfig.AssemblieViewType);
                        if (section != null)
                        {
                            try
                            {
                                // Each view hides the full list gathered in the first pass.
                                if (allElementsOnViews != null)
                                    sectionConfig.HideViewsInView(allElementsOnViews, section);
                            }
                            catch { }
                        }
                    }
                }
                catch
                { 
                
                }
            }
        }

        /// <summary>
        /// Returns the first argument minus the second in both coordinates. It is used both for
        /// offsets between points and for move vectors.
        /// </summary>
        private static UV GetDeltaX(UV center, UV newLocCenter)
        {
            return center - newLocCenter;
        }

        /// <summary>
        /// The midpoint of Min and Max in X and Y, with Z ignored. For example, Min (0, 0) and Max
        /// (2, 1) give (1, 0.5).
        /// </summary>
        private static UV GetBoundingBoxCenter(BoundingBoxXYZ templateViewLocation)
        {
            UV tempViewCenter = new UV((templateViewLocation.Max.X - templateViewLocation.Min.X) / 2 + templateViewLocation.Min.X, (templateViewLocation.Max.Y - templateViewLocation.Min.Y) / 2 + templateViewLocation.Min.Y);
            return tempViewCenter;
        }

        /// <summary>
        /// The top-left on a sheet is the minimum X with the maximum Y, because sheet Y increases
        /// upward.
        /// </summary>
        private static UV GetBoundingBoxTopLeft(BoundingBoxXYZ templateViewLocation)
        {
            UV tempViewTC = new UV((templateViewLocation.Min.X), (templateViewLocation.Max.Y));
            return tempViewTC;
        }

        /// <summary>
        /// Keeps only the seven listed types. Every other type reaches default and continue, so it
        /// is never added. Returns an empty list for null input.
        /// </summary>
        private static List<View> GetViewsForDimension(List<View> assViews)
        {
            List<View> result = new List<View>();
            try
            {
                if (assViews != null)
                {
                    foreach (View v in assViews)
                    {
                        if (v == null)
                            continue;
                        switch (AssemblyViewConfigItem.GetViewType(v))
                        {
                            case AssemblyViewType.ElevationFront:{break;}
                            case AssemblyViewType.ElevationFrontSheeting:{break;}
                            case AssemblyViewType.ElevationBack:{break;}
                            case AssemblyViewType.ElevationBackSheeting:{break;}
                            case AssemblyViewType.ElevationTop:{break;}
                            case AssemblyViewType.PlanDetail:{break;}
                            case AssemblyViewType.DetailSectionA:{break;}
                            default:{continue;}
                        }
                        result.Add(v);
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Ids that do not resolve to an assembly are skipped. Each assembly's views are fetched by
        /// the other overload, and an exception escaping one assembly ends the loop for the rest.
        /// </summary>
        internal static void HideViewsInAllAssemblyViews(Document doc, List<ElementId> createdAssemblies, AssemblyViewConfig assemblyConfig)
        {
            try
            {
                if (createdAssemblies != null)
                {
                    foreach (ElementId assId in createdAssemblies)
                    {
                        AssemblyInstance ass = ElementInfoCS.GetElement(doc, assId) as AssemblyInstance;
                        if (ass != null)
                        {
                            HideViewsInAllAssemblyViews(ass, assemblyConfig);
                        }
                    }
                }
            }
            catch
            { }
        }

        public static void ApplyTemplateToSchedule(Document doc, ViewSchedule template, ViewSchedule schedule) 
        {
        }

        /// <summary>
        /// Builds a degenerate outline from 1000 below to 1000 above the template viewport's centre
        /// and tests it against the top view's box with a 0.01 tolerance. For example, with a top
        /// box spanning X 1 to 3, a centre at X 2 returns true and a centre at X 4 returns false.
        /// </summary>
        private static bool IsPushNeeded(View viewOnTemplateSheet, ViewSheet templateSheet, BoundingBoxXYZ topViewBoundingBox)
        {
            try
            {
                Element topViewportt = viewOnTemplateSheet.GetViewport(templateSheet);
                BoundingBoxXYZ topViewLocation = topViewportt.GetBoundingBoxWithoutLabel(templateSheet);
                XYZ topViewCenter = topViewLocation.GetBoundingBoxMidPoint();
                Outline topView = new Outline(topViewBoundingBox.Min, topViewBoundingBox.Max);
                Outline sheetLine = new Outline(topViewCenter + ((XYZ.BasisY.Negate()) * 1000), topViewCenter + ((XYZ.BasisY) * 1000));
                if (topView.Intersects(sheetLine, 0.01))
                    return true;
            }
            catch { }
            // Also reached when the top view's box is null or the viewport cannot be read.
            return false;
        }
    }
}
