/*
 * Builds one Revit assembly from the super components of the given family instances, their
 * lowest-level subcomponents and their hosted elements, and turns it to face a given direction. It
 * then creates the assembly views, dimensions and, when configured, sheet settings. A main
 * TransactionGroup wraps everything. An inner group is used twice: once around creation and
 * renaming, and once around the view, dimension and sheet steps. When renaming fails, the callback
 * decides between rolling back just the new assembly and cancelling everything, which rolls back
 * the main group. SetAssemblyTransform performs the rotation about Z around the instance's
 * location point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Sheet;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Openings;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly
{
    /// <summary>
    /// Stateless. Everything lives in the two static methods, and the transactions are created and
    /// ended within one call.
    /// </summary>
    public class AssemblyCreator
    {
        /// <summary>
        /// Creates one assembly from the super components of the given elements, their lowest level subcomponents and their hosted elements,
        /// then creates the assembly views, dimensions and sheet according to the assembly configuration.
        /// </summary>
        /// <param name="doc">The revit document where to create the assemblies</param>
        /// <param name="elements">The elements whose super components are used to create the assembly</param>
        /// <param name="assemblyName">The name to give to the assembly type</param>
        /// <param name="categoryId">The revit-category id to be used for the assembly name</param>
        /// <param name="transactionName">A transaction name to be used by the outside transaction group. Used if the created assemblies will be used for insertting openings or others that wait for signal of DocumentChanged event etc.</param>
        /// <param name="funcIfNameExists">A function to be called if assembly name already exists. It has to return true to continue with the duplicate name (although the assembly won't be created with duplicate name)
        /// or false to cancel assembly creation.
        /// </param>
        /// <param name="partListTemplate">Not used</param>
        /// <param name="takeOffTemplate">Not used</param>
        /// <param name="assemblyConfig">An object which contains parameter to dynamically generate assemblyviews and assembly-sheets</param>
        /// <param name="transformDirection">Direction to transform the assemblies</param>
        /// <param name="instance">A created instance to returned. The last created instance if there was more than one assembly created</param>
        /// <returns>True if the creation was cancelled and rolled back, otherwise false</returns>
        public static bool CreateAssemblyFromElementsXXX_2013(Document doc, List<FamilyInstance> elements, string assemblyName, ElementId categoryId
            , string transactionName, Func<bool> funcIfNameExists, ViewSchedule partListTemplate, ViewSchedule takeOffTemplate
            , AssemblyViewConfig assemblyConfig, XYZ transformDirection, out AssemblyInstance instance)
        {
            // instance ends as the last assembly kept, or null. isTransactionGroupRolledBack
            // becomes true only when funcIfNameExists returns false.
            instance = null;
            bool isTransactionGroupRolledBack = false; //true if cancelled

            // A null document or element list returns false without starting any transaction.
            if (doc != null && elements != null)
            {
                // Declared outside the try so the finally block can pass the same element list to
                // the dimension step.
                List<Element> linkElementshosted_Elements = new List<Element>();
                var dimensionConfig = FrameDimensionConfig.GetConfig(doc, AssemblyViewType.ElevationFront);

                //----------------------------------------------------------

                TransactionGroup transGroupMain = new TransactionGroup(doc, transactionName); //the main transaction that wraps all others
                // One group object reused twice: first around creation and renaming, then again in
                // the finally block around views and sheets.
                TransactionGroup transGroup = new TransactionGroup(doc, transactionName);
                Transaction transaction = new Transaction(doc, transactionName);
                // The preprocessor is attached again before every Start of the shared transaction
                // object.
                IFailuresPreprocessor fpa = new Tallenex.Revit.LE.Extentions.Assemblies.AssemblyFailuresPreprocessor();
                FailureHandlingUtilities.SetFailureHandling(ref transaction, fpa);

                //----------------------------------------------------------

                List<ElementId> createdAssemblies = new List<ElementId>();
                List<AssemblyInstance> createdInstances = new List<AssemblyInstance>();
                // Every change below sits inside this group, so ending it with Assimilate or
                // RollBack decides everything at once.
                transGroupMain.Start();

                try
                {
                    List<FamilyInstance> superComponents = new List<FamilyInstance>();
                    // Each input is replaced by its super component. Two inputs under the same
                    // super component add it twice.
                    foreach (FamilyInstance item in elements)
                    {
                        superComponents.Add(SubComponentsUtilities.GetSuperComponentFromElement(item));
                    }

                    //now I have the supercomponents
                    if (superComponents.Count > 0)
                    {
                        var assemblyElementsAll = new List<NameElementList>();

                        // Lowest-level subcomponents come first, and the hosted elements of each
                        // super component are appended. The whole list becomes the assembly
                        // members and the dimension input.
                        List<Element> allElementsLowList = SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponents);

                        foreach (var item2 in superComponents)
                        {
                            allElementsLowList.AddRange(StructuralUtilities.GetHostedElements(item2));
                        }

                        linkElementshosted_Elements = allElementsLowList;
                        // Exactly one entry is added, so the loop body runs once and a break
                        // inside it only leaves this loop.
                        assemblyElementsAll.Add(new NameElementList(assemblyName, allElementsLowList));

                        foreach (NameElementList elementsNames in assemblyElementsAll)
                        {
                            List<ElementId> idList = EPUtils.GetIds(elementsNames.Elements);
                            // If the given category cannot name the assembly, the first member's
                            // category is tried. If that is also invalid, no assembly is made.
                            if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, idList))
                            {
                                try
                                {
                                    categoryId = elementsNames.Elements[0].Category.Id;
                                }
                                catch
                                {
                                }
                            }
                            if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, idList))
                            {

                                try
                                {

                                    bool transGroup3RolledBack = false;
                                    // Starts the inner group for this assembly's creation and
                                    // rename.
                                    transGroup.Start();

                                    try
                                    {
                                        FailureHandlingUtilities.SetFailureHandling(ref transaction, fpa);
                                        // Creation and rotation share one transaction. It is
                                        // committed in finally, so the transaction is ended even
                                        // when Create throws.
                                        transaction.Start();
                                        try
                                        {
                                            instance = Autodesk.Revit.DB.AssemblyInstance.Create(doc, idList, categoryId);
                                            SetAssemblyTransform(instance, transformDirection);
                                        }
                                        finally
                                        {
                                            transaction.Commit();
                                        }


                                        // Renaming uses its own transaction, so a failed rename
                                        // can be handled after the assembly itself is committed.
                                        if (instance != null)
                                        {
                                            createdAssemblies.Add(instance.Id);
                                            createdInstances.Add(instance);
                                            FailureHandlingUtilities.SetFailureHandling(ref transaction, fpa);
                                            transaction.Start();

                                            try
                                            {
                                                if (!string.IsNullOrWhiteSpace(elementsNames.Name))
                                                {
                                                    if (instance.AssemblyTypeName != elementsNames.Name)
                                                    {
                                                        // Per the method's documentation, setting a name
                                                        // that already exists is the case that ends up in
                                                        // the catch below.
                                                        instance.AssemblyTypeName = elementsNames.Name;
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                try
                                                {
                                                    Category cat = instance.Category;
                                                }
                                                catch
                                                {
                                                    // If the instance can no longer be read, the loop
                                                    // ends without setting transGroup3RolledBack. The
                                                    // inner group is still assimilated.
                                                    break;
                                                }

                                                if (funcIfNameExists != null)
                                                {
                                                    // false means cancel: the inner group is still
                                                    // assimilated here, and the main group is rolled
                                                    // back at the end instead.
                                                    if (!funcIfNameExists())
                                                    {
                                                        isTransactionGroupRolledBack = true;
                                                        break;
                                                    }
                                                }
                                                // true, or no callback at all, keeps the run going
                                                // but drops this assembly. The inner group rollback
                                                // below removes it.
                                                transGroup3RolledBack = true;
                                            }
                                            finally
                                            {
                                                // Runs on the break paths too, so the rename
                                                // transaction is always ended before the group's
                                                // finally.
                                                transaction.Commit();
                                            }
                                        }


                                    }
                                    finally
                                    {
                                        if (!transGroup3RolledBack)
                                        {
                                            transGroup.Assimilate();
                                        }
                                        else
                                        {
                                            // Trace: the name exists and the callback returns
                                            // true. The group rolls back, both lists lose their
                                            // last entry, and instance falls back to the previous
                                            // one. Here the lists become empty, so instance is
                                            // null.
                                            transGroup.RollBack();
                                            createdAssemblies.RemoveAt(createdAssemblies.Count - 1);
                                            createdInstances.RemoveAt(createdInstances.Count - 1);
                                            instance = createdInstances.LastOrDefault();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs after a normal finish or any swallowed error, but not after a cancel.
                    if (!isTransactionGroupRolledBack)//if no cancellation
                    {
                        //----------------------
                        transGroup.Start();
                        try
                        {

                            FailureHandlingUtilities.SetFailureHandling(ref transaction, fpa);
                            transaction.Start();

                            try
                            {
                                // Regenerates so the new assembly is up to date before views are
                                // made from it.
                                doc.Regenerate();
                                // Replaces the id list with the assemblies returned for view
                                // creation from the kept instances.
                                createdAssemblies = AssemblyUtilities.GetCreatedAssembliesForViews(createdInstances);

                                AssemblyViewCreator.CreateAllAssemblyViews(doc, createdAssemblies, assemblyConfig);

                                AssemblyDimensionManager adm = new AssemblyDimensionManager();
                                adm.CreateDimensions(assemblyConfig, linkElementshosted_Elements);

                                // Sheet handling uses only the first created instance. When none
                                // exists, the exception is swallowed by the catch below.
                                if (assemblyConfig.GetViewParameters(AssemblyViewType.Sheet).CreateView)
                                {
                                    List<View> viewsToProcess = ViewUtilities.GetAllAssemblyViews(createdInstances[0]);
                                    SheetManager.HideViewsInAllAssemblyViews(createdInstances[0], assemblyConfig, viewsToProcess);
                                    SheetManager.ApplySheetTemplate(createdInstances[0], viewsToProcess, assemblyConfig);
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                try
                                {
                                    // Committed in its own try, so a failed commit does not stop
                                    // the group from being assimilated.
                                    transaction.Commit();
                                }
                                catch
                                {
                                }
                            }
                        }
                        finally
                        {
                            transGroup.Assimilate();
                        }
                    }
                }

                //----------------------
                if (!isTransactionGroupRolledBack)
                {
                    // Assimilate merges everything into a single undo step. RollBack undoes the
                    // assembly, its rename and any views.
                    transGroupMain.Assimilate();
                }
                else
                {
                    transGroupMain.RollBack();
                }
            }
            // true only for a cancel through funcIfNameExists. Creation failures that are caught
            // also return false.
            return isTransactionGroupRolledBack;
        }

        /// <summary>
        /// Sets the rotation of the Revit Assembly according to the specified transformDirection.
        /// </summary>
        /// <param name="instance">The assembly instance</param>
        /// <param name="transformDirection">Direction</param>
        static void SetAssemblyTransform(AssemblyInstance instance, XYZ transformDirection)
        {
            try
            {
                if (instance != null)
                {
                    XYZ startDirection = XYZ.BasisY.Negate();
                    double angle = startDirection.AngleOnPlaneTo(transformDirection, XYZ.BasisZ);
                    Transform tr = Transform.get_Rotation(Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationPointPoint(instance), XYZ.BasisZ, angle);
                    // The rotation's origin is replaced with the location point, so the transform
                    // maps the assembly's local origin onto that point. Any exception leaves the
                    // assembly as it was.
                    tr.Origin = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationPointPoint(instance);
                    instance.SetTransform(tr);
                }
            }
            catch
            { }
        }
    }
}
