/*
 * Helpers for Revit views. They make levels and grids visible in the active view, duplicate views
 * with detailing either through the API or by sending Revit's keyboard shortcut, and look up
 * views, view family types, assembly views and view templates. Other helpers create 3D and plan
 * views, place a view on a sheet, and set scale or template parameters. Most methods catch their
 * own exceptions, log them through DebugUtilities.WriteLine, and return null, false or an empty
 * list instead of throwing, so callers must check what they get back. The methods that change the
 * model need a transaction opened by the caller, as the Revit API requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Serializations.KeyboardShortcuts;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Mui;
using forms = System.Windows.Forms;
using Parameter = Autodesk.Revit.DB.Parameter;
namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class ViewUtilities
    {
        /// <summary>
        /// Turns on the Levels and Grids categories in the active view, then every hidden
        /// subcategory of each. Each change has its own try block, so a refused change does not
        /// stop the rest. The outer catch silently ends the method on any other failure.
        /// </summary>
        public static void SetFullVisibilityForCategory(ExternalCommandData commandData)
        {
            try
            {

                if (commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Levels]) == false)
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Levels], true);
                    }
                    catch { }
                }

                if (commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Grids]) == false)
                {
                    try
                    {
                        commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Grids], true);
                    }
                    catch { }
                }

                var categoryLevel = commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Levels];
                // Subcategories are walked only when the category exists and has at least one
                // subcategory.
                if (categoryLevel != null && categoryLevel.SubCategories != null && categoryLevel.SubCategories.Size > 0)
                {
                    foreach (var category in categoryLevel.SubCategories)
                    {
                        var cat = ((Category)category);
                        if (cat != null && cat.get_Visible(commandData.Application.ActiveUIDocument.ActiveView) == false)
                        {
                            try
                            {
                                cat.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                            }
                            catch { }
                        }
                    }
                }

                // The same subcategory pass is repeated for grids.
                var categoryGrid= commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Grids];
                if (categoryGrid != null && categoryGrid.SubCategories != null && categoryGrid.SubCategories.Size > 0)
                {
                    foreach (var category in categoryGrid.SubCategories)
                    {
                        var cat = ((Category)category);
                        if (cat != null && cat.get_Visible(commandData.Application.ActiveUIDocument.ActiveView) == false)
                        {
                            try
                            {
                                cat.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                            }
                            catch { }
                        }
                    }
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// Duplicates the active view with detailing by replaying Revit's own command shortcut
        /// instead of calling View.Duplicate. The method refuses to run on a sheet, and it also
        /// stops when no shortcut is bound to ID_DUPLICATE_WITH_DETAILING. It then asks the user
        /// how many copies to make.
        /// </summary>
        public static void ViewDuplicateWithDetailing(UIApplication uIApplication)
        {
            try
            {
                Application app = uIApplication.Application;
                Document doc = uIApplication.ActiveUIDocument.Document;
                if (doc.ActiveView.ViewType == ViewType.DrawingSheet)
                {
                    Utilities.ShowText(Localization.GetString("message054"));
                    return;
                }
                // RevitShortcuts.Init returning null and an empty shortcut list lead to the same
                // message053 prompt and an early return.
                RevitShortcuts revitShortcuts = RevitShortcuts.Init(app);
                if (revitShortcuts == null)
                {
                    var message = Localization.GetString("message053");
                    MessageBoxUtilities.ShowMessage1(message, forms.MessageBoxIcon.Asterisk);


                    return;
                }
                var keys = revitShortcuts.GetShortcuts("ID_DUPLICATE_WITH_DETAILING");
                if (keys.Count == 0)
                {
                    var message = Localization.GetString("message053");
                    MessageBoxUtilities.ShowMessage1(message, forms.MessageBoxIcon.Asterisk);


                    return;
                }
                FormGetValue form = new FormGetValue(Localization.GetString("globalCaptionDuplicateWithDetailing"), typeof(int), Localization.GetString("globalCaptionNumberOfViews"));
                form.ShowDialog();
                if (form.DialogResult == forms.DialogResult.OK)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(View)).WhereElementIsNotElementType();
                    foreach (View view in collector)
                    {

                    }
                    // Non-numeric text makes Convert.ToInt32 throw; the outer catch logs the error
                    // and nothing is sent. Zero or a negative count sends no keys. Entering 3
                    // sends keys[0] three times, producing three duplicates.
                    int viewCount = Convert.ToInt32(form.tbValue.Text);
                    for (int i = 0; i < viewCount; i++)
                    {
                        SendKeys2Revit.Keys(keys[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ViewDuplicateWithDetailing(Autodesk.Revit.ApplicationServices.Application app) ", ex);
            }
        }
        /// <summary>
        /// Returns the assembly instance tied to the view. It returns null when the view is null,
        /// when the lookup finds no element, when the element is not an AssemblyInstance, or when
        /// an exception is logged.
        /// </summary>
        public static AssemblyInstance GetAssemblyInstance(View view)
        {
            
            try
            {
                if (view == null)
                {
                    return null;
                }
                var el = ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId);
                if (el != null)
                {
                    var assemblyInstance = el as AssemblyInstance;
                    return assemblyInstance;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAssemblyInstance(View view)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Duplicates the view through the API with its detailing and can optionally rename the
        /// copy. The document is regenerated after duplication, before the new element is fetched
        /// by id, and again after renaming. Any failure, including a null view, is logged and null
        /// is returned.
        /// </summary>
        public static View DuplicateWithDetailing(View view, string newName = null)
        {
            
            try
            {
                var dupId = view.Duplicate(ViewDuplicateOption.WithDetailing);
                DocumentManager.RegenerateDocument(view.Document);
                var panelView = ElementInfoCS.GetElement(view.Document, dupId) as View;
                if (newName != null)
                {
                    // If the new name is rejected, the error is swallowed and the copy keeps the
                    // name Revit assigned it.
                    try
                    {
                        panelView.Name = newName;
                    }
                    catch { }
                }

                DocumentManager.RegenerateDocument(view.Document);
                return panelView;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DuplicateWithDetailing(View view, string newName = null)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Finds a view by exact, case-sensitive name and view type. Elements that are not views
        /// get ViewType.Undefined and a null name, so they match only those values.
        /// </summary>
        public static View GetView(Document document, string viewName, ViewType viewType)
        {
            try
            {
                var elems = FilteredElementCollectorUtilities.GetElementsOfClass(document, typeof(View));

                var views = from item
                                in elems
                            select new
                            {
                                item,
                                v = item as View
                            } into a
                            select new
                            {
                                a,
                                vt = a.v == null ? ViewType.Undefined : a.v.ViewType
                            } into a
                            select new
                            {
                                a,
                                vn = a.a.v == null ? null : a.a.v.Name
                            } into a
                            where
                                a.a.vt == viewType
                                &&
                                a.vn == viewName
                            select a.a.a.item;

                var views_ = views.ToList();
                // A result is returned only for a unique match. For example, two FloorPlan views
                // both named "Level 1" give null, just as no match does.
                if (views_.Count == 1)
                {
                    return views_.FirstOrDefault() as View;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Creates an isometric 3D view from the first 3D view family type. It keeps that view's
        /// eye position and up direction and replaces its forward direction with viewDirection.
        /// </summary>
        public static View3D NewView3D(Document doc, XYZ viewDirection)
        {
            View3D view = null;

            try
            {
                view = Autodesk.Revit.DB.View3D.CreateIsometric(doc, GetViewFamilyType(doc, ViewFamily.ThreeDimensional).Id);
                ViewOrientation3D VO = new ViewOrientation3D(view.GetOrientation().EyePosition, view.GetOrientation().UpDirection, viewDirection);
                // The view is assigned before the orientation is set, so if re-orienting throws,
                // the created but unrotated view is still returned. If no 3D view family type
                // exists, the view stays null.
                view.SetOrientation(VO);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  NewView3D creation error", ex);
            }
            return view;
        }

        /// <summary>
        /// Creates a plan view of the given family, for example FloorPlan or CeilingPlan, on the
        /// given level and names it.
        /// </summary>
        public static ViewPlan NewViewPlan(Document document, string name, Level lev, ViewFamily viewPlanType)
        {
            ViewPlan viewPlan = null;
            try
            {

                viewPlan = ViewPlan.Create(document, GetViewFamilyType(document, viewPlanType).Id, lev.Id);
                // If renaming throws, the plan already exists and is returned with its default
                // name.
                viewPlan.Name = name;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewViewPlan(Document document, string name, Level lev, ViewPlanType viewPlanType)", ex);
            }
            return viewPlan;
        }

        /// <summary>
        /// Returns the first ViewFamilyType of the requested family in collector order, or null if
        /// the document has none or the query fails.
        /// </summary>
        public static ViewFamilyType GetViewFamilyType(Document document, ViewFamily viewFamily)
        {
            ViewFamilyType viewFamilyType = null;
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfClass(typeof(ViewFamilyType));
                var viewFamType = from elem
                                      in collector

                                  select new
                                  {
                                      elem,
                                      vftype = elem as ViewFamilyType
                                  } into v
                                  where v.vftype.ViewFamily == viewFamily
                                  select v.vftype;
                viewFamilyType = viewFamType.FirstOrDefault();


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetViewFamilyType(Document document, ViewFamily viewFamily)", ex);

            }
            return viewFamilyType;

        }

        /// <summary>
        /// Places a view on a sheet with its center at the given sheet coordinates. U and V become
        /// X and Y, and Z is 0.
        /// </summary>
        public static bool AddView(ViewSheet viewSheet, View viewToAddOnSheet, UV newLocCenter)
        {
            Document doc;
            try
            {
                doc = viewSheet.Document;

                // Viewport.CanAddViewToSheet is checked first, so a view the sheet cannot take
                // gives false without an exception. True is returned only after a viewport has
                // been created.
                if (Viewport.CanAddViewToSheet(doc, viewSheet.Id, viewToAddOnSheet.Id))
                {
                    Viewport viewPort = Viewport.Create(doc, viewSheet.Id, viewToAddOnSheet.Id, new XYZ(newLocCenter.U, newLocCenter.V, 0));
                    return true;

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddView(ViewSheet newSheet, View neededViewOnSheet, UV newLocCenter)", ex);
            }
            return false;
        }
        /// <summary>
        /// Copies the view-template parameters of original onto view. Errors are logged, not
        /// thrown.
        /// </summary>
        public static bool ApplyTemplate(View view, View original)
        {

            try
            {
                view.ApplyViewTemplateParameters(original);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ApplyTemplate(View result, View original)", ex);
            }
            return false;
        }


        /// <summary>
        /// Sets the view scale; the default 100 means 1:100. A null view is skipped, and any
        /// exception from the setter is swallowed.
        /// </summary>
        public static void SetViewScale (View view , int scale = 100)
        {
            try
            {
                if (view!=null)
                {
                    view.Scale = scale;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scans every non-type view in the assembly's document and keeps those whose
        /// AssociatedAssemblyInstanceId matches the assembly. A null assembly gives an empty list.
        /// </summary>
        public static List<View> GetAllAssemblyViews(AssemblyInstance assembly)
        {
            List<View> elems = new List<View>();
            try
            {
                if (assembly != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(assembly.Document);
                    collector.OfClass(typeof(View)).WhereElementIsNotElementType();
                    foreach (var item in collector)
                    {
                        var view = item as View;
                        if (view != null)
                        {
                            // Each view is checked in its own try block, so one failing view does
                            // not stop the scan.
                            try
                            {
                                if (view.AssociatedAssemblyInstanceId == assembly.Id)
                                {
                                    elems.Add(view);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return elems;
        }

        /// <summary>
        /// Collects non-view elements of the Viewers category that can be hidden in the given view,
        /// are not the view itself, and are currently shown in it.
        /// </summary>
        public static List<Element> GetViewsBelongingToView(View view)
        {


            try
            {
                int id = view.Id.IntegerValue;
                FilteredElementCollector collector = new FilteredElementCollector(view.Document);
                collector.OfCategory(BuiltInCategory.OST_Viewers).WhereElementIsNotElementType();
                var inViewSchedules = new List<Element>();
                foreach (var item in collector)
                {
                    if (item != null && !(item is View))
                    {
                        try
                        {
                            // CanBeHidden is tested before IsHidden, and any per-element exception
                            // skips just that element.
                            if (item.CanBeHidden(view) && item.Id != view.Id && !item.IsHidden(view))
                            {
                                inViewSchedules.Add(item);
                            }
                        }
                        catch { }
                    }
                }

                return inViewSchedules;
            }
            catch (Exception ex)
            {
                // Unlike the other list helpers, this method returns null rather than an empty
                // list when the whole query fails.
                DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns every view in the document whose IsTemplate flag is set.
        /// </summary>
        public static List<View> GetViewTemplatesInDocument(Document doc)
        {
            List<View> templates = new List<View>();
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(View));
                foreach (var item in collector)
                {
                    var view = item as View;
                    if (view != null && view.IsTemplate)
                    {
                        templates.Add(view);
                    }
                }
            }
            catch
            {

            }
            return templates;
        }
    }
}
