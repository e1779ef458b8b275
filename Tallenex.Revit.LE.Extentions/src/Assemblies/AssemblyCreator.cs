/*
 * Builds Revit assembly instances from family instances and then creates views for them. Each
 * public method runs its inputs through GetSuperComponentFromElement and gathers their
 * lowest-level nested components into a named list. It then picks a valid naming category and
 * creates an assembly inside a transaction whose failures go to an AssemblyFailuresPreprocessor.
 * The type rename and the step that regenerates, removes repeated type names and creates views
 * each run in later transactions, so every phase is committed before the next starts. The third
 * method wraps all of this in transaction groups, so a declined name prompt can undo the whole
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Element = Autodesk.Revit.DB.Element;

namespace Tallenex.Revit.LE.Extentions.Assemblies
{
    /// <summary>
    /// Holds no state; every public method makes its own Transaction and reuses that one object for
    /// each phase by starting it again after each commit.
    /// </summary>
    public static class AssemblyCreator
    {
        #region elements

        /// <summary>
        /// Creates at most one assembly for fi and names its type assemblyName, adding a numeric
        /// suffix when the rename fails. Nothing is returned, so callers see the result only as
        /// changes in the document.
        /// </summary>
        public static void CreateAssemblyFromElement(FamilyInstance fi, Document doc, string assemblyName,
            string transactionName = "Create Assembly")
        {
            // Both checks run before any transaction is opened, so null input leaves the document
            // untouched.
            if (doc == null) return;
            if (fi == null) return;

            // Filled while t creates assemblies and read after that commit, because each type is
            // renamed in a separate transaction from the one that created it.
            var createdAssemblies = new Dictionary<AssemblyInstance, string>();

            var t = new Transaction(doc, transactionName);
            // The failure options must be attached before Start; SetClearAfterRollback(true) makes
            // Revit clear the transaction's failure messages if it is rolled back.
            var failOpt = t.GetFailureHandlingOptions();
            IFailuresPreprocessor preprocessor = new AssemblyFailuresPreprocessor();

            failOpt.SetFailuresPreprocessor(preprocessor);
            failOpt.SetClearAfterRollback(true);
            t.SetFailureHandlingOptions(failOpt);

            t.Start();

            // Ids of the created assemblies; later reduced to one per type name and passed on to
            // view creation.
            var uniqueIds = new List<ElementId>();
            // Becomes true only if the creation loop finishes without an exception escaping to the
            // outer catch. The rename and view phases run only when it is true.
            var success = false;

            try
            {
                var superComponents = new List<FamilyInstance>();
                superComponents.Add(fi.GetSuperComponentFromElement());

                var parts = new List<KeyValuePair<FamilyInstance, List<Element>>>();

                // A return here still runs the finally block, which commits t; success is still
                // false there, so nothing else happens.
                if (superComponents.Count <= 0)
                    return;

                // The matching Progress.Hide sits in the finally of the rename phase, which runs
                // only when success is true.
                Progress.Show("Creating Assemblies..", true);

                #region search for multi assemblies

                var nameElementLists = new List<NameElementList>();

                foreach (var component in superComponents)
                {
                    var subcovered = new List<Element>();
                    // The list is passed by ref and filled with the lowest-level components; a
                    // component without sub-components is added itself, so a plain instance still
                    // gives one member.
                    component.GetAllLowestLevelSubcomonents(ref subcovered);

                    if (!component.HasSubComponents())
                    {
                        subcovered.Add(component);
                    }

                    nameElementLists.Add(new NameElementList(assemblyName, subcovered));
                }

                #endregion

                AssemblyInstance assembly = null;
                // Starts from fi's own category. It is replaced by the first member's category
                // only if Revit rejects it as a naming category for these ids.
                var categoryId = fi.Category.Id;

                foreach (var nel in nameElementLists)
                {
                    var ids = new List<ElementId>();

                    foreach (var elm in nel.Elements)
                    {
                        ids.Add(elm.Id);
                    }


                    // IsValidNamingCategory tells whether an assembly of these members can take
                    // its name from the category. If it cannot, the first member's category is
                    // tried. The empty catch covers an empty list, where Elements[0] throws, and a
                    // member whose Category is null, and leaves categoryId as it was.
                    if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                    {
                        try
                        {
                            categoryId = nel.Elements[0].Category.Id;
                        }
                        catch
                        {
                        }
                    }

                    // Checked again after the fallback; if it is still invalid, no assembly is
                    // made for this list and nothing is recorded.
                    if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                    {
                        try
                        {
                            // Create throws on ids Revit cannot assemble; the catch moves on to
                            // the next list instead of leaving the whole try block.
                            assembly = AssemblyInstance.Create(doc, ids, categoryId);

                            if (assembly != null)
                            {
                                uniqueIds.Add(assembly.Id);
                                createdAssemblies.Add(assembly, nel.Name);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                success = true;
            }
            catch
            {
            }
            finally
            {
                // Runs even after an exception, so assemblies created before the failure are kept
                // and committed before any rename is tried.
                t.Commit();
                if (success)
                {
                    try
                    {
                        t.Start();

                        var x = 1;
                        // Caps the suffix retries at one more than the number of ElementType
                        // elements in the document. For example, 500 types give 501, so retries
                        // stop once n passes 501.
                        var typeCount = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).GetElementCount() + 1;


                        foreach (var createdPair in createdAssemblies)
                        {
                            var nameRedundant = createdPair.Value;
                            // n starts at 1 because x is fixed at 1; each failed rename retries
                            // with the stored name plus n, for example "Wall" then "Wall1",
                            // "Wall2", until a set succeeds or more suffixes than types were tried.
                            for (var n = (x <= 1) ? 1 : x; ; n++)
                            {
                                try
                                {
                                    // A blank or whitespace name skips the setter and breaks at
                                    // once, so the assembly keeps the type name Revit gave it.
                                    if (!string.IsNullOrWhiteSpace(nameRedundant))
                                    {
                                        createdPair.Key.AssemblyTypeName = nameRedundant;
                                    }

                                    break;
                                }
                                catch (Exception e)
                                {
                                    try
                                    {
                                        // Reading Category is used as a probe. If even that
                                        // throws, the assembly is treated as unusable and no more
                                        // suffixes are tried for it.
                                        var cat = createdPair.Key.Category;
                                    }
                                    catch (Exception exv)
                                    {
                                        break;
                                    }

                                    if (n > typeCount)
                                    {
                                        break;
                                    }

                                    // The suffix is always added to the stored name rather than to
                                    // the last try, so the attempts are "Wall1", "Wall2" and so
                                    // on, never "Wall12".
                                    nameRedundant = createdPair.Value + n.ToString();
                                    continue;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Hides the progress display before the renames are committed, whether or
                        // not the rename loop threw.
                        Progress.Hide();

                        // Commits the renames made so far, including those before an exception
                        // that left the loop early.
                        t.Commit();

                        try
                        {
                            t.Start();
                            // Regenerating first brings the new assemblies and type names up to
                            // date before they are read and passed to view creation.
                            doc.Regenerate();

                            // Keeps one id per assembly type name, so views are not created twice
                            // for assemblies that share a type.
                            uniqueIds = GetUniqeAssemblies(doc, uniqueIds);

                            var createViews = AssemblyViewCreator.CreateAllAssemblyViews(doc, uniqueIds);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            try
                            {
                                // Wrapped in its own try because t may not be in a started state
                                // if Start or an earlier step threw.
                                t.Commit();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the lowest-level components of every input into one list and creates a single
        /// assembly from it, using the caller's categoryId first. If the rename fails, it shows a
        /// message and deletes the assembly instead of retrying with suffixes.
        /// </summary>
        public static void CreateAssemblyFromElements(List<FamilyInstance> elements, Document doc, string assemblyName,
            ElementId categoryId, string transactionName = "Create Assembly")
        {
            // An empty list passes this check; superComponents then stays empty, success stays
            // false, and only the empty creation transaction is committed.
            if (doc == null || elements == null) return;

            Dictionary<AssemblyInstance, string> createdAssemblies = new Dictionary<AssemblyInstance, string>();

            var t = new Transaction(doc, transactionName);
            var failOpt = t.GetFailureHandlingOptions();
            IFailuresPreprocessor preprocessor = new AssemblyFailuresPreprocessor();

            failOpt.SetFailuresPreprocessor(preprocessor);
            failOpt.SetClearAfterRollback(true);
            t.SetFailureHandlingOptions(failOpt);

            t.Start();

            List<ElementId> uniqueIds = new List<ElementId>();
            bool success = false;

            try
            {
                List<FamilyInstance> superComponents = new List<FamilyInstance>();
                foreach (FamilyInstance fi in elements)
                {
                    superComponents.Add(
                        fi.GetSuperComponentFromElement());
                }


                List<KeyValuePair<FamilyInstance, List<Element>>> parts =
                    new List<KeyValuePair<FamilyInstance, List<Element>>>();

                if (superComponents.Count > 0)
                {
                    #region search for multi assemblies

                    List<NameElementList> nameElementLists = new List<NameElementList>();

                    #region search lowest level only

                    var elementsToSort = new List<Element>();
                    foreach (var element in superComponents)
                    {
                        // Every component appends to the same elementsToSort by ref, so all inputs
                        // end up as members of one assembly.
                        element.GetAllLowestLevelSubcomonents(ref elementsToSort);

                        if (!element.HasSubComponents())
                        {
                            elementsToSort.Add(element);
                        }
                    }

                    // Only one NameElementList is built here, so the loop below runs once.
                    nameElementLists.Add(new NameElementList(assemblyName, elementsToSort));

                    #endregion

                    AssemblyInstance assembly = null;
                    foreach (var nel in nameElementLists)
                    {
                        List<ElementId> ids = new List<ElementId>();

                        foreach (var elm in nel.Elements)
                        {
                            ids.Add(elm.Id);
                        }

                        // Any fallback overwrites only the local copy of the categoryId parameter;
                        // the caller's value is unchanged.
                        if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                        {
                            try
                            {
                                categoryId = nel.Elements[0].Category.Id;
                            }
                            catch
                            {
                            }
                        }

                        if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                        {
                            try
                            {
                                assembly = AssemblyInstance.Create(doc, ids, categoryId);

                                if (assembly != null)
                                {
                                    uniqueIds.Add(assembly.Id);
                                    createdAssemblies.Add(assembly, nel.Name);
                                }
                            }
                            catch (Exception e)
                            {
                                continue;
                            }
                        }
                    }

                    #endregion

                    success = true;
                }
            }
            catch
            {
            }
            finally
            {
                t.Commit();
                if (success)
                {
                    try
                    {
                        t.Start();

                        var x = 1;


                        foreach (var createdPair in createdAssemblies)
                        {
                            var nameRedundant = createdPair.Value;

                            try
                            {
                                if (!string.IsNullOrWhiteSpace(nameRedundant))
                                {
                                    // When the setter throws, the catch decides between skipping
                                    // and deleting.
                                    createdPair.Key.AssemblyTypeName = nameRedundant;
                                }
                            }
                            catch (Exception e)
                            {
                                try
                                {
                                    // If the assembly cannot even be read, it is skipped with no
                                    // message and is not deleted.
                                    var cat = createdPair.Key.Category;
                                }
                                catch (Exception exv)
                                {
                                    continue;
                                }

                                MessageBoxUtilities.ShowMessage("Elements have duplicate Mark values", MessageBoxIcon.Asterisk);
                                // The deletion runs inside the rename transaction, so it is
                                // committed with the successful renames. The deleted assembly's id
                                // stays in uniqueIds.
                                ElementInfoCS.DeleteElement(createdPair.Key);
                                continue;
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        t.Commit();
                        try
                        {
                            t.Start();
                            doc.Regenerate();

                            uniqueIds = GetUniqeAssemblies(doc, uniqueIds);
                            var createViews = AssemblyViewCreator.CreateAllAssemblyViews(doc, uniqueIds);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            try
                            {
                                t.Commit();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like CreateAssemblyFromElements, but it also turns the assembly to face wall.Orientation
        /// and asks funcIfNameExists what to do when the rename fails. It returns true only when
        /// that callback returns false; the outer group is then rolled back and the document is
        /// left as it was before the call. In every other case, including null input, it returns
        /// false.
        /// </summary>
        public static bool CreateAssemblyFromElementsXXX(List<FamilyInstance> elements, Document doc,
            string assemblyName,
            ElementId categoryId, string transactionName, Func<bool> funcIfNameExists, Wall wall)
        {
            bool failed = false;

            if (doc == null || elements == null) return failed;


            Dictionary<AssemblyInstance, string> createdAssemblies = new Dictionary<AssemblyInstance, string>();

            // tgr spans the whole call. tg is started again for each assembly and for the view
            // phase, and t is reused inside tg.
            TransactionGroup tgr = new TransactionGroup(doc, transactionName);
            TransactionGroup tg = new TransactionGroup(doc, transactionName);
            Transaction t = new Transaction(doc, transactionName);

            IFailuresPreprocessor preprocessor = new AssemblyFailuresPreprocessor();

            // Called again before each later Start of t, so every phase runs with the same
            // preprocessor attached.
            FailureHandlingUtilities.SetFailureHandling(ref t, preprocessor);

            List<ElementId> uniqueIds = new List<ElementId>();

            // Started before the try, so the code after the finally always either assimilates it
            // or rolls it back.
            tgr.Start();
            bool windowCloseAction = false;
            try
            {
                List<FamilyInstance> superComponents = new List<FamilyInstance>();
                foreach (FamilyInstance fi in elements)
                {
                    superComponents.Add(
                        fi.GetSuperComponentFromElement());
                }

                List<KeyValuePair<FamilyInstance, List<Element>>> parts =
                    new List<KeyValuePair<FamilyInstance, List<Element>>>();

                if (superComponents.Count > 0)
                {
                    List<NameElementList> nameElementLists = new List<NameElementList>();
                    List<Element> elementsToSort = new List<Element>();
                    foreach (FamilyInstance element in superComponents)
                    {
                        // Each component gets its own list, which is then appended, so a
                        // component's sub-components are added only to its own list.
                        List<Element> subcomponents = new List<Element>();
                        element.GetAllLowestLevelSubcomonents(ref subcomponents);

                        if (!element.HasSubComponents())
                        {
                            subcomponents.Add(element);
                        }

                        elementsToSort.AddRange(subcomponents);
                    }

                    nameElementLists.Add(new NameElementList(assemblyName, elementsToSort));

                    AssemblyInstance assembly = null;
                    foreach (var nel in nameElementLists)
                    {
                        List<ElementId> ids = new List<ElementId>();

                        foreach (var elm in nel.Elements)
                        {
                            ids.Add(elm.Id);
                        }


                        if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                        {
                            try
                            {
                                categoryId = nel.Elements[0].Category.Id;
                            }
                            catch
                            {
                            }
                        }

                        #region INTERNAL TRANS

                        if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                        {
                            try
                            {
                                bool doRollback = false;

                                #region MAIN TRANS

                                // tg groups the creation and the rename, so a failed rename can
                                // undo the assembly as well.
                                tg.Start();
                                {
                                    t.Start();
                                    {
                                        assembly = AssemblyInstance.Create(doc, ids, categoryId);

                                        var xyz = XYZ.BasisY.Negate();
                                        // alpha is the angle measured counterclockwise about Z
                                        // from -Y to the wall's orientation. A wall facing -Y
                                        // gives 0, and one facing +X gives π/2.
                                        var alpha = xyz.AngleOnPlaneTo(wall.Orientation, XYZ.BasisZ);

                                        // The rotation is about the vertical axis through the
                                        // assembly's location point; setting Origin to that same
                                        // point keeps the assembly in place while its axes turn by
                                        // alpha.
                                        var trans = Transform.get_Rotation(
                                            assembly.GetLocationPointPoint(), XYZ.BasisZ, alpha);

                                        trans.Origin = assembly.GetLocationPointPoint();

                                        assembly.SetTransform(trans);
                                    }
                                    // Commits the creation and rotation inside tg before the
                                    // rename is tried in a new transaction.
                                    t.Commit();


                                    // If Create had thrown, control would already be in the catch
                                    // below, which rolls back t and tg.
                                    if (assembly != null)
                                    {
                                        uniqueIds.Add(assembly.Id);

                                        FailureHandlingUtilities.SetFailureHandling(ref t, preprocessor);

                                        #region INTERNAL RENAME TRIES

                                        t.Start();
                                        {
                                            try
                                            {
                                                if (!string.IsNullOrWhiteSpace(nel.Name))
                                                {
                                                    assembly.AssemblyTypeName = nel.Name;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                try
                                                {
                                                    var cat = assembly.Category;
                                                }
                                                catch (Exception exv)
                                                {
                                                    // Breaking here leaves the loop over name lists after
                                                    // closing t and tg; the outer finally then runs.
                                                    t.RollBack();
                                                    tg.RollBack();
                                                    break; ;
                                                }

                                                // A null callback or one that returns true leads to
                                                // doRollback, so only this assembly is undone. A
                                                // false return flags a cancel and leaves the loop.
                                                if (funcIfNameExists != null)
                                                {
                                                    var result = funcIfNameExists.Invoke();

                                                    if (!result)
                                                    {
                                                        windowCloseAction = true;
                                                        t.RollBack();
                                                        tg.RollBack();
                                                        break;
                                                    }
                                                }

                                                // tg is rolled back after t commits, which undoes
                                                // both the creation and the failed rename for this
                                                // list. The assembly's id is still in uniqueIds.
                                                doRollback = true;
                                            }
                                        }
                                        t.Commit();

                                        #endregion
                                    }
                                }

                                // Assimilate merges the creation and rename transactions into tg's
                                // single undo entry.
                                if (doRollback == false)
                                    tg.Assimilate();
                                else
                                {
                                    tg.RollBack();
                                }

                                #endregion
                            }
                            catch (Exception e)
                            {
                                // The status checks avoid rolling back a transaction or group that
                                // is not started, such as when Create threw after t began but
                                // before tg closed.
                                if (t.GetStatus() == TransactionStatus.Started)
                                    t.RollBack();
                                if (tg.GetStatus() == TransactionStatus.Started)
                                    tg.RollBack();
                                continue;
                            }
                        }
                        #endregion
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // After a cancel, the view phase is skipped entirely because tgr will be rolled
                // back anyway.
                if (!windowCloseAction)
                {
                    tg.Start();
                    {
                        FailureHandlingUtilities.SetFailureHandling(ref t, preprocessor);

                        t.Start();
                        {
                            try
                            {
                                doc.Regenerate();

                                uniqueIds = GetUniqeAssemblies(doc, uniqueIds);
                                var createViews = AssemblyViewCreator.CreateAllAssemblyViewsSmartWalls(doc, uniqueIds);
                            }
                            catch
                            {
                            }
                            finally
                            {
                                try
                                {
                                    t.Commit();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // The view transaction is merged into its own group and then into tgr.
                    tg.Assimilate();
                }
            }

            if (!windowCloseAction)
            {
                // Merges every assembly group and the view group into one undo entry for the whole
                // call.
                tgr.Assimilate();
            }
            else
            {
                tgr.RollBack();
                failed = true;
            }

            return failed;
        }


        #endregion

        #region List Assembly

        /// <summary>
        /// Keeps the first entry for each Name, in input order, and skips null entries. For
        /// example, [A(x), B, A(y)] gives [A(x), B]. If an exception occurs, the entries gathered
        /// so far are returned.
        /// </summary>
        private static List<NameElementList> GetUniqueNames(List<NameElementList> forAssembly)
        {
            var uniqueAssemblies = new List<NameElementList>();
            try
            {
                foreach (var name in forAssembly)
                {
                    if (name != null)
                    {
                        if (!uniqueAssemblies.Any(x => x.Name == name.Name))
                        {
                            uniqueAssemblies.Add(name);
                        }
                    }
                }
            }
            catch
            {
            }

            return uniqueAssemblies;
        }

        /// <summary>
        /// Returns the ids of the created assemblies, keeping only the first one for each assembly
        /// type name. Null and invalid ids, repeated ids compared by IntegerValue, and ids that do
        /// not resolve to an AssemblyInstance are dropped. For example, ids 10, 11 and 10, where 10
        /// and 11 both have type "W", give [10].
        /// </summary>
        private static List<ElementId> GetUniqeAssemblies(Document doc, List<ElementId> createdAssemblies)
        {
            List<ElementId> result = new List<ElementId>();

            List<String> assemblyNames = new List<string>();

            try
            {
                foreach (var elId in createdAssemblies)
                {
                    if (elId != null && elId != ElementId.InvalidElementId)
                    {
                        if (!result.Any(x => x.IntegerValue == elId.IntegerValue))
                        {
                            try
                            {
                                var assem =
                                    ElementInfoCS.GetElement(doc, elId) as AssemblyInstance;

                                // The type name is read after the rename and regeneration, so this
                                // compares the final names.
                                if (assem != null && !assemblyNames.Contains(assem.AssemblyTypeName))
                                {
                                    assemblyNames.Add(assem.AssemblyTypeName);
                                    result.Add(elId);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        #endregion

        #region Name

        /// <summary>
        /// Reads the "FM SortMark" parameter as a string. It returns the empty string when the
        /// element is null, the parameter is missing or reading it throws.
        /// </summary>
        private static string GetAssemblyName(Element superComponent)
        {
            var name = "";

            try
            {
                if (superComponent != null)
                {
                    var parameter = superComponent.get_Parameter("FM SortMark");
                    if (parameter != null)
                    {
                        name = parameter.AsString();
                    }
                }
            }
            catch
            {
            }

            return name;
        }

        #endregion

        #region SubComponents

        /// <summary>
        /// Collects the element's sub-components depth-first into result, which is passed by ref.
        /// An element whose Id is already in result is neither added again nor recursed into. A
        /// family instance that has its own sub-components is added before its children.
        /// </summary>
        private static void GetAllSubcomonents(FamilyInstance superComponent, ref List<Element> result)
        {
            try
            {
                if (superComponent != null)

                {
                    var subcomponents = superComponent.GetSubComponents();
                    if (subcomponents != null && subcomponents.Count > 0)
                    {
                        foreach (var e in subcomponents)
                        {
                            if (e != null && !result.Any(x => x.Id == e.Id))
                            {
                                result.Add(e);

                                if (e is FamilyInstance)
                                {
                                    var fi = e as FamilyInstance;
                                    var subs = fi.GetSubComponents();

                                    if (fi != null && subs != null && subs.Count > 0)
                                    {
                                        // The recursion uses the same result list, so the
                                        // duplicate check also covers components found at other
                                        // levels.
                                        GetAllSubcomonents(fi, ref result);
                                    }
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

        #endregion

        #region GroupAssembl

        /// <summary>
        /// Walks up the SuperComponent chain and returns the topmost family instance, adding one to
        /// levelNest for each step. For example, an instance two levels below the top, starting
        /// from 0, ends with levelNest at 2.
        /// </summary>
        private static FamilyInstance GetNestLevelNext(FamilyInstance familyInstance, ref int levelNest)
        {
            if (familyInstance.SuperComponent != null)
            {
                levelNest = levelNest + 1;
                // If the parent is not a FamilyInstance, the level has already been counted, but
                // the current instance is returned as the top.
                FamilyInstance superComponent = familyInstance.SuperComponent as FamilyInstance;
                if (superComponent != null)
                {
                    return GetNestLevelNext(superComponent, ref levelNest);
                }
            }

            return familyInstance;
        }

        #endregion
    }
}
