/*
 * Builds Revit assemblies from family instances. Each input is lifted to its super-component and
 * expanded to its lowest-level sub-components, and the resulting element ids are passed to
 * AssemblyInstance.Create under a naming category. If that category is invalid, the first
 * element's category is used instead. Work is split into a create step, a rename step and a view
 * step, each committed separately, and views are built only for the assemblies that
 * GetUniqeAssemblies keeps. The public variants differ in how many assemblies they build and in
 * what they do when the requested type name is rejected: retry with a numeric suffix, show a
 * message and delete, or consult a callback that can roll back a whole TransactionGroup.
 * Exceptions are caught and ignored at most steps, so a failure shows up only as fewer assemblies,
 * names or views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using KeyValuePair = System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.AssemblyInstance, string>;

namespace Tallenex.Revit.LorroZo.Assemblies
{
    /// <summary>
    /// Holds no state; every public method builds its own Transaction (and, in the wall variant,
    /// TransactionGroups) on the given document and restarts that same Transaction object between
    /// phases.
    /// </summary>
    public static class AssemblyCreator
    {
        /// <summary>
        /// Builds one assembly for the super-component of fi. It then sets the assembly type name,
        /// appending 1, 2, 3… to assemblyName while the name clashes with an existing AssemblyType.
        /// Finally it creates views. Nothing happens when doc or fi is null.
        /// </summary>
        public static void CreateAssemblyFromElement(FamilyInstance fi, Document doc, string assemblyName, string transactionName = "Create Assembly")
        {
            if (doc != null && fi != null)
            {
                // Filled during the create phase and read only after the first commit, when each
                // created assembly is renamed to the name it was requested under.
                var lastNameIdDictionary = new Dictionary<AssemblyInstance, string>();

                Transaction transaction = new Transaction(doc, transactionName);
                FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                // AssemblyFailuresPreprocessor is the handler Revit consults for failures raised
                // while this transaction commits.
                failOpt.SetFailuresPreprocessor(new AssemblyFailuresPreprocessor());
                failOpt.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(failOpt);

                // The transaction is started before the try, so the Commit in the finally always
                // finds a started transaction even when building the element list throws.
                transaction.Start();
                List<ElementId> createdAssemblies = new List<ElementId>();
                // Only becomes true when the create block reaches its end; the rename and view
                // phases run only in that case.
                bool isSucceed = false;
               
                try
                { 

                    List<FamilyInstance> elementSuperComponents = new List<FamilyInstance>();

                    // get superComponents of elements
                    elementSuperComponents.Add(fi.GetSuperComponentFromElement());

                    List<KeyValuePair<FamilyInstance, List<Element>>> allElementsForAssembly = new List<KeyValuePair<FamilyInstance, List<Element>>>();

                    // if there is any supercomponent / create assembly from selected list
                    if (elementSuperComponents.Count > 0)
                    {
                        // Progress is hidden only in the rename phase's finally, which runs when
                        // isSucceed is true.
                        Progress.Show("Creating Assemblies..", true);
                        List<NameElementList> forAssembly = new List<NameElementList>();
                        // The list always holds the single super-component of fi, so this loop and
                        // the one below run once and produce at most one assembly.
                        foreach (FamilyInstance superComponent in elementSuperComponents)
                        {
                            List<Element> assemblyElements = new List<Element>();
                            // Collects the deepest nested instances under the super-component; a
                            // plain instance with no nested families yields nothing here and is
                            // added itself below, so the assembly then contains just that one
                            // instance.
                            superComponent.GetAllLowestLevelSubcomonents(ref assemblyElements);
                            if (!superComponent.HasSubComponents())
                            {
                                assemblyElements.Add(superComponent);
                            }

                            forAssembly.Add(new NameElementList(assemblyName, assemblyElements));
                        }
             
                        AssemblyInstance newAssembly = null;
                        
                        // If fi has no category, this throws. The outer catch then leaves
                        // isSucceed false, and the method only commits what exists, with no rename
                        // and no views.
                        ElementId categoryId = fi.Category.Id;

                        foreach (NameElementList nameElementList in forAssembly)
                        {
                            List<ElementId> elementIds = new List<ElementId>();
                            foreach (Element element in nameElementList.Elements)
                            {
                                elementIds.Add(element.Id);
                            }

                            // Falls back to the first element's category when fi's category is not
                            // a valid naming category for this element set; with an empty list the
                            // indexing throws, the catch leaves categoryId unchanged, and the
                            // check below fails, so no assembly is made.
                            if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                            {
                                try
                                {
                                    categoryId = nameElementList.Elements[0].Category.Id;
                                }
                                catch
                                {
                                }
                            }

                            if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                            {
                                try
                                {
                                    // Each created assembly is recorded twice: its id for view
                                    // creation, and the instance with its requested name for the
                                    // rename phase.
                                    newAssembly = AssemblyInstance.Create(doc, elementIds, categoryId);
                                    if (newAssembly != null)
                                    {
                                        createdAssemblies.Add(newAssembly.Id);
                                        lastNameIdDictionary.Add(newAssembly, nameElementList.Name);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                      
                        // Set even when no assembly was created, because failures inside the loop
                        // are caught there; the rename phase then simply iterates an empty
                        // dictionary.
                        isSucceed = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs in every case, so assemblies created before an exception are kept
                    // rather than discarded.
                    transaction.Commit();

                    if (isSucceed)
                    {
                        try
                        {
                            try
                            {
                                // The same Transaction object is started again for the rename
                                // phase, which works on assemblies that now exist in the committed
                                // document.
                                transaction.Start();

                                foreach (KeyValuePair pAssembly in lastNameIdDictionary)
                                {
                                    // name is retried against the original value plus a counter,
                                    // so suffixes do not pile up.
                                    string name = pAssembly.Value;
                                    int i = 1;
                                    while (true)
                                    {
                                        try
                                        {
                                            // A blank requested name leaves the type name Revit
                                            // assigned and ends the retry loop at once.
                                            if (!string.IsNullOrWhiteSpace(name))
                                            {
                                                pAssembly.Key.AssemblyTypeName = name;
                                            }

                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            try
                                            {
                                                // Reading Category acts as a probe: if it throws,
                                                // the assembly is treated as no longer usable and
                                                // the loop ends without renaming.
                                                Category categoryTpCheck = pAssembly.Key.Category;
                                            }
                                            catch 
                                            {
                                                break;
                                            }

                                            // A rejection that is not a name clash cannot be
                                            // solved by a suffix, so the retry loop stops.
                                            if (!new FilteredElementCollector(doc).OfClass(typeof(AssemblyType)).Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)))
                                            {
                                                // Comparison is case-insensitive, so an existing
                                                // type "panel" also counts as a clash for "Panel".
                                                break;
                                            }

                                            // Worked example: requested "W1" is rejected because
                                            // type "W1" exists, so "W11" is tried with i becoming
                                            // 2; if "W11" also exists, "W12" is tried next, and so
                                            // on until a set succeeds or a rejection is not a
                                            // clash.
                                            name = pAssembly.Value + i.ToString();
                                            i++;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            // Sits in a finally so the progress window is closed even if starting
                            // the rename transaction or renaming throws.
                            Progress.Hide();

                            transaction.Commit();

                            try
                            {
                                try
                                {
                                    transaction.Start();

                                    // Regenerates before reading assembly type names so the
                                    // assemblies created and renamed above are up to date for
                                    // GetUniqeAssemblies and view creation.
                                    doc.Regenerate();
                                    // create Views

                                    createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);

                                    // Views are created only for the ids GetUniqeAssemblies kept,
                                    // that is one assembly per distinct type name.
                                    AssemblyViewCreator.CreateAllAssemblyViews(doc, createdAssemblies);

                                    
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                try
                                {
                                    // A failing commit of the view phase is ignored, so the method
                                    // returns without an error even if no views were saved.
                                    transaction.Commit();
                                } 
                                catch 
                                { 
                                }
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pools the sub-components of every input's super-component into a single assembly named
        /// assemblyName. It starts from the caller's categoryId and falls back to the first
        /// element's category. If the name is rejected, it shows a message and deletes the new
        /// assembly instead of retrying. Nothing happens when doc or elements is null.
        /// </summary>
        public static void CreateAssemblyFromElements(List<FamilyInstance> elements, Document doc, string assemblyName, ElementId categoryId, string transactionName = "Create Assembly")
        {
            if (doc != null && elements != null)
            {
                var lastNameIdDictionary = new Dictionary<AssemblyInstance, string>();

                Transaction transaction = new Transaction(doc, transactionName);
                FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new AssemblyFailuresPreprocessor());
                failOpt.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(failOpt);

                transaction.Start();
                List<ElementId> createdAssemblies = new List<ElementId>();

                bool isSucceed = false;
                try
                {
                    List<FamilyInstance> elementSuperComponents = new List<FamilyInstance>();

                    // get superComponents of elements
                    foreach (FamilyInstance fi in elements)
                    {
                        // Two inputs nested in the same super-component both contribute it here,
                        // so that super-component is expanded twice into the shared list below.
                        elementSuperComponents.Add(fi.GetSuperComponentFromElement());
                    }

                    List<KeyValuePair<FamilyInstance, List<Element>>> allElementsForAssembly = new List<KeyValuePair<FamilyInstance, List<Element>>>();

                    // if there is any supercomponent / create assembly from selected list
                    if (elementSuperComponents.Count > 0)
                    {
                        List<NameElementList> forAssembly = new List<NameElementList>();

                        // Declared outside the loop on purpose: every super-component appends to
                        // this one list, so for example three selected panels end up as members of
                        // one assembly rather than three.
                        List<Element> assemblyElements = new List<Element>();
                        
                        foreach (FamilyInstance superComponent in elementSuperComponents)
                        {
                            superComponent.GetAllLowestLevelSubcomonents(ref assemblyElements);
                            if (!superComponent.HasSubComponents())
                            {
                                assemblyElements.Add(superComponent);
                            }
                        }

                        // forAssembly therefore holds exactly one entry, and the loop below runs
                        // once.
                        forAssembly.Add(new NameElementList(assemblyName, assemblyElements));

                        AssemblyInstance newAssembly = null;
                        
                            foreach (NameElementList nameElementList in forAssembly)
                            {
                                List<ElementId> elementIds = new List<ElementId>();
                                foreach (Element element in nameElementList.Elements)
                                {
                                    elementIds.Add(element.Id);
                                }

                                // The caller's categoryId is replaced only when it is not a valid
                                // naming category for these element ids; the replacement comes
                                // from the first element, and an empty list leaves it unchanged.
                                if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        categoryId = nameElementList.Elements[0].Category.Id;
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        newAssembly = AssemblyInstance.Create(doc, elementIds, categoryId);
                                        if (newAssembly != null)
                                        {
                                            createdAssemblies.Add(newAssembly.Id);
                                            lastNameIdDictionary.Add(newAssembly, nameElementList.Name);

                                            
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        
                        // True whenever the create block finishes; failures of Create itself are
                        // swallowed above, so this does not mean an assembly exists.
                        isSucceed = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Committing here keeps the assembly even if something after Create threw.
                    transaction.Commit();

                    if (isSucceed)
                    {
                        try
                        {
                            try
                            {
                                transaction.Start();

                                foreach (KeyValuePair pAssembly in lastNameIdDictionary)
                                {
                                    string name = pAssembly.Value;
                                    // Unlike the single-element variant there is no suffix retry;
                                    // any exception from setting the type name is treated as a
                                    // duplicate name.
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(name))
                                        {
                                            pAssembly.Key.AssemblyTypeName = name;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            Category categoryTpCheck = pAssembly.Key.Category;
                                        }
                                        catch 
                                        {
                                            // If the assembly cannot even report its category, it
                                            // is skipped silently, with no message and no
                                            // deletion.
                                            continue;  
                                        }
                                        MessageBoxUtilities.ShowMessage("Elements have duplicate Mark values", System.Windows.Forms.MessageBoxIcon.Asterisk);
                                        // The deleted assembly's id stays in createdAssemblies;
                                        // GetUniqeAssemblies keeps an id only when it resolves to
                                        // an AssemblyInstance, and lookup errors are caught there.
                                        ElementInfoCS.DeleteElement(pAssembly.Key);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            // Commits the rename phase, including any deletion, before the view
                            // phase starts.
                            transaction.Commit();

                            

                            try
                            {
                                try
                                {
                                    transaction.Start();

                                    // Regenerates so the committed assemblies and type names are
                                    // current before GetUniqeAssemblies and view creation read
                                    // them.
                                    doc.Regenerate();
                                    // create Views

                                    createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);

                                    AssemblyViewCreator.CreateAllAssemblyViews(doc, createdAssemblies);
                                   
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                try
                                {
                                    transaction.Commit();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the assembly like the list variant, but also rotates it about Z to line up with
        /// wall.Orientation. It names it, then creates views with CreateAllAssemblyViewsSmartWalls,
        /// all inside the outer group tGr. Returns true only when funcIfNameExists returned false
        /// on a name clash; in that case tGr is rolled back and nothing is kept. Otherwise it
        /// returns false, including when doc or elements is null or no assembly was made.
        /// </summary>
        public static bool CreateAssemblyFromElementsXXX(List<FamilyInstance> elements, Document doc, string assemblyName, ElementId categoryId, string transactionName,
                                                         Func<bool> funcIfNameExists, Wall wall)
        {
            bool res = false;
            if (doc != null && elements != null)
            {
                // tGr spans the whole operation and decides at the end whether everything is kept
                // or undone.
                TransactionGroup tGr = new TransactionGroup(doc, transactionName);
                // Reused twice: first around create-and-rename of the assembly, so a rejected name
                // can undo that assembly alone, and later around view creation.
                TransactionGroup tGrReCreateViews = new TransactionGroup(doc, transactionName);

                Transaction transaction = new Transaction(doc, transactionName);
                IFailuresPreprocessor aF = new AssemblyFailuresPreprocessor();
                // Applies the preprocessor to the transaction; the same call is repeated before
                // each later restart of the transaction.
                FailureHandlingUtilities.SetFailureHandling(ref transaction, aF);
                List<ElementId> createdAssemblies = new List<ElementId>();

                tGr.Start();
                // Set only when the callback declines a clashing name; it suppresses view creation
                // and makes the final step roll back tGr.
                bool cancelOp = false;
                try
                {
                    try
                    {
                        List<FamilyInstance> elementSuperComponents = new List<FamilyInstance>();

                        // get superComponents of elements
                        foreach (FamilyInstance fi in elements)
                        {
                            elementSuperComponents.Add(fi.GetSuperComponentFromElement());
                        }

                        List<KeyValuePair<FamilyInstance, List<Element>>> allElementsForAssembly = new List<KeyValuePair<FamilyInstance, List<Element>>>();

                        // if there is any supercomponent / create assembly from selected list
                        if (elementSuperComponents.Count > 0)
                        {
                            List<NameElementList> forAssembly = new List<NameElementList>();

                            List<Element> assemblyElements = new List<Element>();

                            foreach (FamilyInstance superComponent in elementSuperComponents)
                            {
                                superComponent.GetAllLowestLevelSubcomonents(ref assemblyElements);
                                if (!superComponent.HasSubComponents())
                                {
                                    assemblyElements.Add(superComponent);
                                }
                            }

                            // As in the list variant, all sub-components form one NameElementList,
                            // so at most one assembly is created.
                            forAssembly.Add(new NameElementList(assemblyName, assemblyElements));

                            AssemblyInstance newAssembly = null;

                            foreach (NameElementList nameElementList in forAssembly)
                            {
                                List<ElementId> elementIds = new List<ElementId>();
                                foreach (Element element in nameElementList.Elements)
                                {
                                    elementIds.Add(element.Id);
                                }

                                if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        categoryId = nameElementList.Elements[0].Category.Id;
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        // Decides whether the per-assembly group is kept or undone
                                        // once create and rename have been committed inside it.
                                        bool rollBack = false;
                                        tGrReCreateViews.Start();
                                        try
                                        {
                                            transaction.Start();
                                            try
                                            {
                                                newAssembly = AssemblyInstance.Create(doc, elementIds, categoryId);

                                                XYZ vN = XYZ.BasisY.Negate();
                                                // Angle from -Y to the wall's orientation, measured
                                                // counterclockwise about +Z: for an orientation of
                                                // (1,0,0) it is π/2, and for (0,-1,0) it is 0,
                                                // leaving the assembly unrotated.
                                                double angle = vN.AngleOnPlaneTo(wall.Orientation, XYZ.BasisZ);

                                                // set Orientation of the Assembly perpendectively
                                                Transform transf = Transform.get_Rotation(newAssembly.GetLocationPointPoint(), XYZ.BasisZ, angle);
                                                // Keeps the rotation's basis vectors but sets the
                                                // origin to the point GetLocationPointPoint returns,
                                                // so SetTransform turns the assembly in place at
                                                // that point.
                                                transf.Origin = newAssembly.GetLocationPointPoint();
                                                newAssembly.SetTransform(transf);
                                            }
                                            finally
                                            {
                                                // Commits even when rotation throws. The assembly
                                                // then remains, unrotated and unnamed, and is not
                                                // added to createdAssemblies, because the exception
                                                // skips the code below and is caught further out.
                                                transaction.Commit();
                                            }
                                           
                                            if (newAssembly != null)
                                            {
                                                // set name and create View
                                                createdAssemblies.Add(newAssembly.Id);
                                                // Failure handling is applied again before the
                                                // transaction is restarted for naming.
                                                FailureHandlingUtilities.SetFailureHandling(ref transaction, aF);

                                                transaction.Start();
                                                try
                                                {
                                                    try
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(nameElementList.Name))
                                                        {
                                                            newAssembly.AssemblyTypeName = nameElementList.Name;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        try
                                                        {
                                                            Category categoryTpCheck = newAssembly.Category;
                                                        }
                                                        catch 
                                                        {
                                                            // Leaves the foreach, not just the catch. The
                                                            // finally blocks still commit and assimilate the
                                                            // group, because rollBack is still false, and views
                                                            // are then created.
                                                            break; 
                                                        }

                                                        if (funcIfNameExists != null)
                                                        {
                                                            // The callback is asked only after a rejected name
                                                            // on an assembly that still reads its category;
                                                            // returning false cancels the whole operation.
                                                            bool res1 = funcIfNameExists();
                                                            if (!res1)
                                                            {
                                                                cancelOp = true; 
                                                                // Exits the loop with rollBack still false, so the
                                                                // per-assembly group is assimilated. The later
                                                                // tGr.RollBack then undoes it along with everything
                                                                // else.
                                                                break; // break and cancel assembly 
                                                            }
                                                        }
                                                        // Reached when the callback returns true or is null,
                                                        // so a rejected name with no callback also discards
                                                        // this assembly by rolling back its group.
                                                        rollBack = true;
                                                    }
                                                }
                                                finally
                                                {
                                                    transaction.Commit();
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // Rolling back undoes both the creation and the rename
                                            // attempt; the assembly's id is still in
                                            // createdAssemblies, but it no longer resolves to an
                                            // element.
                                            if (rollBack == false)
                                            {
                                                tGrReCreateViews.Assimilate();
                                            }
                                            else
                                            {
                                                tGrReCreateViews.RollBack();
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
                        // Views are built only when the user did not cancel, in a fresh run of
                        // tGrReCreateViews.
                        if (!cancelOp)
                        {
                            //create Views
                            tGrReCreateViews.Start();
                            try
                            {
                                FailureHandlingUtilities.SetFailureHandling(ref transaction, aF);
                                transaction.Start();
                                try
                                {
                                    try
                                    {
                                        doc.Regenerate();

                                        createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);

                                        // Uses the wall-specific view creator rather than the one
                                        // the other variants use.
                                        AssemblyViewCreator.CreateAllAssemblyViewsSmartWalls(doc, createdAssemblies);
                                    }
                                    catch
                                    {
                                    }
                                }
                                finally
                                {
                                    try
                                    {
                                        // A failing commit is ignored, and the view group is still
                                        // assimilated in the finally below.
                                        transaction.Commit();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            finally
                            {
                               tGrReCreateViews.Assimilate();
                            }
                        }
                    }
                }
                finally
                {
                    if (!cancelOp)
                    {
                        // Folds every committed step into one undoable unit named transactionName.
                        tGr.Assimilate();
                    }
                    else
                    {
                        tGr.RollBack();
                        // true signals that the operation was cancelled and all changes were
                        // rolled back.
                        res = true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Return list of NameElementsLists that contains only unique names for creation of Assembly
        /// </summary>
        /// <param name="forAssembly"></param>
        /// <returns></returns>
        static List<NameElementList> GetUniqueNames(List<NameElementList> forAssembly)
        {
            // Keeps the first entry for each distinct Name (ordinal comparison) and drops null
            // entries: ["A", "B", "A"] gives the first "A" and "B". A null argument makes the loop
            // throw; the catch then returns what was collected so far, here an empty list.
            List<NameElementList> result = new List<NameElementList>();
            try
            {
                foreach (NameElementList name in forAssembly)
                {
                    if (name != null)
                    {
                        if (!result.Any(x => x.Name == name.Name))
                        {
                            result.Add(name);
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }



        /// <summary>
        /// Return list of ElementIds with unique Assembly
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createdAssemblies"></param>
        /// <returns></returns>
        static List<ElementId> GetUniqeAssemblies(Document doc, List<ElementId> createdAssemblies)
        {
            // Keeps ids in input order, skipping null, invalid and repeated ids (compared by
            // IntegerValue). It also skips ids that do not resolve to an AssemblyInstance and any
            // assembly whose type name was already seen. Example: three assemblies typed "P1",
            // "P1", "P2" yield the first and third ids only.
            List<ElementId> result = new List<ElementId>();
            List<string> assemblyNames = new List<string>();

            try
            {
                foreach (ElementId elId in createdAssemblies)
                {
                    if (elId != null && elId != ElementId.InvalidElementId)
                    {
                        if (!result.Any(x => x.IntegerValue == elId.IntegerValue))
                        {
                            try
                            {
                                AssemblyInstance assembly = ElementInfoCS.GetElement(doc, elId) as AssemblyInstance;
                                if (assembly != null)
                                {
                                    // Names are compared exactly, so "P1" and "p1" count as
                                    // different here, unlike the case-insensitive clash check in
                                    // the rename loop.
                                    if (!assemblyNames.Contains(assembly.AssemblyTypeName))
                                    {
                                        assemblyNames.Add(assembly.AssemblyTypeName);
                                        result.Add(elId);
                                    }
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



        /// <summary>
        /// Return super component name // name is provided as Type Mark -> "FM SortMark" parameter
        /// </summary>
        /// <param name="superComponent"></param>
        /// <returns></returns>
        static string GetAssemblyName(Element superComponent)
        {
            // Returns the string value of the "FM SortMark" parameter, or an empty string when the
            // component is null, lacks that parameter, or the read throws.
            string sortMark = "";
            try
            {
                if (superComponent != null)
                {
                    Parameter tMarkPar = superComponent.get_Parameter("FM SortMark");
                    if (tMarkPar != null)
                    {
                        sortMark = tMarkPar.AsString();
                    }
                }
            }
            catch
            {

            }
            return sortMark;
        }



        /// <summary>
        /// Iterate over SubComponents and return all SubComponents in the list (result)
        /// </summary>
        /// <param name="superComponent"></param>
        /// <param name="result"></param>
        static void GetAllSubcomonents(FamilyInstance superComponent, ref List<Element> result)
        {
            // Depth-first walk that appends every sub-component, intermediate nested instances
            // included, to result. An Id check stops an element from being added or expanded
            // twice. It recurses only into family instances that have their own sub-components.
            // result must be non-null, or the lookup throws and the catch leaves it unchanged.
            try
            {
                if (superComponent != null && superComponent.SubComponents != null && superComponent.SubComponents.Size > 0)
                {
                    foreach (Element e in superComponent.SubComponents)
                    {
                        if (e != null)
                        {
                            if (!result.Any(x => x.Id == e.Id))
                            {
                                result.Add(e);

                                if (e is FamilyInstance)
                                {
                                    FamilyInstance fiSubComp = e as FamilyInstance;
                                    if (fiSubComp != null && fiSubComp.SubComponents != null && fiSubComp.SubComponents.Size > 0)
                                    {
                                        GetAllSubcomonents(fiSubComp, ref result);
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


        #region obsolite
        /// <summary>
        /// Help method for getting nestLever for FamilyInstance
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="levelNest"></param>
        static FamilyInstance GetNestLevelNext(FamilyInstance familyInstance, ref int levelNest)
        {
            // Walks up the SuperComponent chain, adding 1 to levelNest per step, and returns the
            // topmost family instance reached: starting at 0 on an instance nested two deep gives
            // levelNest 2 and the root instance.
            if (familyInstance.SuperComponent != null)
            {
                levelNest++;
                FamilyInstance fi = familyInstance.SuperComponent as FamilyInstance;
                // If the parent is not a FamilyInstance, levelNest has already been incremented,
                // but the current instance is returned.
                if (fi != null)
                {
                    return GetNestLevelNext(fi, ref levelNest);
                }
            }
            return familyInstance;

        }
        #endregion
    }
}
