/*
 * Finds the views, viewports, schedule instances and title block placed on a Revit sheet, and
 * moves a placed viewport so that its bounding-box center lands on a chosen sheet point.
 * CorrectPosition with a View first resolves the view to its viewport through GetViewport. The
 * Element overload then measures that element's bounding box with GetCenterPoint and shifts it by
 * the difference. Viewport and title-block lookups use a collector limited to elements owned by
 * the sheet view. Schedule instances are found by scanning the whole document and keeping those
 * whose owner view is the sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Sheet
{
    public static class SheetUtilities
    {
        /// <summary>
        /// Passing Undefined with an empty filter makes the general overload keep every view in
        /// sheet.Views.
        /// </summary>
        public static List<View> GetViewsOnSheet(ViewSheet sheet)
        {
            ViewType exclude = ViewType.Undefined;
            List<ViewType> typeFilter = new List<ViewType>();
            List<View> viewList = GetViewsOnSheet(sheet, exclude, typeFilter);
            GetScheduleViewsOnSheet(sheet);
            return viewList;
        }

        /// <summary>
        /// Undefined matches any view type, and any other value keeps only that type; typeFilter
        /// then removes the listed types, so type Section with Section in typeFilter yields an
        /// empty list.
        /// </summary>
        public static List<View> GetViewsOnSheet(ViewSheet sheet, ViewType type, List<ViewType> typeFilter)
        {
            List<View> result = new List<View>();

            foreach (View view in sheet.Views)
            {
                if (type == ViewType.Undefined || type == view.ViewType)
                {
                    if (!typeFilter.Contains(view.ViewType))
                    {
                        result.Add(view);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs a view with its viewport on the sheet. A match needs the same VIEWPORT_SHEET_NUMBER
        /// string, and the viewport's view-name parameter must equal the view name. Returns null if
        /// nothing matches.
        /// </summary>
        public static Element GetViewport(View view, ViewSheet sheet)
        {
            Element viewport = null;
            // Passing sheet.Id to the constructor and then calling OwnedByView limits the elements
            // to those owned by the sheet view.
            FilteredElementCollector a = new FilteredElementCollector(sheet.Document, sheet.Id);
            a.OwnedByView(sheet.Id);
            IList<Element> viewports = a.ToElements();
            Parameter viewSheetNumberParameter = view.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);
            foreach (Element viewport1 in viewports)
            {
                // Title blocks and other annotations are also owned by the sheet, so only the
                // viewport category is compared.
                if (viewport1.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Viewports)
                {
                    Parameter sheetNumberParameter = viewport1.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);
                    Parameter viewNameParameter = viewport1.get_Parameter(BuiltInParameter.VIEWPORT_VIEW_NAME);

                    if (viewSheetNumberParameter.AsString() == sheetNumberParameter.AsString() &&
                        viewNameParameter.AsString() == view.Name)
                    {
                        viewport = viewport1;
                        // The first matching viewport wins, so later duplicates are never reached.
                        break;
                    }
                }
            }
            return viewport;
        }

        public static void CorrectPosition(UV desiredLocation, View placedView, ViewSheet sheet)
        {
            Element viewport = GetViewport(placedView, sheet);
            if (viewport == null)
                return;
            CorrectPosition(desiredLocation, viewport, sheet);
        }

        /// <summary>
        /// The bounding box is measured in the view that is passed in, which is the sheet when
        /// called from the overload above. For example, center (1.0, 0.5) and desired (1.5, 0.5)
        /// give a move of (0.5, 0, 0); Z stays zero, so the element moves only in the sheet plane.
        /// </summary>
        public static void CorrectPosition(UV desiredLocation, Element placedElement, View view)
        {
            UV viewportCenter = GetCenterPoint(placedElement.get_BoundingBox(view));
            placedElement.Location.Move(new XYZ(desiredLocation.U - viewportCenter.U, desiredLocation.V - viewportCenter.V, 0));
        }

        public static UV GetCenterPoint(BoundingBoxXYZ box)
        {
            // Midpoint of the box in X and Y, with Z dropped: Min (2, 4) and Max (6, 10) give (4,
            // 7).
            return new UV(((box.Max.X - box.Min.X) / 2) + box.Min.X, ((box.Max.Y - box.Min.Y) / 2) + box.Min.Y);
        }

        /// <summary>
        /// A null sheet returns an empty list; if an exception occurs, the instances collected so
        /// far are returned.
        /// </summary>
        public static List<ScheduleSheetInstance> GetScheduleViewsOnSheet(ViewSheet viewSheet)
        {
            List<ScheduleSheetInstance> Views = new List<ScheduleSheetInstance>();

            try
            {
                if (viewSheet != null)
                {
                    List<Element> elementsOfClass = Utilities.FilteredElementCollectorUtilities.GetElementsOfClass(viewSheet.Document, typeof(ScheduleSheetInstance));
                    if (elementsOfClass != null)
                        if (elementsOfClass.Count > 0)
                        {
                            List<ScheduleSheetInstance> ssi = elementsOfClass.Cast<ScheduleSheetInstance>().ToList();
                            if (ssi != null)
                                if (ssi.Count > 0)
                                    foreach (ScheduleSheetInstance s in ssi)
                                    {
                                        if (s != null)
                                            if (!(s.OwnerViewId == null || s.OwnerViewId == ElementId.InvalidElementId))
                                                if (s.OwnerViewId == viewSheet.Id)
                                                    Views.Add(s);
                                    }
                        }
                }
            }
            catch
            {
            }
            return Views;
        }

        /// <summary>
        /// Converts the viewport's box outline into a BoundingBoxXYZ. If the cast or GetBoxOutline
        /// throws, the element's own bounding box in the given view is returned instead.
        /// </summary>
        internal static BoundingBoxXYZ GetBoundingBoxWithoutLabel(Element viewPort, View view = null)
        {
            try
            {
                if (viewPort != null)
                {
                    Viewport vp = (Viewport)viewPort as Viewport;
                    Outline outline = vp.GetBoxOutline();
                    return new BoundingBoxXYZ()
                    {
                        Min = outline.MinimumPoint,
                        Max = outline.MaximumPoint,
                    };
                }
            }
            catch
            {
            }
            return viewPort.get_BoundingBox(view);
        }

        public static FamilySymbol GetTitleBlockSymbol(ViewSheet sheet)
        {
            return GetTitleBlockInstance(sheet).Symbol;
        }

        /// <summary>
        /// Returns the first FamilyInstance owned by the sheet whose category is title blocks, or
        /// null if there is none. An exception on one element only skips that element.
        /// </summary>
        public static FamilyInstance GetTitleBlockInstance(ViewSheet sheet)
        {
            FilteredElementCollector a = new FilteredElementCollector(sheet.Document, sheet.Id);
            a.OwnedByView(sheet.Id);
            IList<Element> titlePlacers = a.ToElements();
            foreach (Element titlePlacer in titlePlacers)
            {
                try
                {
                    if (titlePlacer is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)titlePlacer as FamilyInstance;
                        if (fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_TitleBlocks)
                            return fi;
                    }
                }
                catch
                {
                }
            }
            return null;
        }
    }
}
