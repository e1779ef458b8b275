/*
 * Helpers for finding and placing items on a Revit sheet: the views and schedule instances placed
 * on it, the viewport of a given view, its title block instance and symbol, and box-based
 * positioning. CorrectPosition first finds a view's viewport through GetViewport. It then moves
 * that viewport so the centre of its bounding box on the sheet, computed by GetCenterPoint, lands
 * on a requested sheet coordinate. Viewport and title block lookups collect only elements owned by
 * the sheet. Several methods swallow exceptions and return null or an empty or partial list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Sheet
{
    public static class SheetUtilities
    {
        /// <summary>
        /// Passing Undefined with an empty filter returns every view in sheet.Views.
        /// </summary>
        public static List<View> GetViewsOnSheet(ViewSheet sheet)
        {
            ViewType type = ViewType.Undefined;
            List<ViewType> typeFilter = new List<ViewType>();
            List<View> viewsOnSheet = GetViewsOnSheet(sheet, type, typeFilter);

            var schedules = GetScheduleViewsOnSheet(sheet);

            return viewsOnSheet;
        }

        /// <summary>
        /// ViewType.Undefined matches any type, and typeFilter then removes the listed types. For
        /// example, FloorPlan with filter {Legend} keeps only floor plans, while Undefined with
        /// {Legend} keeps everything except legends. Order follows sheet.Views.
        /// </summary>
        public static List<View> GetViewsOnSheet(ViewSheet sheet, ViewType type, List<ViewType> typeFilter)
        {
            var views = new List<View>();

            foreach (View view in sheet.Views)
            {
                if (type == ViewType.Undefined || type == view.ViewType)
                {
                    if (!typeFilter.Contains(view.ViewType))
                    {
                        views.Add(view);
                    }
                }
            }

            return views;
        }

        /// <summary>
        /// INFO: Returns the ViewPort of the Given View on the given Sheet. If the View is not yet placed on the Sheet (non existing ViewPort), the Function returns null.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public static Element GetViewport(View view, ViewSheet sheet)
        {
            Element retViewport = null;
            // The collector is scoped to the sheet, and OwnedByView narrows it to elements owned
            // by the sheet itself.
            var viewPortsOfSheet = new FilteredElementCollector(sheet.Document, sheet.Id);
            viewPortsOfSheet.OwnedByView(sheet.Id);
            var viewPorts = viewPortsOfSheet.ToElements();
            var viewSheetNumberParam = view.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);
            foreach (Element e in viewPorts)
            {
                // A viewport matches when its sheet number and view name parameters equal the
                // view's own sheet number and name; the first match ends the search.
                if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Viewports)
                {
                    Parameter vpNameParam = e.get_Parameter(BuiltInParameter.VIEWPORT_VIEW_NAME);
                    Parameter vpSheetNumberParam = e.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);
                    if (viewSheetNumberParam.AsString() == vpSheetNumberParam.AsString() && vpNameParam.AsString() == view.Name)
                    {
                        retViewport = e;
                        break;
                    }
                }
            }
            return retViewport;
        }

        /// <summary>
        /// Nothing happens when the view has no viewport on this sheet. The sheet is passed on as
        /// the view in which the viewport's bounding box is measured.
        /// </summary>
        public static void CorrectPosition(UV desiredLocation, View placedView, ViewSheet sheet)
        {
            Element vp = SheetUtilities.GetViewport(placedView, sheet);
            if (vp == null)
                return;
            SheetUtilities.CorrectPosition(desiredLocation, vp, sheet);
        }

        public static void CorrectPosition(UV desiredLocation, Element placedElement, View view)
        {
            // Only X and Y are corrected. Example: a desired point of (1.0, 1.0) with a box centre
            // of (0.8, 1.2) moves the element by (0.2, -0.2, 0).
            UV actualPosition = SheetUtilities.GetCenterPoint(placedElement.get_BoundingBox(view));
            placedElement.Location.Move(new XYZ(desiredLocation.U - actualPosition.U, desiredLocation.V - actualPosition.V, 0.0D));
        }

        public static UV GetCenterPoint(BoundingBoxXYZ box)
        {
            // Midpoint of the box in plan: Min (0,0) and Max (2,4) give (1,2); Z is ignored.
            return new UV((box.Max.X - box.Min.X) / 2 + box.Min.X, (box.Max.Y - box.Min.Y) / 2 + box.Min.Y);
        }

        public static List<ScheduleSheetInstance> GetScheduleViewsOnSheet(ViewSheet viewSheet)
        {
            var scheduleViews = new List<ScheduleSheetInstance>();

            try
            {
                if (viewSheet != null)
                {
                    // Every ScheduleSheetInstance in the document is scanned, and only those whose
                    // owner view is this sheet are kept. A null sheet gives an empty list, and an
                    // exception mid-loop returns the instances added so far.
                    var scheduleViewsOfSheet = viewSheet.Document.GetElementsOfClass(typeof(ScheduleSheetInstance));
                    if (scheduleViewsOfSheet != null && scheduleViewsOfSheet.Count > 0)
                    {
                        var schedules = scheduleViewsOfSheet.Cast<ScheduleSheetInstance>().ToList();

                        if (schedules != null && schedules.Count > 0)
                        {
                            foreach (var item in schedules)
                            {
                                if (item != null && item.OwnerViewId != null && item.OwnerViewId != ElementId.InvalidElementId && item.OwnerViewId == viewSheet.Id)
                                {
                                    scheduleViews.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return scheduleViews;
        }

        internal static BoundingBoxXYZ GetBoundingBoxWithoutLabel(Element viewPort, View view = null)
        {
            try
            {
                if (viewPort != null)
                {
                    // GetBoxOutline gives the viewport's box without its label. If the element is
                    // not a Viewport, the cast yields null, the call throws, and the catch falls
                    // through to the element's ordinary bounding box in the given view.
                    var vp = viewPort as Viewport;
                    var vpOutline = vp.GetBoxOutline();

                    BoundingBoxXYZ ret = new BoundingBoxXYZ();
                    ret.Min = vpOutline.MinimumPoint;
                    ret.Max = vpOutline.MaximumPoint;

                    return ret;
                }
            }
            catch { }

            return viewPort.get_BoundingBox(view);
        }

        /// <summary>
        /// INFO: Returns the Element that Represents only the Border (title block) of the given Sheet.
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public static FamilySymbol GetTitleBlockSymbol(ViewSheet sheet)
        {
            var titleBlockInstance = SheetUtilities.GetTitleBlockInstance(sheet);
            return titleBlockInstance.Symbol;
        }

        public static FamilyInstance GetTitleBlockInstance(ViewSheet sheet)
        {
            // Returns the first family instance owned by the sheet that belongs to the title block
            // category, or null if there is none. Elements whose checks throw are skipped.
            var elsInSheet = new FilteredElementCollector(sheet.Document, sheet.Id);
            elsInSheet.OwnedByView(sheet.Id);
            var viewPorts = elsInSheet.ToElements();
            foreach (Element e in viewPorts)
            {
                try
                {
                    if (e is FamilyInstance)
                    {
                        var fi = e as FamilyInstance;

                        if (fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_TitleBlocks)
                        {
                            return fi;
                        }
                    }
                }
                catch
                { }
            }

            return null;
        }
    }
}
