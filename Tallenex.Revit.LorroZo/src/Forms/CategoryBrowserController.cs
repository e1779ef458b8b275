/*
 * Replaces selected window, door or skylight instances, or whole curtain walls, with a family type
 * the user picks in a Windows Forms dialog inside Revit, and keeps a linked assembly type in step
 * with the window size. That link is an ElementId parameter on the window instance and its type.
 * Initialize stores the command data, the selection and the parent form. List view and checkbox
 * handlers then record the chosen type, the chosen assembly and the keep-old-dimensions flag, and
 * the button handlers read that state to pick a routine. The old-dimension routines reuse or
 * duplicate a type of the right size, named from a per-category suffix scheme loaded from XML or
 * from the dimensions, and then retype or recreate each instance in its own transaction. Sizes are
 * always compared as rounded project-unit values, and the four window and curtain wall routines
 * close the parent form when they finish.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.UnitUtilitiesLD;


namespace Tallenex.Revit.LorroZo.Forms
{
    /// <summary>
    /// Keeps the dialog's state between events, so one instance serves one dialog. The handlers
    /// share the selected ids, the chosen type, the chosen assembly and the two flags stored in its
    /// fields, and all the replace and assembly routines read them.
    /// </summary>
    public class CategoryBrowserController
    {
        /// <summary>
        /// Every method reaches the active document through this field each time, so one of the
        /// Initialize overloads must set it before any handler or routine runs.
        /// </summary>
        Autodesk.Revit.UI.ExternalCommandData _commandData;

        /// <summary>
        /// The replacement type picked in the list view. It stays null until exactly one item has
        /// been selected, and the replace handlers pass it to the routines as the target type.
        /// </summary>
        ElementId _selectedElementId;
        /// <summary>
        /// The assembly type picked in the assembly list. When it is null, the assembly routines
        /// skip resizing and go to FixSelectedWindowsAssemblys.
        /// </summary>
        ElementId _selectedAssemblyId;
        /// <summary>
        /// Integer ids of the elements being worked on. Initialize sets it, and several Resize and
        /// FixSelectedWindowsAssemblys methods overwrite it with their own list, so its contents
        /// depend on which of them ran last.
        /// </summary>
        List<int> _selectedElementsIds = null;

        /// <summary>
        /// The dialog that created this controller. Each of the four replace routines closes it at
        /// the end, so it must have been passed to the four-argument Initialize.
        /// </summary>
        System.Windows.Forms.Form _BIDForm;


        public int selectedWindowElementIntId;
        public NewTypeNaming ntn;
        /// <summary>
        /// Read only by replaceCurtainWallWithWindowCall. True keeps the curtain wall and places
        /// the window beside it; false deletes the wall before the window is placed.
        /// </summary>
        bool addWindow = false;

        /// <summary>
        /// Starts true to match the checkbox's initial state. Every replace handler branches on it
        /// to pick the old-dimension or new-dimension routine.
        /// </summary>
        bool keepOldDimensions = true; 

        /// <summary>
        /// The constructor does nothing. One of the Initialize overloads must follow before any
        /// handler or routine is used, because they all read _commandData.
        /// </summary>
        public CategoryBrowserController()
        {

        }

        /// <summary>
        /// Stores what the replace handlers need: the command data, the integer ids of the selected
        /// elements and the parent form that they close when they finish.
        /// </summary>
        public void Initialize(Autodesk.Revit.UI.ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, System.Windows.Forms.Form parentForm)
        {
            _commandData = commandData;
            _BIDForm = parentForm;
            _selectedElementsIds = selectedElementsIds;
        }

        /// <summary>
        /// Stores only the command data. This suits callers that pass their own id lists to the
        /// Resize and FixSelectedWindowsAssemblys methods, while the replace routines also need the
        /// selection and the form that the other overload stores.
        /// </summary>
        public void Initialize(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Takes the Tag of the single selected item as the target type. With no item or several
        /// items selected, the earlier choice is left unchanged.
        /// </summary>
        public void itemSelected(object sender, System.EventArgs e)
        {
            // The sender must be a ListView; any other control throws at this cast.
            ListView lv = (ListView)sender;

            if (lv.SelectedItems.Count == 1)
            {
                // Each list item is expected to carry the type's ElementId in its Tag.
                _selectedElementId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// The default is to keep the old dimensions until the box is cleared.
        /// </summary>
        public void cbKeepOldDimensionsCheckedChanged(object sender, System.EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The flag mirrors the checked state, so whichever state the box is in when a replace
            // button is pressed decides the routine.
            if (cb.Checked)
                keepOldDimensions = true;
            else
                keepOldDimensions = false;
        }

        public void editFamilyCall(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The dialog sets this before the curtain wall button is pressed. The value is read only
        /// when that handler runs.
        /// </summary>
        public void SetAddWindow(bool value)
        {
            addWindow = value;
        }

        /// <summary>
        /// Button handler for windows. It uses the type chosen through itemSelected and the ids
        /// stored by Initialize.
        /// </summary>
        public void replaceWithWindowCall(object sender, System.EventArgs e)
        {
            // The checkbox decides whether selected instances keep their own size or take the
            // chosen type's size.
            if( keepOldDimensions)
                replaceWithWindowOldDimension(_selectedElementId);
            else
                replaceWithWindowNewDimension(_selectedElementId);
        }

       
        /// <summary>
        /// Each selected instance keeps its own size by taking the chosen type directly. When the
        /// hosting kinds match, only the type is changed, and the linked assembly is resized
        /// afterwards if it no longer fits.
        /// </summary>
        public void replaceWithWindowNewDimension(ElementId selectedElementId)
        {
            // The document is read once; every id below is resolved against it.
            Document doc = this._commandData.Application.ActiveUIDocument.Document;

            // Holds one record per selected instance so that placement data survives after the
            // instances are changed or deleted.
            List<SelectedElementsInfo> selectedElementInfo = new List<SelectedElementsInfo>();

            // All positions and orientations are recorded before any change, because replacing
            // elements invalidates the originals.
            foreach( int id in _selectedElementsIds)
            {
                // Ids are stored as ints, so each one is resolved again against the active
                // document.
                Element el = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);

                // Each selected element must be a FamilyInstance; anything else throws here before
                // any change is made.
                FamilyInstance fi = (FamilyInstance)el;

                // Only point-based instances work here, because the position and rotation come
                // from a LocationPoint.
                LocationPoint lp = fi.Location as LocationPoint;
                double rotation = lp.Rotation;

                XYZ fo = fi.FacingOrientation;
                // The record keeps the old id, insertion point, host, facing, rotation and hand
                // orientation for the placement steps below.
                SelectedElementsInfo s = new SelectedElementsInfo(el.Id, lp.Point, fi.Host, fo, rotation, fi.HandOrientation);
                selectedElementInfo.Add(s);
            }

            // The target type comes from the id the handler passed in, which is normally
            // _selectedElementId.
            Element selectedElement = ElementInfoCS.GetElement(doc, selectedElementId);
           
            FamilySymbol newType = null;
            if (selectedElement is FamilySymbol)
            {
                newType = (FamilySymbol)selectedElement;
                Family newFamily = newType.Family;
            }
            else if (selectedElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)selectedElement;
                Family newFamily = fi.Symbol.Family;
            }

            // From here selectedElement must be a FamilySymbol. An instance selection fails at
            // this cast.
            newType = (FamilySymbol)selectedElement;
            // The target family's hosting behaviour is read once, before the loop, and compared
            // with each old instance's family inside it.
            int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

            List<int> ids = new List<int>();

            foreach( SelectedElementsInfo sei in selectedElementInfo)
            {
                // Each instance gets its own transaction, named by the old id, so a failure on one
                // instance leaves the earlier committed instances in place.
                Transaction trans = new Transaction(doc, sei.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                // A fresh preprocessor is attached to each transaction and handles the failures
                // raised while that transaction runs.
                CantReplaceWarningSwallower cantReplaceWarningSwallower = new CantReplaceWarningSwallower();
                failOpt.SetFailuresPreprocessor(cantReplaceWarningSwallower);
                // Failure messages are cleared when the transaction is rolled back, so they do not
                // carry over to the next instance.
                failOpt.SetClearAfterRollback(true);
                trans.SetFailureHandlingOptions(failOpt);
                
                // Start failures are caught and ignored, so the steps below run whether or not the
                // transaction began.
                try
                {
                    trans.Start();
                }
                catch
                {
                }

                // The old instance is looked up again by its recorded id inside the transaction.
                Element changedElement = ElementInfoCS.GetElement(doc, sei.Id);
                // Read inside the transaction from the element being replaced. A difference from
                // the new family's hosting means ChangeTypeId alone is not used.
                int hostingBehaviour2 = (int)ElementInfoCS.GetParameterValue(((FamilyInstance)changedElement).Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

                // if hosting couldn't change, delete window and create new one

                if( hostingBehaviour2 != hostingBehaviour )
                {
                    // The value 0 marks a family with no host. Those can be placed with just a
                    // point and a level, followed by flips and rotation to copy the old
                    // orientation.
                    if (hostingBehaviour == 0)
                    {
                        // The new instance is placed at the recorded point and takes the Level of
                        // the chosen type element, not the level of the old instance.
                        FamilyInstance newElement = doc.Create.NewFamilyInstance(sei.InsertionPoint, newType, selectedElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                        // The facing is compared with the old instance's facing, which was
                        // recorded before any change, and flipped on a mismatch.
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(sei.FacingOrientation))
                        {
                            newElement.flipFacing();
                        }

                        // Hand orientation is compared only for families that allow hand flipping,
                        // so other families keep their default hand.
                        if (newElement.CanFlipHand)
                        {
                            if (!newElement.HandOrientation.IsAlmostEqualTo(sei.HandOrientation))
                            {
                                newElement.flipHand();
                            }
                        }

                        // point1 and point2 are one foot apart vertically and define the rotation
                        // axis through the insertion point.
                        XYZ point1 = sei.InsertionPoint;
                        XYZ point2 = point1 + XYZ.BasisZ;
                        Line axis = MyGeometry.NewLineBound(doc.Application.Create, point1, point2);

                        // Rotates about a vertical axis through the insertion point by the old
                        // instance's rotation.
                        ElementTransformUtilities.RotateElement(doc, newElement.Id, axis, sei.Rotation, true);
                        // The new instance's integer id is collected in ids.
                        ids.Add(newElement.Id.IntegerValue);

                        // The old instance is deleted only after the new one has been placed and
                        // oriented, using the data recorded earlier.
                        ElementInfoCS.DeleteElement(doc, sei.Id);
                        // From here on, the assembly step works on the new instance rather than
                        // the deleted one.
                        changedElement = newElement;
                    }

                    // When the old family has hosting 0, work on this instance ends here: the
                    // transaction is committed and the assembly step is skipped. If both families
                    // are hosted but in different ways, neither branch runs, and only the assembly
                    // step below applies to the unchanged instance.
                    if (hostingBehaviour2 == 0)
                    {
                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                        continue;
                    }
                }
                else
                {
                    // With matching hosting, the instance keeps its place and host and only its
                    // type changes.
                    changedElement.ChangeTypeId(newType.Id);
                }

                // The link is read after the retype or recreation, so it reflects the assembly
                // value the instance has now.
                ElementId assemblyId = GetAssemblyId(changedElement);

                if( assemblyId != null )
                {
                    // The assembly type is loaded only when a link exists.
                    Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

                    // A mismatch means the window's size no longer fits the linked assembly, so a
                    // resized assembly type is made and linked.
                    if (IsWindowAndAssemblyEqual(changedElement.Id, assemblyId, doc) == false)
                    {
                        // create new assembly

                        SubTransaction st = new SubTransaction(doc);
                        // The SubTransaction nests inside the instance's open transaction.
                        st.Start();

                        // CreateNewAssembly duplicates the linked assembly type, sizes it to the
                        // window and relinks the window to the duplicate.
                        CreateNewAssembly(changedElement, assemblyElement, doc);

                        st.Commit();
                    }
                }

                try
                {
                    // Commit errors are ignored, so one failed instance does not stop the loop.
                    trans.Commit();
                }
                catch
                {
                }
            }

            // The dialog closes after the loop, however many instances were changed.
            _BIDForm.Close();
        }

        /// <summary>
        /// Each selected instance keeps its old width and height. The chosen family gets a type of
        /// that size, either reused or duplicated under a scheme or dimension name, and the linked
        /// assembly is kept in step.
        /// </summary>
        public void replaceWithWindowOldDimension(ElementId windowId)
        {
            // All work happens in the active document.
            Document doc = this._commandData.Application.ActiveUIDocument.Document;

            // windowId is the chosen target type. Its category selects the naming file, and its
            // family receives any new types.
            Element windowElem = ElementInfoCS.GetElement(doc, windowId);
            NewTypeNaming ntn = null;

            // Windows and doors each have their own naming file. Any other category leaves ntn
            // null, so names are built from dimensions instead.
            if (windowElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
            {
                ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
            }
            else if (windowElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
            }

            // compatibility between t & A
            if (ntn != null && ntn.Name == TypeNamingXML.DefaultString) 
                ntn = null;

            // The chosen element must be a FamilySymbol. Its family is where suffixes are checked
            // and where new types are duplicated.
            FamilySymbol windowFamilysymbolF = (FamilySymbol)windowElem;

            List<ElementInsertionInfo> instancesInfoList = new List<ElementInsertionInfo>();

            // le holds the next suffix to try. It stays empty when no scheme is loaded, because
            // only the dimension path runs then.
            string le = "";
            if( ntn != null)
            {
                // Numbering starts from the suffix saved in the scheme.
                le = ntn.Suffix;
                // A stored scheme with an empty suffix starts at "a".
                if( le == "")   
                    le = "a";
            }

            // This first loop only reads. It decides a name and records placement data for every
            // selected instance before any transaction starts.
            foreach (int id in _selectedElementsIds)
            {
                Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
                // Each selected element must be a FamilyInstance.
                FamilyInstance fi = (FamilyInstance)elem;
                // The old type is kept so that its size can later be compared with the chosen
                // type's assembly.
                FamilySymbol originalFs = fi.Symbol;
                string customFormat = "";

                if (ntn == null)
                {
                    // FormatDefaultName builds a size name such as "900 x 1200" from the old
                    // instance's size, using the unit text in the old type's name, and makes it
                    // unique inside the target family.
                    customFormat = FormatDefaultName(originalFs, elem, windowFamilysymbolF.Family, doc);
                }
                else
                {
                    // Moves past suffixes already used after the separator in the target family.
                    // Each selected window then gets the next free suffix, for example "a", then
                    // "b".
                    while (!StringUtilities.isValidSymbol(ntn.Separator, le, windowFamilysymbolF.Family))
                    {
                        le = StringUtilities.getNextSymbolFromSymbol(le);
                    }

                    // The name joins the scheme's base name, separator and suffix. For example,
                    // the name "W", separator "-" and suffix "c" give "W-c".
                    customFormat = ntn.Name + ntn.Separator + le;
                    // Moves to the next suffix straight away so the following window cannot reuse
                    // this one, even before the new type exists.
                    le = StringUtilities.getNextSymbolFromSymbol(le);
                }

                // getElementInsertionInfo stores the size in rounded project units, which is the
                // form the type lookups below compare against.
                ElementInsertionInfo insertInfo = getElementInsertionInfo(fi, customFormat);
                // FamilyFS holds the old type, which is used later when the size is compared with
                // the chosen type's assembly.
                insertInfo.FamilyFS = originalFs;

                instancesInfoList.Add(insertInfo);
            }

            // The chosen type is fetched again for the second loop.
            Element windowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windowId);
            FamilySymbol newWindowType = (FamilySymbol)windowElement;
            Family windowFamily = newWindowType.Family;

            // The assembly linked to the chosen type decides how a reusable type is searched for.
            // A null value means the chosen type has no consistent link.
            ElementId realAssId = GetAssemblyId(windowElement);

            List<int> doneList = new List<int>();
            foreach (ElementInsertionInfo insertInfo in instancesInfoList)
            {
                #region set name

                // One transaction per instance, named from the new type's name and the old id so
                // that each shows separately.
                Transaction trans = new Transaction(doc, insertInfo.Name + " - " + insertInfo.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();

                // The option setup and the start are both wrapped, so errors at this point do not
                // stop the loop.
                try
                {

                    CantReplaceWarningSwallower cantReplaceWarningSwallower = new CantReplaceWarningSwallower();
                    failOpt.SetFailuresPreprocessor(cantReplaceWarningSwallower);
                    failOpt.SetClearAfterRollback(true);
                    trans.SetFailureHandlingOptions(failOpt);
                    
                    try
                    {
                        trans.Start();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }

                // A null value after the lookup means no reusable type exists, and one is
                // duplicated below.
                FamilySymbol matchedWindowsFs = null;

                // Without an assembly, any type of matching size is reused. With one, the type
                // must also be linked to a compatible assembly of that size.
                if(realAssId == null)
                    matchedWindowsFs = FindFamilySymbolInFamily(windowFamily, insertInfo, doc);
                else
                    matchedWindowsFs = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, realAssId, (double)insertInfo.Length,(double)insertInfo.Heigth);

                // With no reusable type, the chosen type is duplicated and given the old
                // instance's size.
                if (matchedWindowsFs == null)
                {
                    // create new instance

                    SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                    st.Start();

                    // The proposed name is used as it stands when no type in the family already
                    // has it.
                    if (FamilySymbolUtilities.IsFamilyTypeNameValid(insertInfo.Name, newWindowType.Family))
                    {
                        // The duplicate starts with the chosen type's parameter values; only width
                        // and height are changed below.
                        matchedWindowsFs = (FamilySymbol)newWindowType.Duplicate(insertInfo.Name);
                    }
                    else
                    {
                        // Names clash inside the family, so " 1", " 2" and so on are appended
                        // until IsFamilyTypeNameValid accepts the name.
                        int temp = 1;
                        string replaceTempName = insertInfo.Name;
                        replaceTempName = replaceTempName + " " + temp.ToString();

                        while (!FamilySymbolUtilities.IsFamilyTypeNameValid(replaceTempName, newWindowType.Family))
                        {
                            replaceTempName = insertInfo.Name;
                            temp = temp + 1;
                            replaceTempName = replaceTempName + " " + temp.ToString();
                        }

                        matchedWindowsFs = (FamilySymbol)newWindowType.Duplicate(replaceTempName);
                    }

                    try
                    {
                        st.Commit();
                    }
                    catch
                    {
                    }

                    // Sizes are held in project units, so they are converted back before they are
                    // written to the new type.
                    double nlength = MyUnit.CovertToAPI(insertInfo.Length, this._commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    double nheight = MyUnit.CovertToAPI(insertInfo.Heigth, this._commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

                    // Width and height are written on the type, so every instance of the new type
                    // takes this size.
                    ElementInfoCS.SetParameterValue(matchedWindowsFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(matchedWindowsFs, BuiltInParameter.GENERIC_WIDTH, nlength);

                    // get assembly and check its dimensions

                    ElementId fsAssemblyId = GetAssemblyId(matchedWindowsFs);

                    // The new type's own link decides whether any assembly step runs. The steps
                    // inside work with realAssId, the chosen type's assembly.
                    if (fsAssemblyId != null)
                    {
                        // get background curtain wall assembly

                        Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, realAssId);
                        // The chosen type's assembly is loaded as a family symbol and serves as
                        // the target when its size is locked.
                        FamilySymbol curtainAssemblyFs = (FamilySymbol)assemblyElement;

                        bool createAssembly = true;

                        // The comparison uses the old type's size against the selected type's
                        // assembly. A mismatch with a locked assembly links the new type directly
                        // to that assembly.
                        if (IsWindowAndAssemblyEqual(insertInfo.FamilyFS.Id, realAssId, doc) == false)
                        {
                            // A locked assembly cannot be resized, so no new assembly type can be
                            // derived from it.
                            if (IsWidthAndHeightReadOnlyNoMessageBox(realAssId, doc))
                            {// create new fs with copy of pragrams

                                // The new window type is linked to the locked assembly as it is,
                                // with no size change.
                                CreateFromExistingAssembly(matchedWindowsFs, curtainAssemblyFs, doc);
                                createAssembly = false;
                            }

                        }

                        // For an editable assembly, or one whose size already matches the old
                        // type, a same-sized type in the assembly family is reused or a new one is
                        // made.
                        if (createAssembly)
                        {

                            Element assElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, realAssId);
                            FamilySymbol assFs = (FamilySymbol)assElem;
                            // The sizes used are the old instance's, in rounded project units.
                            FamilySymbol existingFs = FindFamilySymbolInFamily(assFs.Family, insertInfo.Length, insertInfo.Heigth,doc);

                            SubTransaction strs = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                            strs.Start();
                           
                            // When no same-sized assembly type exists, CreateNewAssembly
                            // duplicates the chosen type's assembly and sizes it to the new window
                            // type. Otherwise the type that was found is linked.
                            if (existingFs == null)
                                CreateNewAssembly(matchedWindowsFs, assElem, doc);
                            else
                                CreateFromExistingAssembly(matchedWindowsFs, existingFs, doc);

                            try
                            {
                                // Commit errors are ignored so that the placement steps still run.
                                strs.Commit();
                            }
                            catch
                            {
                            }
                        }

                    }
                }
                else
                {
                    // change window symbol to existing one

                    ElementId aId = GetAssemblyId(matchedWindowsFs);

                    // A reused type may already carry a link. Only then is its assembly checked
                    // against the needed size.
                    if (aId != null)
                    {
                        Element assElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, aId);
                        FamilySymbol assFs = (FamilySymbol)assElem;
                        // Looks for an assembly type of the old instance's size in the family of
                        // the reused type's assembly.
                        FamilySymbol existingFs = FindFamilySymbolInFamily(assFs.Family, insertInfo.Length, insertInfo.Heigth,doc);

                        SubTransaction strs = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);

                        strs.Start();

                        // When no same-sized assembly type exists, the linked one is duplicated
                        // and resized; otherwise the reused type is linked to the type that was
                        // found.
                        if (existingFs == null)
                            CreateNewAssembly(matchedWindowsFs, assElem, doc);
                        else
                            CreateFromExistingAssembly(matchedWindowsFs, existingFs, doc);

                        try
                        {
                            strs.Commit();
                        }
                        catch
                        {
                        }
                    }
                }

                #endregion

                // TempLinePoint1 is the old insertion point. TempLinePoint2 is a point along the
                // host wall's orientation, beside a roof host, or at the origin, as set by
                // getElementInsertionInfo.
                XYZ point1 = insertInfo.TempLinePoint1;
                XYZ point2 = insertInfo.TempLinePoint2;
                // The temporary line is removed on every path below after the instance is replaced
                // or retyped.
                ModelLine modelLine = MyGeometry.DrawLine(doc, point1, point2);

                // The old instance is looked up again inside the transaction.
                Element eln = ElementInfoCS.GetElement(doc, insertInfo.Id);
                // hostingBehaviour2 belongs to the old instance's family, and hostingBehaviour
                // belongs to the chosen family.
                int hostingBehaviour2 = (int)ElementInfoCS.GetParameterValue(((FamilyInstance)eln).Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(windowFamilysymbolF.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

                // Different hosting means the instance cannot simply be retyped, so it is
                // recreated or left as it is.
                if (hostingBehaviour != hostingBehaviour2)
                {
                    // delete instance and create family instance

                    if (hostingBehaviour == 0)
                    {
                        // The temporary line and the old instance are removed before the new
                        // instance is created at the recorded point.
                        ElementInfoCS.DeleteElement(doc, modelLine);
                        ElementInfoCS.DeleteElement(doc, insertInfo.Id);

                        // The new instance uses the chosen type's level, not the level of the old
                        // instance.
                        FamilyInstance newElement = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, matchedWindowsFs, windowElem.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                        // insertInfo.Direction holds the old facing, so a new instance that faces
                        // another way is flipped.
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                        }

                        // The hand is matched to the recorded hand orientation when the family
                        // allows hand flipping.
                        FixFamilyInstanceHandOrientation(newElement, insertInfo);

                        XYZ point1a = insertInfo.InsertionPoint;
                        XYZ point2a = point1a + XYZ.BasisZ;
                        Line axis = MyGeometry.NewLineBound(doc.Application.Create, point1a, point2a);

                        // Turns the new instance by the old instance's rotation about the vertical
                        // axis at the insertion point.
                        ElementTransformUtilities.RotateElement(doc, newElement.Id, axis, insertInfo.Rotation, true);
                    }

                    // An old free-standing instance ends here: the temporary line is removed and
                    // the transaction is committed without the retype below.
                    if (hostingBehaviour2 == 0)
                    {
                        ElementInfoCS.DeleteElement(doc, modelLine);
                        try
                        {
                            trans.Commit();
                        }
                        catch
                        {
                        }
                        continue;
                    }
                }
                else
                {
                    // With the same hosting, the instance keeps its host and location and only its
                    // type changes.
                    eln.ChangeTypeId(matchedWindowsFs.Id);
                    ElementInfoCS.DeleteElement(doc, modelLine);
                }

                try
                {
                    // Commit errors are ignored, and the loop moves on to the next instance.
                    trans.Commit();
                }
                catch
                {
                }
            }

            // Writes the scheme back so its saved suffix state carries over to the next run. When
            // no scheme was loaded, the default marker is written in its place.
            if (ntn !=null)
            {
                if (windowElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
                {
                    ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (windowElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
                }
            }
            else
            {
                // Saves the default marker so later runs also fall back to dimension-based names.
                ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);

                if (windowElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (windowElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
                }
            }

            // Closes the dialog once every instance has been processed.
            _BIDForm.Close();
        }

        /// <summary>
        /// Static lookup of the linked assembly type id that the assembly steps throughout this
        /// class rely on.
        /// </summary>
        public static ElementId GetAssemblyId(Autodesk.Revit.DB.Element window)
        {
            ElementId fiAssId = null;
            ElementId fsAssId = null;

            // An element that is neither an instance nor a type leaves both values null, so the
            // result is null.
            if (window is FamilyInstance)
            {
                FamilyInstance fi = window as FamilyInstance;

                // On a FamilyInstance, this first read comes from the instance itself and the next
                // one from its type.
                fsAssId = (ElementId)ElementInfoCS.GetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName);
                fiAssId = (ElementId)ElementInfoCS.GetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                // On a FamilySymbol, both reads come from the same element, so they can only agree
                // or both be null.
                fsAssId = (ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
                fiAssId = (ElementId)ElementInfoCS.GetParameterValue((FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
            }

            // Reads the assembly parameter from both the instance and its type. If only one side
            // has a value, that value is returned. If both have values, they must be the same id.
            // If the two values differ, or neither exists, the result is null and callers skip the
            // assembly step.
            if (fiAssId != null && fsAssId == null)
            {
                return fiAssId;
            }
            else if (fiAssId == null && fsAssId != null)
            {
                return fsAssId;
            }
            else if (fiAssId != null && fsAssId != null && fiAssId == fsAssId)
            {
                return fsAssId;
            }

            return null;
        }

        /// <summary>
        /// Doors go through the same window routine, which loads the naming file that matches the
        /// category.
        /// </summary>
        public void replaceWithDoorCall(object sender, System.EventArgs e)
        {
            // Branches on the checkbox flag in the same way as the window handler.
            if (keepOldDimensions)
                replaceWithWindowOldDimension(_selectedElementId);
            else
                replaceWithWindowNewDimension(_selectedElementId);
        }

        /// <summary>
        /// Skylights go through the window routines, so the naming file again follows the category
        /// of the chosen type.
        /// </summary>
        public void replaceWithSkylightCall(object sender, System.EventArgs e)
        {
            if (keepOldDimensions)
                replaceWithWindowOldDimension(_selectedElementId);
            else
                replaceWithWindowNewDimension(_selectedElementId);
        }

        /// <summary>
        /// addWindow keeps the curtain wall in place and places the window alongside it; otherwise
        /// the wall is deleted.
        /// </summary>
        public void replaceCurtainWallWithWindowCall(object sender, System.EventArgs e)
        {
            // Both curtain wall routines receive the addWindow flag set through SetAddWindow.
            if (keepOldDimensions)
                replaceCurtainWallWithWindowsOldDimension(_selectedElementId, addWindow);
            else
                replaceCurtainWallWithWindowsNewDimension(_selectedElementId, addWindow);
        }

        /// <summary>
        /// Turns each selected curtain wall into one window, sized to the wall's length and
        /// unconnected height and placed on the nearest parallel non-curtain wall. The farthest
        /// wall is used instead when the type's "external_layer" value is 0.
        /// </summary>
        public void replaceCurtainWallWithWindowsOldDimension(ElementId windowId, bool addWindow)
        {
            // The document and a UIDocument wrapper are taken once for the whole run.
            Document document = this._commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application application = document.Application;
            UIDocument uidoc = new UIDocument(document);

            List<ElementInsertionInfo> instancesInfoList = new List<ElementInsertionInfo>();

            // Curtain walls always read the windows naming file, whatever type was picked.
            NewTypeNaming ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
            // compatibility between t & A
            if (ntn != null && ntn.Name == TypeNamingXML.DefaultString) ntn = null;

            // windowId is the chosen window type. Its family is where new types are made and
            // suffixes are checked.
            Element windowElem = ElementInfoCS.GetElement(document, windowId);
            FamilySymbol windowFamilysymbolF = (FamilySymbol)windowElem;

            string tempSuffix = "";
            // With a scheme loaded, the suffix starts at the first value of the scheme's kind, and
            // the loop below moves it past suffixes already in use.
            if( ntn != null)
                tempSuffix = GetLastSymbol(ntn, windowFamilysymbolF);

            // The first loop only reads. It measures each curtain wall, names the window and finds
            // a host before any transaction starts.
            foreach (int id in _selectedElementsIds)
            {
                Element cw = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
                // Each selected element must be a Wall; other elements throw at this cast.
                Wall currtainWall = (Wall)cw;

                // The display strings of the length and height supply the numbers for a
                // dimension-based name, while the raw values below are converted to project units.
                string currtainWallSymbol = currtainWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueString();
                string currtainWallMat = currtainWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsValueString();
                // GET WIDTH AND HEIGHT FROM LOCATION CURVE

                double width = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double heigth = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                // The raw values read above are internal feet; this converts them to rounded
                // project units.
                GetWidthAndHeightAsProjectUnits(currtainWall, out width, out heigth, width, heigth, document);

                // The base offset raises the insertion point above the wall's location line.
                double baseOffset = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_BASE_OFFSET);


                string name = "";
                if (ntn == null)
                {
                    // width and heigth are already rounded project values, so this turns them into
                    // text without decimals. For example, 2400 and 1200.5 give "2400" and "1200"
                    // when the culture prints a dot.
                    getWithoutEmptyDecimals(width, heigth, ref currtainWallSymbol, ref currtainWallMat);

                   string insertMat = string.Empty;
                   string insertMatF = string.Empty;
                   string separatorX = string.Empty;
                   // The unit text, trailing text and separator are taken from the size pattern in
                   // the wall's Name, if it has one.
                   findUnitNameAddin(currtainWall.Name, ref insertMat, ref insertMatF, ref separatorX);
                   // Without a separator in the name, "x" is used.
                   if (separatorX == "")
                       separatorX = "x";
                   // Spaces are removed from the unit text, and a text made only of spaces becomes
                   // a single space.
                   if (insertMat.Length > 0)
                   {
                       insertMat = insertMat.Replace(" ", "");
                       if (insertMat == "")
                           insertMat = " ";
                   }

                   // Same naming rule as FormatName: a spaces-only unit text becomes one space on
                   // each side of the separator.
                   if (insertMat == " ")
                   {
                       name = currtainWallSymbol + insertMat + separatorX +
                                insertMat + currtainWallMat + insertMatF;
                   }
                   else
                   {
                       // For example, the unit text "mm", separator "x" and an empty trailing part
                       // give "2400mmx1200".
                       name = currtainWallSymbol + insertMat + separatorX +
                                currtainWallMat + insertMatF;
                   }

                }
                else
                {
                    // Suffixes already used after the separator in the target family are skipped.
                    while (!StringUtilities.isValidSymbol(ntn.Separator, tempSuffix, windowFamilysymbolF.Family))
                    {
                        tempSuffix = StringUtilities.getNextSymbolFromSymbol(tempSuffix);
                    }

                    // The name joins the scheme's base name, separator and suffix.
                    name = ntn.Name + ntn.Separator + tempSuffix;

                    // The suffix moves on at once so that the next curtain wall gets a different
                    // name.
                    tempSuffix = StringUtilities.getNextSymbolFromSymbol(tempSuffix);
                }

                // The wall's location is taken as a curve and then, below, as a straight Line.
                LocationCurve lc = currtainWall.Location as LocationCurve;
                ElementArray wallEndElements = lc.get_ElementsAtJoin(0);
                ElementArray wallEndElements1 = lc.get_ElementsAtJoin(1);
                Line loc = lc.Curve as Line;

                // The window is centred on the midpoint of the curtain wall's location line.
                XYZ point1 = MyGeometry.GetMiddlePointOfCurve(loc);

                // The insertion height is the wall's location line plus its base offset.
                XYZ point2 = new XYZ(point1.X, point1.Y, point1.Z + baseOffset);

                // Only walls whose bounding boxes meet the curtain wall's box in the active view
                // become candidates.
                BoundingBoxXYZ bbox1 = currtainWall.get_BoundingBox(document.ActiveView);
                Outline outline = new Outline(bbox1.Min, bbox1.Max);
                BoundingBoxIntersectsFilter filter1 = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector col = new FilteredElementCollector(document);
                // The collector returns every wall that passes the box filter, the curtain wall
                // itself included; the kind test below removes curtain walls.
                IList<Element> walls = col.WherePasses(filter1).OfCategory(BuiltInCategory.OST_Walls).ToElements();

                XYZ p = null;
                // The probe line's end starts at the insertion point and is moved for each
                // candidate.
                XYZ tempLinePoint2 = new XYZ(point2.X, point2.Y, point2.Z);
                ElementInsertionInfo wallInfo = new ElementInsertionInfo();
                List<Wall> internalWallList = new List<Wall>();
                // The curtain wall's orientation is the direction along which probe lines and
                // thickness offsets are applied.
                XYZ wallOritenation = currtainWall.Orientation;

                // Records whether a host wall was found for this curtain wall.
                bool hostIsSet = false;

                //findIntersection
                foreach (Element e in walls)
                {
                    // Only walls that are not curtain walls can host the window. Their bounding
                    // boxes must overlap the curtain wall's box in the active view.
                    if (e is Wall && ((Wall)e).WallType.Kind != WallKind.Curtain)
                    {
                        // Each candidate's location line is used in the parallel test.
                        LocationCurve lc1 = ((Wall)e).Location as LocationCurve;
                        Line loc1 = lc1.Curve as Line;

                        XYZ ends1 = MyGeometry.GetEndPoint(loc, 0) - MyGeometry.GetEndPoint(loc, 1);
                        ends1 = ends1.Normalize();
                        XYZ oritenation = ((Wall)e).Orientation;

                        Wall internalWall = (Wall)e;
                        // The candidate's type width, in internal feet, sets the probe length.
                        double thikness = GetWallThickness(internalWall);

                        // Probes a line from the insertion point across the candidate wall's
                        // thickness. A zero-length or too-short line throws, and that wall is
                        // skipped.
                        tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                        try
                        {
                            MyGeometry.NewLineBound(_commandData.Application.Application.Create, point2, tempLinePoint2);
                        }
                        catch (Exception exc)
                        {
                            DebugUtilities.WriteLine(exc);
                            continue;
                        }

                        List<Face> faceNormalsTemp = new List<Face>();

                        MyGeometry.FindIntersectionsMethod(loc, e, ref faceNormalsTemp, _commandData);

                        // Only walls parallel to the curtain wall become host candidates.
                        if (IsLinesParallel(loc1, loc))
                        {
                            internalWallList.Add(internalWall);
                        }

                        // The probe end is reset so that each wall's test starts from the
                        // insertion point again.
                        tempLinePoint2 = point2;
                    }
                }

                // The flag is read from the chosen window type. A missing parameter keeps the
                // nearest-wall rule.
                Parameter wallExternalLayerParam = windowElem.get_Parameter("external_layer");
                bool walllExternalLayerBool = false;
                if (wallExternalLayerParam != null)
                {
                    // A value of 0 chooses the farthest parallel wall instead of the nearest one.
                    if (wallExternalLayerParam.AsInteger() == 0)
                    {// external
                        walllExternalLayerBool = true;
                    }
                }

                // With at least one parallel candidate, the host is chosen by distance.
                if (internalWallList.Count != 0)
                {
                    if (internalWallList.Count >= 1)
                    {
                        // Because of the starting extremes, the first candidate always replaces
                        // them. For example, distances 0.4 and 0.9 give the wall at 0.4 under the
                        // nearest rule and the wall at 0.9 under the farthest rule.
                        double emin = double.MaxValue;
                        double emax = double.MinValue;
                        List<double> lista = new List<double>();

                        for (int i = 0; i < internalWallList.Count; i++)
                        {
                            Line wallCurve1 = (internalWallList[i].Location as LocationCurve).Curve as Line;
                            // The insertion point is projected onto the candidate's location line
                            // to measure how far away that wall is.
                            IntersectionResult res = wallCurve1.Project(point2);
                            double dist = MyGeometry.GetXYZWithZ(res.XYZPoint, point2.Z).DistanceTo(point2);

                            if (walllExternalLayerBool == false)
                            {
                                if (dist < emin)
                                {
                                    emin = dist;
                                    
                                    wallInfo.Host = internalWallList[i];
                                    double thikness = GetWallThickness(internalWallList[i]);

                                    // Each better candidate adds its thickness to the line end, so
                                    // the end point accumulates over the candidates kept.
                                    tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                                    hostIsSet = true;
                                }
                            }
                            else
                            {
                                if (dist > emax)
                                {
                                    emax = dist;


                                    wallInfo.Host = internalWallList[i];
                                    double thikness = GetWallThickness(internalWallList[i]);

                                    tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                                    hostIsSet = true;
                                }
                            }
                        }

                        // Any parallel wall counts as a host, even if none was better than the
                        // starting extremes.
                        hostIsSet = true;
                        // The curtain wall's Flipped state later decides which way the window has
                        // to face.
                        wallInfo.FacingFliped = currtainWall.Flipped;
                        wallInfo.Direction = wallOritenation;

                        // If no host line can be projected onto, the insertion point stays at the
                        // curtain wall's midpoint plus base offset.
                        point1 = point2;

                        if (wallInfo.Host != null)
                        {
                            if ((wallInfo.Host.Location is LocationCurve) == true)
                            {
                                // The insertion point is projected onto the host's location line
                                // at the curtain wall's insertion height.
                                point1 = (wallInfo.Host.Location as LocationCurve).Curve.Project(point2).XYZPoint;
                                point1 = new XYZ(point1.X, point1.Y, point2.Z);
                            }
                        }
                    }
                }
                else
                {
                    hostIsSet = false;
                }


                // A curtain wall without a parallel host is reported and skipped once the user
                // presses OK.
                if (hostIsSet == false)
                {
                    // The localized message is formatted with the curtain wall's id.
                    string message = Tallenex.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
                    message = string.Format(message, currtainWall.Id.ToString());

                    string messageBaxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBaxCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    // user selected OK
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        continue;
                    }

                }

                // Length and Heigth are in rounded project units and size a new window type if one
                // is needed.
                wallInfo.Id = currtainWall.Id;
                wallInfo.Name = name;
                wallInfo.Length = width;
                wallInfo.Heigth = heigth;
                wallInfo.BaseOffset = baseOffset;
                wallInfo.InsertionPoint = point1;
                // The probe line runs from the insertion point to the end point accumulated during
                // the host search.
                wallInfo.TempLinePoint1 = point2;
                wallInfo.TempLinePoint2 = tempLinePoint2;

                try
                {
                    // Curtain walls have a curve location, so this cast normally throws and the
                    // rotation stays at its default.
                    LocationPoint lp = (LocationPoint)cw.Location;
                    wallInfo.Rotation = lp.Rotation;
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(exc);
                }

                instancesInfoList.Add(wallInfo);
            }

            Element windowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windowId);
            // The chosen type is fetched again for the placement loop.
            FamilySymbol newtype = (FamilySymbol)windowElement;
            Family windowType = newtype.Family;

            List<int> doneList = new List<int>();
            foreach (ElementInsertionInfo insertInfo in instancesInfoList)
            {

                #region set name

                // One transaction per curtain wall, named from the window name and the wall id.
                Transaction trans = new Transaction(document, insertInfo.Name + " - " + insertInfo.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();

                try
                {
                    // Failure handling matches the other replace routines: a new preprocessor,
                    // with failures cleared after a rollback.
                    failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                    failOpt.SetClearAfterRollback(true);
                    trans.SetFailureHandlingOptions(failOpt);
                    
                    try
                    {
                        trans.Start();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }

                // Stays null until an existing type is found or a new one is duplicated.
                FamilySymbol matchedWindowsFs = null;
               
                // Sizes and assembly compatibility decide whether an existing window type can be
                // reused, before any new type is created.
                ElementId orgAssemblyId = GetAssemblyId(windowElement);

                // The chosen type's assembly link changes how a reusable window type is looked up.
                // Without a link, any window type of the wall's size is reused.
                if (orgAssemblyId != null)
                {
                    // A locked assembly cannot be resized, so only the assembly family has to
                    // match.
                    if (IsWidthAndHeightReadOnlyNoMessageBox(orgAssemblyId, document))
                        matchedWindowsFs = FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(windowType, orgAssemblyId, insertInfo.Length, insertInfo.Heigth);
                    else
                        matchedWindowsFs = FindFamilySymbolInFamilyHavingAssemblyNew(windowType, orgAssemblyId, insertInfo.Length, insertInfo.Heigth);
                }
                else
                    matchedWindowsFs = FindFamilySymbolInFamily(windowType, insertInfo, document);

                // With no reusable type, the chosen type is duplicated under the computed name or
                // a numbered variant of it.
                if (matchedWindowsFs == null)
                {
                    SubTransaction strs = new SubTransaction(document);
                    strs.Start();

                    if (FamilySymbolUtilities.IsFamilyTypeNameValid(insertInfo.Name, newtype.Family))
                    {
                        matchedWindowsFs = (FamilySymbol)newtype.Duplicate(insertInfo.Name);
                    }
                    else
                    {
                        int temp = 1;
                        string replaceTempName = insertInfo.Name;
                        replaceTempName = replaceTempName + " " + temp.ToString();

                        // Counts up from " 1" until the family accepts the name.
                        while (!FamilySymbolUtilities.IsFamilyTypeNameValid(replaceTempName, newtype.Family))
                        {
                            replaceTempName = insertInfo.Name;
                            temp = temp + 1;
                            replaceTempName = replaceTempName + " " + temp.ToString();
                        }

                        matchedWindowsFs = (FamilySymbol)newtype.Duplicate(replaceTempName);
                    }

                    try
                    {
                        strs.Commit();
                    }
                    catch
                    {
                    }

                    // Regenerates so the duplicated type exists before its size is set, and again
                    // afterwards so placement sees the new size.
                    document.Regenerate();

                    // Sizes are converted from project units back to internal units before they
                    // are written.
                    double nlength = MyUnit.CovertToAPI(insertInfo.Length, this._commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    double nheight = MyUnit.CovertToAPI(insertInfo.Heigth, this._commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

                    ElementInfoCS.SetParameterValue(matchedWindowsFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(matchedWindowsFs, BuiltInParameter.GENERIC_WIDTH, nlength);

                    document.Regenerate();
                }
                #endregion

                // The temporary line is drawn before placement and removed after it on both
                // placement paths.
                ModelLine tempLine = MyGeometry.DrawLine(document, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

                // When the window replaces the wall, the wall is deleted and the transaction is
                // committed and restarted before placement.
                if (addWindow == false)
                {// delete wall
                    ElementInfoCS.DeleteElement(document, insertInfo.Id);
                    try
                    {
                        // Errors from this commit or restart are ignored, and placement goes ahead
                        // in whatever state the transaction is in.
                        trans.Commit();
                        trans.Start();
                    }
                    catch
                    {
                    }
                }

                // The chosen family's hosting behaviour decides between free placement and
                // placement on the host wall.
                int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(windowType, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                List<int> doneListA = new List<int>();

                // Holds the new window's id for the assembly steps after placement.
                ElementId newElementId = null;

                if (hostingBehaviour == 0)
                {
                    // Free-standing windows are placed at the insertion point on the chosen type's
                    // level.
                    FamilyInstance newElement = document.Create.NewFamilyInstance(insertInfo.InsertionPoint, matchedWindowsFs, windowElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    // An unflipped curtain wall must end up with the window facing away from the
                    // wall orientation, while a flipped wall needs it facing along it. Facing and
                    // hand are flipped together to keep the handing.
                    if (insertInfo.FacingFliped == false)
                    {
                        // Example: for an unflipped wall oriented toward +Y, a window placed
                        // facing +Y matches the direction, so facing and hand are both flipped and
                        // the window ends up facing -Y.
                        if (newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }
                    else
                    {
                        // With a flipped wall, the window has to face along the orientation, so a
                        // window that faces elsewhere is flipped.
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }

                    // The hand orientation is matched afterwards only when a target hand
                    // orientation was recorded.
                    FixFamilyInstanceHandOrientation(newElement, insertInfo);

                    // Any angle left between the facing and the wall direction is removed by
                    // rotating about the vertical axis at the insertion point.
                    double rotation = newElement.FacingOrientation.AngleTo(insertInfo.Direction);

                    XYZ point1a = insertInfo.InsertionPoint;
                    XYZ point2a = point1a + XYZ.BasisZ;
                    Line axis = MyGeometry.NewLineBound(document.Application.Create, point1a, point2a);

                    // AngleTo returns an unsigned angle from 0 to π, so any remaining offset is
                    // turned in one direction about the upward axis.
                    ElementTransformUtilities.RotateElement(document, newElement.Id, axis, rotation, true);

                    doneList.Add(newElement.Id.IntegerValue);
                    doneListA.Add(newElement.Id.IntegerValue);

                    newElementId = newElement.Id;
                }
                else
                {
                    // Hosted types are placed on the chosen wall at its level and then moved to
                    // the exact insertion point.
                    FamilyInstance newElement = document.Create.NewFamilyInstance(insertInfo.InsertionPoint, matchedWindowsFs, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    ElementTransformUtilities.MoveElement(newElement, XYZ.Zero, true);

                    // The location point is read back so that the hosted window can be moved onto
                    // the exact insertion point.
                    LocationPoint lp = newElement.Location as LocationPoint;

                    // The point is set only when the location exists and can be written.
                    if (lp != null && !lp.IsReadOnly)
                    {
                        try
                        {
                            lp.Point = insertInfo.InsertionPoint;
                        }
                        catch (Exception exc)
                        {
                            // A failed move is logged and reported to the user, but the window
                            // stays where it was placed.
                            DebugUtilities.WriteLine(exc);

                            string message = Tallenex.Mui.Localization.GetString("messageCantSetLocationPoint");
                            string messageBaxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage");
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBaxCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                    }

                    // The hosted window gets the same flip rule as the free-standing one.
                    if (insertInfo.FacingFliped == false)
                    {
                        if (newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }
                    else
                    {
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }

                    FixFamilyInstanceHandOrientation(newElement, insertInfo);

                    doneList.Add(newElement.Id.IntegerValue);
                    doneListA.Add(newElement.Id.IntegerValue);

                    newElementId = newElement.Id;
                }

                // delete line anyway
                ElementInfoCS.DeleteElement(document, tempLine);

                // The assembly is resized only when it is editable and no longer matches the new
                // window.
                if (orgAssemblyId != null && !IsWidthAndHeightReadOnlyNoMessageBox(orgAssemblyId, document))
                {
                    // The new window is read back to find the assembly its type links to.
                    Element newWindowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, newElementId);
                    FamilyInstance newWindowInstance = (FamilyInstance)newWindowElement;

                    ElementId assemblyId = GetAssemblyId(newWindowInstance);
                    Element assElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                    FamilySymbol assFs = (FamilySymbol)assElement;

                    // Only a size mismatch leads to a new or different assembly type.
                    if (IsWindowAndAssemblyEqual(newElementId, assFs.Id, document) == false)
                    {
                        double width1 = 0;
                        double height1 = 0;
                        // GetDimensions gives the window's own size if it has one, otherwise its
                        // type's, in rounded project units.
                        GetDimensions(newWindowElement, ref width1, ref height1, document);

                        // A same-sized type in the assembly family is reused when one exists.
                        FamilySymbol assFsNew = FindFamilySymbolInFamily(assFs.Family, width1, height1, document);

                        SubTransaction st = new SubTransaction(document);
                        st.Start();

                        // When nothing matches, the assembly is duplicated and sized to the
                        // window; otherwise the type that was found is linked.
                        if (assFsNew == null)
                            CreateNewAssembly(newWindowElement, assElement, document);
                        else
                            CreateFromExistingAssembly(newWindowInstance, assFsNew, document);

                        st.Commit();
                    }
                }

                // This runs inside the open transaction, as ResizeAssemblyByWindowOne requires.
                List<int> assemblysInfoIds = new List<int>();
                // ResizeAssemblyByWindowOne replaces _selectedElementsIds with this one-id list.
                // The loop here runs over instancesInfoList, so it is not affected.
                assemblysInfoIds.Add(newElementId.IntegerValue);
                ResizeAssemblyByWindowOne(assemblysInfoIds);

                try
                {
                    // Commit errors are ignored, and the next curtain wall is processed.
                    trans.Commit();
                }
                catch
                {
                }

            }
            // The curtain wall path always writes to the windows naming file, whatever the
            // category of the chosen type.
            if (ntn != null)
            {
                ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
            }
            else
            {
                // Without a scheme, the default marker is saved in the windows file.
                ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
                ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
            }

            // The dialog closes after all the curtain walls.
            _BIDForm.Close();
        }

        /// <summary>
        /// Places the chosen type unchanged on each curtain wall's host, then adjusts the linked
        /// assembly. The wall itself is deleted unless windows are being added.
        /// </summary>
        public void replaceCurtainWallWithWindowsNewDimension(ElementId windowId, bool addWindow)
        {
            // Uses the same host search as the old-dimension routine, but never creates or resizes
            // window types.
            Document document = this._commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application application = document.Application;
            UIDocument uidoc = new UIDocument(document);

            List<ElementInsertionInfo> instancesInfoList = new List<ElementInsertionInfo>();

            // The chosen type is placed as it is, so the window keeps the type's own size.
            Element windowElem = ElementInfoCS.GetElement(document, windowId);
            FamilySymbol windowFamilysymbolF = (FamilySymbol)windowElem;

            foreach (int id in _selectedElementsIds)
            {
                Element cw = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
                Wall currtainWall = (Wall)cw;

                // The raw length and height stay in internal units here. They are only stored and
                // never size a type on this path.
                double width = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double heigth = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                double baseOffset = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_BASE_OFFSET);

                LocationCurve lc = currtainWall.Location as LocationCurve;
                ElementArray wallEndElements = lc.get_ElementsAtJoin(0);
                ElementArray wallEndElements1 = lc.get_ElementsAtJoin(1);
                Line loc = lc.Curve as Line;

                // The window is centred on the midpoint of the curtain wall's location line and
                // raised by the base offset.
                XYZ point1 = MyGeometry.GetMiddlePointOfCurve(loc);

                XYZ point2 = new XYZ(point1.X, point1.Y, point1.Z + baseOffset);

                BoundingBoxXYZ bbox1 = currtainWall.get_BoundingBox(document.ActiveView);
                Outline outline = new Outline(bbox1.Min, bbox1.Max);
                // Candidate host walls must overlap the curtain wall's box in the active view.
                BoundingBoxIntersectsFilter filter1 = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector col = new FilteredElementCollector(document);
                IList<Element> walls = col.WherePasses(filter1).OfCategory(BuiltInCategory.OST_Walls).ToElements();

                XYZ p = null;
                XYZ tempLinePoint2 = new XYZ(point2.X, point2.Y, point2.Z);
                ElementInsertionInfo wallInfo = new ElementInsertionInfo();
                List<Wall> internalWallList = new List<Wall>();

                XYZ wallOritenation = currtainWall.Orientation;

                bool hostIsSet = false;


                // The same parameter as in the old-dimension path: a value of 0 chooses the
                // farthest parallel wall instead of the nearest one.
                Parameter wallExternalLayerParam = windowElem.get_Parameter("external_layer");
                bool walllExternalLayerBool = false;
                if (wallExternalLayerParam != null)
                {
                    if (wallExternalLayerParam.AsInteger() == 0)
                    {// external
                        walllExternalLayerBool = true;
                    }
                }

                //findIntersection
                foreach (Element e in walls)
                {
                    // Each wall that is not a curtain wall is probed and kept when it runs
                    // parallel to the curtain wall, as in the old-dimension routine.
                    if (e is Wall && ((Wall)e).WallType.Kind != WallKind.Curtain)
                    {
                        LocationCurve lc1 = ((Wall)e).Location as LocationCurve;
                        Line loc1 = lc1.Curve as Line;

                        XYZ ends1 = MyGeometry.GetEndPoint(loc, 0) - MyGeometry.GetEndPoint(loc, 1);
                        ends1 = ends1.Normalize();
                        XYZ oritenation = ((Wall)e).Orientation;

                        Wall internalWall = (Wall)e;
                        double thikness = GetWallThickness(internalWall);

                        // The probe end moves one wall thickness along the curtain wall's
                        // orientation.
                        tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                        try
                        {
                            MyGeometry.NewLineBound(_commandData.Application.Application.Create, point2, tempLinePoint2);
                        }
                        catch (Exception exc)
                        {
                            DebugUtilities.WriteLine(exc);
                            continue;
                        }

                        List<Face> faceNormalsTemp = new List<Face>();

                        MyGeometry.FindIntersectionsMethod(loc, e, ref faceNormalsTemp, _commandData);

                        if (IsLinesParallel(loc1, loc))
                        {
                            internalWallList.Add(internalWall);
                        }

                        // The probe end is reset for the next candidate.
                        tempLinePoint2 = point2;
                    }
                }

                if (internalWallList.Count != 0)
                {
                    if (internalWallList.Count >= 1)
                    {
                        // The same starting extremes as in the other routine, so the first
                        // candidate always wins its first comparison.
                        double emin = double.MaxValue;
                        double emax = double.MinValue;
                        List<double> lista = new List<double>();

                        for (int i = 0; i < internalWallList.Count; i++)
                        {
                            Line wallCurve1 = (internalWallList[i].Location as LocationCurve).Curve as Line;
                            IntersectionResult res = wallCurve1.Project(point2);
                            // The distance from the insertion point to the candidate's projected
                            // point ranks the hosts.
                            double dist = MyGeometry.GetXYZWithZ(res.XYZPoint, point2.Z).DistanceTo(point2);

                            if (walllExternalLayerBool == false)
                            {
                                if (dist < emin)
                                {
                                    emin = dist;

                                    wallInfo.Host = internalWallList[i];
                                    double thikness = GetWallThickness(internalWallList[i]);

                                    tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                                    hostIsSet = true;
                                }
                            }
                            else
                            {
                                if (dist > emax)
                                {
                                    emax = dist;


                                    wallInfo.Host = internalWallList[i];
                                    double thikness = GetWallThickness(internalWallList[i]);

                                    tempLinePoint2 = tempLinePoint2 + wallOritenation * thikness;

                                    hostIsSet = true;
                                }
                            }
                        }

                        hostIsSet = true;
                        // The facing direction and flipped state are taken from the curtain wall.
                        wallInfo.FacingFliped = currtainWall.Flipped;
                        wallInfo.Direction = wallOritenation;

                        point1 = point2;

                        if (wallInfo.Host != null)
                        {
                            if ((wallInfo.Host.Location is LocationCurve) == true)
                            {
                                point1 = (wallInfo.Host.Location as LocationCurve).Curve.Project(point2).XYZPoint;
                                // The insertion point is lowered by 1/304.8 ft, which is one
                                // millimetre in internal feet, below the curtain wall base plus
                                // offset.
                                point1 = new XYZ(point1.X, point1.Y, point2.Z - (1.0 / 304.8));
                            }
                        }
                    }
                }
                else
                {
                    hostIsSet = false;
                }


                // A wall with no parallel host is reported and then skipped.
                if (hostIsSet == false)
                {
                    string message = Tallenex.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
                    message = string.Format(message, currtainWall.Id.ToString());

                    string messageBaxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBaxCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    // user selected OK
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        continue;
                    }

                }

                // Name is not assigned on this path; only sizes and placement data are stored.
                wallInfo.Id = currtainWall.Id;
                wallInfo.Length = width;
                wallInfo.Heigth = heigth;
                wallInfo.BaseOffset = baseOffset;
                wallInfo.InsertionPoint = point1;
                wallInfo.TempLinePoint1 = point2;
                wallInfo.TempLinePoint2 = tempLinePoint2;

                try
                {
                    LocationPoint lp = (LocationPoint)cw.Location;
                    wallInfo.Rotation = lp.Rotation;
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(exc);
                }

                instancesInfoList.Add(wallInfo);
            }

            Element windowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windowId);
            FamilySymbol newtype = (FamilySymbol)windowElement;
            Family windowType = newtype.Family;

            List<int> doneList = new List<int>();
            foreach (ElementInsertionInfo insertInfo in instancesInfoList)
            {

                #region set name

                // One transaction per curtain wall, named from the stored name and the wall id.
                Transaction trans = new Transaction(document, insertInfo.Name + " - " + insertInfo.Id.ToString());
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();

                try
                {
                    failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                    failOpt.SetClearAfterRollback(true);
                    trans.SetFailureHandlingOptions(failOpt);

                    try
                    {
                        trans.Start();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }

                // The temporary line is drawn and removed within the same transaction.
                ModelLine tempLine = MyGeometry.DrawLine(document, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

                // Unlike the old-dimension routine, the wall is deleted without a separate commit
                // before placement.
                if (addWindow == false)
                {// delete wall
                    ElementInfoCS.DeleteElement(document, insertInfo.Id);
                }

                // delete line anyway
                ElementInfoCS.DeleteElement(document, tempLine);

                
                // The chosen family's hosting behaviour picks the placement path.
                int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(windowType, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                List<int> doneListA = new List<int>();

                ElementId orgAssemblyId = null;

                if (hostingBehaviour == 0)
                {
                    // The type is placed unchanged, so its own size is used rather than the
                    // curtain wall's size.
                    FamilyInstance newElement = document.Create.NewFamilyInstance(insertInfo.InsertionPoint, newtype, windowElem.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    // Same facing rule as in the old-dimension routine: facing and hand are
                    // flipped together when the facing does not suit the wall's flipped state.
                    if (insertInfo.FacingFliped == false)
                    {
                        if (newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }
                    else
                    {
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }

                    FixFamilyInstanceHandOrientation(newElement, insertInfo);

                    // The angle left between the facing and the wall's orientation is removed by a
                    // rotation.
                    double rotation = newElement.FacingOrientation.AngleTo(insertInfo.Direction);

                    XYZ point1a = insertInfo.InsertionPoint;
                    XYZ point2a = point1a + XYZ.BasisZ;
                    Line axis = MyGeometry.NewLineBound(document.Application.Create, point1a, point2a);

                    ElementTransformUtilities.RotateElement(document, newElement.Id, axis, rotation, true);

                    doneListA.Add(newElement.Id.IntegerValue);
                    doneList.Add(newElement.Id.IntegerValue);

                    // This id belongs to the new window, not to an assembly, and it is what the
                    // assembly resize below receives.
                    orgAssemblyId = newElement.Id;
                }
                else
                {
                    // Hosted windows are placed on the chosen host wall, at that wall's level.
                    FamilyInstance newElement = document.Create.NewFamilyInstance(insertInfo.InsertionPoint, newtype, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    LocationPoint lp = newElement.Location as LocationPoint;

                    // The point is set only on a writable location; a failure is logged and
                    // reported.
                    if (lp != null && !lp.IsReadOnly)
                    {
                        try
                        {
                            lp.Point = insertInfo.InsertionPoint;
                        }
                        catch (Exception exc)
                        {
                            DebugUtilities.WriteLine(exc);

                            string message = Tallenex.Mui.Localization.GetString("messageCantSetLocationPoint");
                            string messageBaxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage");
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBaxCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                    }

                    if (insertInfo.FacingFliped == false)
                    {
                        if (newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }
                    else
                    {
                        if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newElement.flipFacing();
                            newElement.flipHand();
                        }
                    }

                    FixFamilyInstanceHandOrientation(newElement, insertInfo);

                    doneListA.Add(newElement.Id.IntegerValue);
                    doneList.Add(newElement.Id.IntegerValue);

                    orgAssemblyId = newElement.Id;
                }

                List<int> assemblysInfoIds = new List<int>();
                // The new window's id is passed so that its assembly link can be resized to the
                // window's size.
                assemblysInfoIds.Add(((ElementId)orgAssemblyId).IntegerValue);
                ResizeAssemblyByWindowOne(assemblysInfoIds);

                #endregion

                try
                {
                    // Commit failures are ignored.
                    trans.Commit();
                }
                catch
                {
                }
            }

            // Closes the dialog after all the curtain walls.
            _BIDForm.Close();
        }
 
        /// <summary>
        /// Picks the highest suffix after the separator among the family's type names. Numbers are
        /// compared by value and letters through LetterToNumber. Example: suffixes "3", "b" and
        /// "12" give "12" when b maps below 12.
        /// </summary>
        private string getLattestSymbol(string separator, Family _family)
        {
            // Collects the text after the separator in each type name that has some.
            var list = new List<string>();

            // Index into list of the best suffix so far. It stays 0 if nothing beats the starting
            // value.
            int element = 0;

            // An empty separator returns an empty string at once.
            if (separator != "")
            {
                string el = "";
                foreach (FamilySymbol fs in _family.Symbols)
                {
                    // Types with no text after the separator are left out.
                    el = StringUtilities.getSymbolsAfterSeparator(fs.Name, separator);
                    if (el != String.Empty) list.Add(el);
                    el = String.Empty;

                }

                // newEl starts at 0, so a suffix must map above 0 to win. For example, the
                // suffixes "0" and "0" leave element at 0 and return the first entry.
                int newIntElement = 0, newEl = 0;
                foreach (string str in list)
                {
                    bool successful = false;
                    int result = 0;

                    try
                    {
                        // A numeric suffix is compared by its integer value. Non-numeric text
                        // throws FormatException, which is logged.
                        result = System.Convert.ToInt32(str);
                        successful = true;
                    }
                    catch (FormatException exc)
                    {
                        DebugUtilities.WriteLine(exc);
                    }

                    if (successful)
                    {
                        newIntElement = result;

                        // Example: for "3" then "12", 3 beats 0 and selects the first entry, then
                        // 12 beats 3 and moves element to "12".
                        if (newIntElement > newEl)
                        {
                            // IndexOf returns the first equal entry. Duplicate suffixes from
                            // different types still point to the same text.
                            element = list.IndexOf(str);
                            newEl = newIntElement;
                            // A numeric suffix skips the letter checks below.
                            continue;
                        }
                    }

                    // Non-numeric suffixes are ranked by their letter value, by lower or upper
                    // case.
                    if (StringUtilities.IsLower(str))
                    {
                        newIntElement = StringUtilities.LetterToNumberLower(str);
                        if (newIntElement > newEl)
                        {
                            element = list.IndexOf(str);
                            newEl = newIntElement;
                        }
                    } 
                    else if (StringUtilities.IsUpper(str))
                    {
                        newIntElement = StringUtilities.LetterToNumber(str);
                        if (newIntElement > newEl)
                        {
                            element = list.IndexOf(str);
                            newEl = newIntElement;
                        }
                    }
                }

                // An empty list means no type name has text after the separator, so the result is
                // an empty string.
                if (list.Count == 0) return "";
            }
            else
            {
                return "";
            }

            // Returns the best suffix as text, not as its number.
            return list[element];
        }

        /// <summary>
        /// Compares only the directions of the two lines. Their positions do not matter, so
        /// collinear and offset lines both pass.
        /// </summary>
        public bool IsLinesParallel(Line line1, Line line2)
        {
            // Each direction runs from end 0 to end 1. Reversed lines still count as parallel,
            // because the cross product's length ignores sign.
            XYZ xyzA = MyGeometry.GetEndPoint(line1, 1) - MyGeometry.GetEndPoint(line1, 0);
            xyzA = xyzA.Normalize();
            XYZ xyzB = MyGeometry.GetEndPoint(line2, 1) - MyGeometry.GetEndPoint(line2, 0);
            xyzB = xyzB.Normalize();

            xyzA.CrossProduct(xyzB).GetLength();

            // The squared length of the cross product of two unit vectors is sin² of the angle
            // between them. A value below 0.001 accepts lines within about 1.8 degrees of parallel
            // or antiparallel.
            double res = Math.Pow(xyzA.CrossProduct(xyzB).GetLength(),2); // is 0 if parallel

            if (Math.Abs(res) < 0.001)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A stored suffix is valid only if no type in the family already uses it after the
        /// separator.
        /// </summary>
        private bool isValidSymbol(NewTypeNaming ntn, FamilySymbol famFs)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;

            // Lists the suffixes found after the separator among the family's types.
            List<string> pom = StringUtilities.findFamilyTypesHavingSeparator(ntn.Separator, famFs.Family);

            // Only the stored suffix in ntn is checked, not any later one.
            if (pom.Contains(ntn.Suffix)) return false;
            return true;
        }

        /// <summary>
        /// True only when every selected element is an instance hosted by a roof. The first other
        /// element returns false, and an empty selection returns true.
        /// </summary>
        public static bool isAllSelectedSkylights(List<int> _selectedElementsIds, Autodesk.Revit.UI.ExternalCommandData _commandData)
        {
            // Any exception, such as a failed lookup, gives false.
            try
            {
                bool isAllsky = true;

                foreach (int i in _selectedElementsIds)
                {
                    Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                    if (elem is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)elem;
                        Element host = fi.Host;

                        // Roof-hosted instances pass, and the loop continues.
                        if (host is RoofBase) continue;

                        isAllsky = false;
                        break;
                    }

                    // An element that is not an instance ends the check with false.
                    isAllsky = false;
                    break;
                }
                return isAllsky;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(exc);
                return false;
            }
        }

        /// <summary>
        /// True only when the selection holds at least one instance hosted by a roof and one
        /// instance with any other host or none.
        /// </summary>
        public static bool isAtLeastOneSkylightAndOneWindow(List<int> _selectedElementsIds, Autodesk.Revit.UI.ExternalCommandData _commandData)
        {
            try
            {
                bool isSky = false;
                bool isWind = false;

                // Elements that are not instances are ignored.
                foreach (int i in _selectedElementsIds)
                {
                    Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                    if (elem is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)elem;
                        Element host = fi.Host;

                        if (host is RoofBase)
                        {
                            isSky = true;
                            continue;
                        }

                        // An instance with a host other than a roof, or with no host, counts as a
                        // window.
                        isWind = true;
                    }
                }

                // Both kinds must be present, so an empty selection gives false.
                if (isWind)
                    return isSky;

                return false;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(exc);
                return false;
            }
        }

        /// <summary>
        /// Static naming helper. It writes the text around the size separator into the three ref
        /// values.
        /// </summary>
        public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
        {
            // Captures the text around the first "x" or "X" between two numbers. Example: "900 mm
            // x 1200 mm" gives first = " mm ", separator = "x" and second = " mm". When several
            // matches exist, the last one wins. With no match, the ref values stay as they were
            // passed in.
            var regex = new System.Text.RegularExpressions.Regex(@"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
            var matches = regex.Matches(input);

            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                first = match.Groups["first"].Value;
                second = match.Groups["second"].Value;
                separatorX = match.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Returns the new element id as an int. Id 0 means the type is free-standing: it is placed
        /// at the point, flipped to match and rotated by the stored rotation. Any other id means it
        /// is hosted and placed on the stored host.
        /// </summary>
        private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo)
        {
            // Hosting 0 means free placement; any other value places the instance on the recorded
            // host.
            if (hostingBehaviour == 0)
            {
                // The level is taken from the element passed in.
                FamilyInstance newElement = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newElement.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newElement, insertInfo);

                XYZ point1 = insertInfo.InsertionPoint;
                XYZ point2 = point1 + XYZ.BasisZ;
                Line axis = MyGeometry.NewLineBound(doc.Application.Create, point1, point2);

                // Turns the instance by the recorded rotation about a vertical axis through the
                // insertion point.
                ElementTransformUtilities.RotateElement(doc, newElement.Id, axis, insertInfo.Rotation, true);

                return newElement.Id.IntegerValue;
            }
            else
            {
                // Hosted placement uses the recorded host and that host's level.
                FamilyInstance newElement = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                LocationPoint lp = newElement.Location as LocationPoint;

                // The location point is reset to the recorded point when the instance has one.
                if (lp != null)
                {
                    lp.Point = insertInfo.InsertionPoint;
                }

                // The facing is corrected after the move, then the hand.
                if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newElement.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newElement, insertInfo);

                return newElement.Id.IntegerValue;
            }
        }

        /// <summary>
        /// Same as the overload above, but also links the new instance to realAssId.
        /// </summary>
        private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo, ElementId realAssId)
        {
            if (hostingBehaviour == 0)
            {
                FamilyInstance newElement = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newElement.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newElement, insertInfo);

                XYZ point1 = insertInfo.InsertionPoint;
                XYZ point2 = point1 + XYZ.BasisZ;
                Line axis = MyGeometry.NewLineBound(doc.Application.Create, point1, point2);

                ElementTransformUtilities.RotateElement(doc, newElement.Id, axis, insertInfo.Rotation, true);

                // Links both the instance and its type to realAssId.
                SetAssemblyParameter(newElement, realAssId);

                return newElement.Id.IntegerValue;
            }
            else
            {
                FamilyInstance newElement = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                LocationPoint lp = newElement.Location as LocationPoint;

                if (lp != null)
                {
                    lp.Point = insertInfo.InsertionPoint;
                }

                if (!newElement.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newElement.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newElement, insertInfo);

                // The hosted path writes the link in the same way.
                SetAssemblyParameter(newElement, realAssId);

                return newElement.Id.IntegerValue;
            }
        }

        /// <summary>
        /// Hand flipping is attempted only when the family allows it and a target orientation was
        /// recorded.
        /// </summary>
        private void FixFamilyInstanceHandOrientation(FamilyInstance fi, ElementInsertionInfo insertInfo)
        {
            if (fi.CanFlipHand)
            {
                if (insertInfo.HandOrientation != null)
                {
                    // Flips only on a mismatch, so calling it a second time has no further effect.
                    if (!fi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
                    {
                        fi.flipHand();
                    }
                }
            }
        }

        /// <summary>
        /// Captures everything needed to recreate an instance after deletion: size in project
        /// units, host, location, rotation, facing and hand state. The name is stored unchanged.
        /// </summary>
        private ElementInsertionInfo getElementInsertionInfo(FamilyInstance curtainWall, string name)
        {
            // The argument must be a point-based FamilyInstance; callers pass window instances
            // here.
            ElementInsertionInfo retvalInfo = new ElementInsertionInfo();

            double width = 0;
            double heigth = 0;
            // The raw width and height are read first and converted below.
            InsertBeam.Util.GetWidthAndHeight(curtainWall, ref width, ref heigth);
            // Converts the size to rounded project units, the form the type lookups compare.
            GetWidthAndHeightAsProjectUnits(curtainWall, out width, out heigth, width, heigth, _commandData.Application.ActiveUIDocument.Document);

            // A LocationPoint is required. Its point becomes the insertion point, and its rotation
            // is stored.
            LocationPoint lp = curtainWall.Location as LocationPoint;
            XYZ point1 = lp.Point;

            retvalInfo.Id = curtainWall.Id;
            retvalInfo.Name = name;
            retvalInfo.Length = width;
            retvalInfo.Heigth = heigth;
            retvalInfo.Host = curtainWall.Host;
            retvalInfo.InsertionPoint = point1;
            retvalInfo.TempLinePoint1 = point1;

            // Stays at the origin unless the host is a wall or a roof.
            XYZ point2 = new XYZ(0, 0, 0);

            if (curtainWall.Host != null)
            {
                if (curtainWall.Host is Wall)
                {
                    XYZ wallOritenation = ((Wall)curtainWall.Host).Orientation;

                    point2 = new XYZ(point1.X, point1.Y, point1.Z);

                    // For a wall host, the temporary line runs 10 ft from the point along the wall
                    // orientation.
                    point2 = point2 + wallOritenation * 10;
                }
                else if (curtainWall.Host is RoofBase)
                {
                    // For a roof host, the line runs 1 ft along Y. Any other host leaves the
                    // second point at the origin.
                    XYZ _point2 = new XYZ(point1.X, point1.Y + 1, point1.Z);
                    point2 = _point2;
                }
            }

            retvalInfo.TempLinePoint2 = point2;

            if (curtainWall.Host is Wall)
            {
                Wall hostWall = curtainWall.Host as Wall;
                retvalInfo.Direction = hostWall.Orientation;
            }
            else
            {
                retvalInfo.Direction = curtainWall.FacingOrientation;
            }

            retvalInfo.Rotation = lp.Rotation;

            // The final direction is always the instance's own facing; the host-based value set
            // above does not survive.
            retvalInfo.Direction = curtainWall.FacingOrientation;

            // The flip states are stored as they are on the old instance.
            retvalInfo.FacingFliped = curtainWall.FacingFlipped;
            retvalInfo.HandFliped = curtainWall.HandFlipped;

            retvalInfo.HandOrientation = curtainWall.HandOrientation;

            return retvalInfo;
        }

        /// <summary>
        /// Convenience overload that takes the size from an insertion record.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamily(Family family, ElementInsertionInfo info, Document doc)
        {
            return FindFamilySymbolInFamily(family, info.Length, info.Heigth, doc);
        }

        /// <summary>
        /// Returns the type of the first placed instance whose effective size matches. A type with
        /// no instances can never match here.
        /// </summary>
        static FamilySymbol FindFamilySymbolInFamilyUsingInstanceDimensions(Family assemblyFamily,
            double requiredWidth, double requiredHeight, Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            double width = 0;
            double height = 0;
            foreach (FamilySymbol fs in assemblyFamily.Symbols)
            {
                // Collects every placed instance of one type.
                FamilyInstanceFilter fif = new FamilyInstanceFilter(doc, fs.Id);

                collector = new FilteredElementCollector(doc);
                ICollection<Element> elements = collector.WherePasses(fif).ToElements();

                foreach (Element element in elements)
                {
                    // Each instance's own size is used when it has one, otherwise its type's size.
                    GetDimensions(element, ref width, ref height,doc);

                    // The tolerance is 0.0001 in rounded project units, so in practice this is an
                    // exact match after rounding.
                    if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                    {
                        return fs;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First compares the size stored on each type. If no type matches, it falls back to the
        /// sizes of the placed instances of each type.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, 
            double requiredHeight, Document doc)
        {
            FamilySymbol retvalFamilySymbol = null;

            foreach (FamilySymbol fs in assemblyFamily.Symbols)
            {
                double width = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_WIDTH);
                double height = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_HEIGHT);

                GetWidthAndHeightAsProjectUnits(fs, out width, out height, doc);

                FilteredElementCollector col = new FilteredElementCollector(doc);

                // The first type in the family's order that matches is returned.
                if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                {
                    retvalFamilySymbol = fs;
                    break;
                }
            }

            if (retvalFamilySymbol != null)
                return retvalFamilySymbol;

            // Fallback: a type whose placed instances carry the required size.
            return FindFamilySymbolInFamilyUsingInstanceDimensions(assemblyFamily, requiredWidth, requiredHeight, doc);
        }

        /// <summary>
        /// Sizes are compared in rounded project units, so required sizes must come from the same
        /// conversion.
        /// </summary>
        static FamilySymbol FindFamilySymbolInFamilyHavingAssembly(Family windowFamily,
            ElementId assemblyId, double requiredWidth, double requiredHeight, Document doc)
        {
            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double width = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_WIDTH);
                double height = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_HEIGHT);

                GetWidthAndHeightAsProjectUnits(fs, out width, out height, doc);

                // Only types whose rounded size is within 0.0001 of the required size go on to the
                // link check.
                if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                {
                    ElementId fsAssemblyId = GetAssemblyId(fs);

                    // A type with the required size is accepted when it is linked to this assembly
                    // or to no assembly at all. A type linked to a different assembly is passed
                    // over.
                    if (fsAssemblyId != assemblyId)
                    {
                        if (fsAssemblyId == null)
                        {
                            return fs;
                        }
                    }
                    else
                    {
                        return fs;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a window type of the required size whose linked assembly type belongs to the
        /// same assembly family. That assembly type must also have the same size, or a zero size,
        /// which means it is not fixed.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamilyHavingAssemblyNew(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
        {
            // The selected assembly's family is the one each candidate's link must belong to.
            Element assElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
            FamilySymbol assFs = (FamilySymbol)assElem;
            Family assFamily = assFs.Family;
            
            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH);
                double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT);

                GetWidthAndHeightAsProjectUnits(fs, out width, out height, _commandData.Application.ActiveUIDocument.Document);

                // Window types of other sizes are passed over.
                if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                {
                    ElementId fsAssemblyId = GetAssemblyId(fs);

                    // A matching window type without an assembly link is passed over.
                    if (fsAssemblyId == null)
                        continue;
                    // The candidate's linked assembly type is loaded so that its family and size
                    // can be compared.
                    Element fsAssElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, fsAssemblyId);
                    FamilySymbol fsAssFs = (FamilySymbol)fsAssElem;
                    Family actualFamily = fsAssFs.Family;

                    if (actualFamily.Id == assFamily.Id)
                    {
                        double widthAssembly = (double)ElementInfoCS.GetParameterValue(fsAssFs, BuiltInParameter.GENERIC_WIDTH);
                        double heightAssembly = (double)ElementInfoCS.GetParameterValue(fsAssFs, BuiltInParameter.GENERIC_HEIGHT);

                        GetWidthAndHeightAsProjectUnits(fsAssFs, out widthAssembly, out heightAssembly, _commandData.Application.ActiveUIDocument.Document);

                        // Example: for a required 900 x 1200, a linked assembly type of 900 x 1200
                        // returns this window type, while a 600 x 600 assembly type fails here and
                        // goes on to the zero-size test.
                        if (Math.Abs(requiredWidth - widthAssembly) <= 0.0001 && Math.Abs(requiredHeight - heightAssembly) <= 0.0001)
                        {
                            return fs;
                        }
                        else
                        {
                            // A zero-size assembly type is accepted for any window size.
                            if (Math.Abs(widthAssembly) <= 0.0001 && Math.Abs(heightAssembly) <= 0.0001)
                            {// not read only
                                return fs;
                            }
                        }


                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Used when the assembly's width and height are read-only. Only the assembly family has to
        /// match, because the assembly's size cannot follow the window.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
        {

            // Only the family is taken from the selected assembly.
            Element assElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
            FamilySymbol assFs = (FamilySymbol)assElem;
            Family assFamily = assFs.Family;

            foreach (FamilySymbol fs in windowFamily.Symbols)
            {
                double width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH);
                double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT);

                GetWidthAndHeightAsProjectUnits(fs, out width, out height, _commandData.Application.ActiveUIDocument.Document);

                if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                {
                    ElementId fsAssemblyId = GetAssemblyId(fs);

                    if (fsAssemblyId == null)
                        continue;

                    Element fsAssElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, fsAssemblyId);
                    FamilySymbol fsAssFs = (FamilySymbol)fsAssElem;
                    Family actualFamily = fsAssFs.Family;

                    // Any assembly type of that family is accepted, whatever its size.
                    if (actualFamily.Id == assFamily.Id)
                    {
                        return fs;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns only the first suffix of the stored scheme's kind: "1" for a numeric suffix, "A"
        /// for upper case and "a" otherwise. The isValidSymbol loops at the call sites then move
        /// past suffixes already in use.
        /// </summary>
        private static string GetLastSymbol(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
        {
            string maxSymbol = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);

            // starting symbol
            string windowsSymbolSuffix = ntn.Suffix;

            bool gotNumber = false;
            try
            {
                // Only tests whether the stored suffix parses as an integer; the value itself is
                // not kept. For example, a stored "12" still starts at "1".
                Convert.ToInt32(windowsSymbolSuffix);
                gotNumber = true;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(exc);
            }

            if (gotNumber == true)
            {
                maxSymbol = "1";
            }
            else
            {
                if (StringUtilities.IsUpper(windowsSymbolSuffix))
                {
                    maxSymbol = "A";
                }
                else
                {
                    maxSymbol = "a";
                }
            }

            return maxSymbol;
        }

        /// <summary>
        /// Builds a scheme name from the earliest suffix getEarliestSymbol reports, or from the
        /// scheme's kind when there is none, then moves past suffixes already in use.
        /// </summary>
        private string FormatCustomName(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
        {
            string maxSymbol = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);

            // starting symbol

            if (maxSymbol == "")
            {
                string windowsSymbolSuffix = ntn.Suffix;

                bool gotNumber = false;
                try
                {
                    Convert.ToInt32(windowsSymbolSuffix);
                    gotNumber = true;
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(exc);
                }

                if (gotNumber == true)
                {
                    maxSymbol = "1";
                }
                else
                {
                    if (StringUtilities.IsUpper(windowsSymbolSuffix))
                    {
                        maxSymbol = "A";
                    }
                    else
                    {
                        maxSymbol = "a";
                    }
                }
            }

            // Advances until the suffix is free in the target family.
            while (!StringUtilities.isValidSymbol(ntn.Separator, maxSymbol, windowFamilysymbolF.Family))
            {
                maxSymbol = StringUtilities.getNextSymbolFromSymbol(maxSymbol);
            }

            // This call also changes ntn.Suffix, so the caller's scheme advances to the suffix
            // just used.
            ntn.Suffix = maxSymbol;
            return ntn.Name + ntn.Separator + maxSymbol;
        }

        /// <summary>
        /// This overload ignores the width and height the caller read before the call and reads the
        /// type's GENERIC_WIDTH and GENERIC_HEIGHT again itself.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(FamilySymbol fs, out double width, out double height, Document doc)
        {
            width = 0;
            height = 0;

            ProjectUnit unit = doc.ProjectUnit;

            // Reads the type's size in internal units.
            double widthAPI = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH);
            double heightAPI = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT);

            // Converts both values to the project's length units.
            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, widthAPI);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, heightAPI);

            // The value is rounded to two decimals and then, for millimetre projects only,
            // floored. This lets a converted 1199.996 mm become 1200.00 and then 1200, instead of
            // flooring straight down to 1199. A value of 1199.4 still floors to 1199.
            double _width = Math.Round(width, 2);
            double _height = Math.Round(height, 2);

            // The project's length display unit decides the final rounding step.
            FormatOptions formatOptions = doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length);
            var displayUnitType = formatOptions.Units;

            // Only millimetres are floored to whole numbers; any other display unit keeps two
            // decimals. The lookups below compare with a tolerance of 0.0001, so both sides must
            // go through this same rounding.
            if (displayUnitType == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(_width);
                height = Math.Floor(_height);
            }
            else
            {
                width = _width;
                height = _height;
            }

        }

        /// <summary>
        /// Reads GENERIC_WIDTH and GENERIC_HEIGHT from the element itself, so an instance yields
        /// its own values, which may be 0 when the size lives on the type.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Document doc)
        {
            ProjectUnit unit = doc.ProjectUnit;

            // Both values are read from the element itself, so for an instance these are instance
            // parameters.
            double widthAPI = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_WIDTH);
            double heightAPI = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_HEIGHT);

            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, widthAPI);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, heightAPI);

            double _width = Math.Round(width, 2);
            double _height = Math.Round(height, 2);

            FormatOptions formatOptions = doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length);
            var displayUnitType = formatOptions.Units;

            // Same millimetre rule as in the type overload.
            if (displayUnitType == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(_width);
                height = Math.Floor(_height);
            }
            else
            {
                width = _width;
                height = _height;
            }
        }

        /// <summary>
        /// Converts values the caller already holds, such as a curtain wall length and height,
        /// rather than reading parameters from the element. The element argument is not used.
        /// </summary>
        private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height,
            double width0, double height0, Document doc)
        {
            width = 0;
            height = 0;

            // The values passed in are taken to be internal units.
            double widthAPI = width0;
            double heightAPI = height0;

            width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, widthAPI);
            height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, heightAPI);

            double _width = Math.Round(width, 2);
            double _height = Math.Round(height, 2);

            FormatOptions formatOptions = doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length);
            var displayUnitType = formatOptions.Units;

            // Same two-step rounding as in the other overloads, so the results compare directly.
            if (displayUnitType == DisplayUnitType.DUT_MILLIMETERS)
            {
                width = Math.Floor(_width);
                height = Math.Floor(_height);
            }
            else
            {
                width = _width;
                height = _height;
            }
        }

        /// <summary>
        /// Cuts each number's string at its decimal separator. Example: 1200.5 and 900 give "1200"
        /// and "900". Commas are used only when both strings contain one; otherwise each string is
        /// cut at its own dot, if it has one. The incoming ref strings are always replaced by the
        /// numbers' own text.
        /// </summary>
        public static void getWithoutEmptyDecimals(double number1, double number2, 
            ref string stringNumber1, ref string stringNumber2)
        {
            // ToString uses the current culture, so the decimal mark can be a dot or a comma.
            string str1 = number1.ToString();
            string str2 = number2.ToString();

            int ie11 = str1.Length;
            int ie21 = str2.Length;

            int ie12 = str1.Length;
            int ie22 = str2.Length;

            ie11 = str1.LastIndexOf(",");
            ie21 = str2.LastIndexOf(",");

            ie12 = str1.LastIndexOf(".");
            ie22 = str2.LastIndexOf(".");

            stringNumber1 = str1;
            stringNumber2 = str2;

            // Example: 1200,5 and 900,25 become "1200" and "900". But 1200,5 paired with 900 stays
            // "1200,5", because only dots are cut on that path.
            if (ie11 != -1 && ie21 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, ie11);
                stringNumber2 = stringNumber2.Substring(0, ie21);
            }
            else
            {
                if (ie12 != -1)
                {
                    stringNumber1 = stringNumber1.Substring(0, ie12);
                }
                if (ie22 != -1)
                {
                    stringNumber2 = stringNumber2.Substring(0, ie22);
                }
            }
        }

        /// <summary>
        /// Duplicates the given assembly type under a size-based name, sets its size to the
        /// window's size and links the window to it. The caller must have an open transaction
        /// because SubTransactions are used inside.
        /// </summary>
        public static void CreateNewAssembly(Autodesk.Revit.DB.Element windowElement, Autodesk.Revit.DB.Element assemblyElement, Autodesk.Revit.DB.Document doc)
        {
            // create new assembly
            FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

            // New assembly types are created in the same family as the template.
            Family assemblyFamily = assemblyFs.Family;

            double width = 0;
            double height = 0;
            string stringWidth = "0.0";
            string stringHeight = "0.0";
            // GetDimensions returns project units, so the values are converted back to internal
            // units below before they are written.
            GetDimensions(windowElement, ref width, ref height,doc);
            // Display strings in the document's format supply the numbers for the name.
            GetNameDimensions(windowElement, ref stringWidth, ref stringHeight);

            string name = FormatName(assemblyFs, stringWidth, stringHeight);

            FamilySymbol duplicateFSNew = null;
            if ( FamilySymbolUtilities.IsFamilyTypeNameValid(name, assemblyFamily))
            {
                // The duplicate is made in the caller's open transaction, before the
                // SubTransaction below starts.
                duplicateFSNew = (FamilySymbol)assemblyFs.Duplicate(name);
            }
            else
            {
                int temp = 1;
                string replaceTempName = name;
                replaceTempName = replaceTempName + " " + temp.ToString();

                while (!FamilySymbolUtilities.IsFamilyTypeNameValid(replaceTempName, assemblyFamily))
                {
                    replaceTempName = name;
                    temp = temp + 1;
                    replaceTempName = replaceTempName + " " + temp.ToString();
                }

                duplicateFSNew = (FamilySymbol)assemblyFs.Duplicate(replaceTempName);
            }

            SubTransaction st = new SubTransaction(doc);
            st.Start();

            width = MyUnit.CovertToAPI(width, doc, UnitType.UT_Length);
            height = MyUnit.CovertToAPI(height, doc, UnitType.UT_Length);

            ElementInfoCS.SetParameterValue(duplicateFSNew, BuiltInParameter.GENERIC_WIDTH, width);
            ElementInfoCS.SetParameterValue(duplicateFSNew, BuiltInParameter.GENERIC_HEIGHT, height);
            st.Commit();

            if (windowElement is FamilySymbol)
            {
                FamilySymbol fs = (FamilySymbol)windowElement;
            }
            else if (windowElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowElement;
                FamilySymbol fs = fi.Symbol;
            }

            // The same SubTransaction object is started a second time after its first commit, to
            // link the window separately from the size change.
            st.Start();
            // Links the window to the new assembly type: an instance and its type, or a type
            // alone.
            SetAssemblyParameter(windowElement, duplicateFSNew.Id);
            st.Commit();
        }

        /// <summary>
        /// For an instance, the link is written on both the instance and its type so that
        /// GetAssemblyId sees matching values. For a type, only the type is written.
        /// </summary>
        private static void SetAssemblyParameter(Autodesk.Revit.DB.Element windowElement, ElementId assemblyId)
        {
            if (windowElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowElement;

                ElementInfoCS.SetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName, assemblyId);
                ElementInfoCS.SetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName, assemblyId);
            }
            else if (windowElement is FamilySymbol)
            {
                ElementInfoCS.SetParameterValue((FamilySymbol)windowElement, WindowsAssemblyName.AssemblyParameterName, assemblyId);
            }
        }

        /// <summary>
        /// Returns display strings in the document's unit format. The instance's strings are used
        /// when it has its own size, and its type's strings otherwise.
        /// </summary>
        public static void GetNameDimensions(Autodesk.Revit.DB.Element element, ref string stringWidth, ref string stringHeight)
        {
            FamilySymbol windowFs = null;

            // A type is used as it is; an instance falls back to its own type.
            if (element is FamilySymbol)
            {
                windowFs = (FamilySymbol)element;
            }

            if (element is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)element;
                windowFs = fi.Symbol;
            }

            if (windowFs != null)
            {
                // The instance strings and the type strings are both read before one pair is
                // chosen.
                string instanceW = element.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
                string instanceH = element.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();

                string fsW = windowFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
                string fsH = windowFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();

                // An instance width that displays as zero means the instance carries no size of
                // its own, so both dimensions are taken from the type. Only the two exact strings
                // "0.0" and "0,0" are recognised.
                if (instanceW == "0.0" || instanceW == "0,0")
                {
                    stringWidth = fsW;
                    stringHeight = fsH;
                }
                else
                {
                    stringWidth = instanceW;
                    stringHeight = instanceH;
                }
            }
            else
            {
                // Any other element supplies its own strings directly.
                stringWidth = element.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
                stringHeight = element.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();
            }
        }

        /// <summary>
        /// Builds an assembly type name from the display strings, using the unit text and separator
        /// found in the template type's name. Example: with the template "600 x 600", the strings
        /// "1200.0" and "900.0" become "1200 x 900".
        /// </summary>
        private static string FormatName(FamilySymbol assemblyFS, string nameLength, string nameHeigth)
        {
            string insertMat = string.Empty;
            string insertMatF = string.Empty;
            string separatorX = string.Empty;
            // The unit text, trailing text and separator come from the template type's name.
            findUnitNameAddin(assemblyFS.Name, ref insertMat, ref insertMatF, ref separatorX);

            if (separatorX == "") separatorX = "x";

            // The cut positions start at the full lengths.
            int te = nameLength.Length;
            int te2 = nameHeigth.Length;

            int te1, te12, te21, te22;
            try
            {
                // Positions of the last dot and the last comma in each string.
                te1 = nameLength.LastIndexOf('.');
                te12 = nameHeigth.LastIndexOf('.');

                te21 = nameLength.LastIndexOf(',');
                te22 = nameHeigth.LastIndexOf(',');

                // Prefers a dot as the decimal mark and falls back to a comma. The position found
                // is where each display string is cut.
                if (te1 == -1)
                {
                    te = te21;
                    te2 = te22;
                }
                else
                {
                    te = te1;
                    te2 = te12;
                }

                // A string with no decimal mark is used whole.
                if (te == -1)
                    te = nameLength.Length;
                if (te2 == -1)
                    te2 = nameHeigth.Length;
            }
            catch
            {
            }

            string finalName = string.Empty;

            if (insertMat.Length > 0)
            {
                insertMat = insertMat.Replace(" ", "");
                if (insertMat == "")
                    insertMat = " ";
            }

            // A unit text made only of spaces collapses to one space, which is placed on both
            // sides of the separator so the "900 x 1200" spacing is kept.
            if (insertMat == " ")
            {
                finalName = nameLength.Substring(0, te) + insertMat + separatorX +
                            insertMat + nameHeigth.Substring(0, te2) + insertMatF;
            }
            else
            {
                // Example: the template "600mm x 600mm" gives the unit text "mm" once spaces are
                // removed, so 1200.0 and 900.0 become "1200mmx900mm".
                finalName = nameLength.Substring(0, te) + insertMat + separatorX +
                            nameHeigth.Substring(0, te2) + insertMatF;
            }

            return finalName;
        }

        /// <summary>
        /// Links a window, on both the instance and its type, to an existing assembly type without
        /// changing any size.
        /// </summary>
        public static void CreateFromExistingAssembly(Autodesk.Revit.DB.FamilyInstance windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            // A SubTransaction needs the caller's transaction to be open.
            SubTransaction st = new SubTransaction(doc);
            st.Start();
            SetAssemblyParameter(windowElement, newAssemblyType.Id);
            st.Commit();
        }

        public static void CreateFromExistingAssembly(Autodesk.Revit.DB.FamilySymbol windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            SubTransaction st = new SubTransaction(doc);
            st.Start();
            // Only the type is linked here.
            SetAssemblyParameter(windowElement, newAssemblyType.Id);
            st.Commit();
        }

         
        /// <summary>
        /// Assembly button handler. It either keeps window sizes and relinks the windows, or
        /// resizes the windows to the assembly.
        /// </summary>
        public void replaceAssemblyCall(object sender, System.EventArgs e)
        {
            if (keepOldDimensions)
                replaceWindowAssemblyCall();
            else
                replaceWindowAssemblyNewDimensionCall();
        }

        /// <summary>
        /// Resizes the selected windows to the chosen assembly's size. It reuses a window type of
        /// that size linked to the assembly, or duplicates one with a scheme or dimension name.
        /// </summary>
        private void replaceWindowAssemblyNewDimensionCall()
        {
            // With no assembly chosen, the method skips this block and ends in
            // FixSelectedWindowsAssemblys.
            if (_selectedAssemblyId != null)
            {// only one assembly with given name
                Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
                FamilySymbol selectedAssemblyFs = (FamilySymbol)selectedAssemblyElement;
                Family selectedAssemblyFamily = selectedAssemblyFs.Family;

                Document doc = _commandData.Application.ActiveUIDocument.Document;
                NewTypeNaming ntn = null;

                // The naming file is picked by the assembly type's category.
                if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }

                if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
                    ntn = null;

                double width = 0;
                double heigth = 0;

                // The assembly's size, in rounded project units, is the target size for every
                // window.
                GetFamilySymbolsWidthAndHeight(selectedAssemblyFs, ref width, ref heigth, doc);

                List<int> doneWindowIds = new List<int>();

                // Each window is handled in its own transactions.
                foreach (int i in _selectedElementsIds)
                {
                    // A window whose size already fits only needs its link written again.
                    if (IsWindowAndAssemblyEqual(new ElementId(i), _selectedAssemblyId, doc))
                    {
                        // window allready in right assembly
                        // change out own Assembly

                        Element windowElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                        // Each selected element must be a FamilyInstance for the link step.
                        FamilyInstance fi = (FamilyInstance)windowElem;

                        // A short transaction only for writing the link.
                        Transaction t1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                        try
                        {
                            t1.Start();
                        }
                        catch
                        {
                        }

                        SetAssemblyParameter(fi, selectedAssemblyElement.Id);

                        try
                        {
                            t1.Commit();
                        }
                        catch
                        {
                        }

                        continue;
                    }

                    Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                    FamilySymbol elemFs = null;

                    // The window's type is needed as the template for duplication.
                    if (elem is FamilySymbol)
                    {
                        elemFs = (FamilySymbol)elem;
                    }
                    else if (elem is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)elem;
                        elemFs = fi.Symbol;
                    }

                    // The suffix starts again for each window, and the validity loop then skips
                    // the names created for earlier windows.
                    string localIval = "";
                    if (ntn != null)
                    {
                        localIval = GetLastSymbol(ntn, elemFs);
                    }

                    // Reuses a window type of the assembly's size that is linked to this assembly
                    // or to none.
                    FamilySymbol newFs = FindFamilySymbolInFamilyHavingAssembly(elemFs.Family, _selectedAssemblyId, width, heigth, doc);

                    if (newFs == null)
                    {
                        // create window new type

                        string customFormat = "";

                        if (ntn == null)
                        {
                            // The name is built from the assembly's size and name pattern and
                            // checked inside the window family.
                            customFormat = FormatDefaultName(selectedAssemblyFs, selectedAssemblyElement, elemFs.Family, doc);
                        }
                        else
                        {
                            while (!StringUtilities.isValidSymbol(ntn.Separator, localIval, elemFs.Family))
                            {
                                localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                            }

                            customFormat = ntn.Name + ntn.Separator + localIval;
                            localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                        }

                        Transaction t3 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                        try
                        {
                            t3.Start();
                        }
                        catch
                        {
                        }
                        // The window type is duplicated and then sized to the assembly.
                        newFs = (FamilySymbol)elemFs.Duplicate(customFormat);
                        double nlength = MyUnit.CovertToAPI(width, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        double nheight = MyUnit.CovertToAPI(heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                        ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_WIDTH, nlength);
                        // The duplicate is linked to the assembly before the type change, so the
                        // instance picks up a type that is already linked.
                        ElementInfoCS.SetParameterValue(newFs, WindowsAssemblyName.AssemblyParameterName, _selectedAssemblyId);

                        try
                        {
                            // Errors from the retype or relink are logged, and the transaction is
                            // still committed.
                            elem.ChangeTypeId(newFs.Id);
                            SetAssemblyParameter(elem, _selectedAssemblyId);
                        }
                        catch (Exception exc)
                        {
                            DebugUtilities.WriteLine(exc);
                        }

                        try
                        {
                            t3.Commit();
                        }
                        catch
                        {
                        }
                        
                        // Skips the reuse path below.
                        continue;
                    }

                    // Reuse path: a window type of the right size already exists.
                    Transaction t2 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                    try
                    {
                        t2.Start();
                    }
                    catch
                    {
                    }

                    try
                    {
                        elem.ChangeTypeId(newFs.Id);
                        // Only the reused type is relinked here. The instance's own assembly value
                        // is left as it was.
                        SetAssemblyParameter(newFs, _selectedAssemblyId);
                    }
                    catch (Exception exc)
                    {
                        DebugUtilities.WriteLine(exc);
                    }
                    
                    try
                    {
                        t2.Commit();
                    }
                    catch
                    {
                    }

                }
                return;
            }

             // assembly does not exist
            FixSelectedWindowsAssemblys();
        }

        /// <summary>
        /// Windows are recreated rather than retyped, so the ids change. The new ids are collected
        /// for the assembly fix at the end.
        /// </summary>
        private void replaceWindowByAssemblyDimension(ElementId _selectedAssemblyId)
        {
            // Nothing happens when no assembly id is passed.
            if (_selectedAssemblyId != null)
            {// only one assembly with given name
                Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
                FamilySymbol selectedAssemblyFs = (FamilySymbol)selectedAssemblyElement;
                Family selectedAssemblyFamily = selectedAssemblyFs.Family;

                Document doc = _commandData.Application.ActiveUIDocument.Document;
                NewTypeNaming ntn = null;

                if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }

                if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
                    ntn = null;

                double width = 0;
                double heigth = 0;

                // The target size is taken from the assembly type.
                GetFamilySymbolsWidthAndHeight(selectedAssemblyFs, ref width, ref heigth, doc);

                List<int> doneWindowIds = new List<int>();

                // The loop reads _selectedElementsIds, which callers may have just replaced.
                foreach (int i in _selectedElementsIds)
                {
                    if (IsWindowAndAssemblyEqual(new ElementId(i), _selectedAssemblyId, doc))
                    {
                        // window allready in right assembly
                        // change out own Assembly

                        Element windowElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                        FamilyInstance fi = (FamilyInstance)windowElem;

                        Transaction t1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                        try
                        {
                            t1.Start();
                        }
                        catch
                        {
                        }

                        SetAssemblyParameter(fi, selectedAssemblyElement.Id);

                        try
                        {
                            t1.Commit();
                        }
                        catch
                        {
                        }

                        continue;
                    }

                    Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);

                    FamilySymbol elemFs = null;

                    if (elem is FamilySymbol)
                    {
                        elemFs = (FamilySymbol)elem;
                    }
                    else if (elem is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)elem;
                        elemFs = fi.Symbol;
                    }

                    string localIval = "";
                    if (ntn != null)
                    {
                        localIval = GetLastSymbol(ntn, elemFs);
                    }

                    FamilySymbol newFs = FindFamilySymbolInFamilyHavingAssembly(elemFs.Family, _selectedAssemblyId, width, heigth, doc);

                    if (newFs == null)
                    {
                        // create window new type

                        string customFormat = "";

                        if (ntn == null)
                        {
                            customFormat = FormatDefaultName(selectedAssemblyFs, selectedAssemblyElement, elemFs.Family, doc);
                        }
                        else
                        {
                            while (!StringUtilities.isValidSymbol(ntn.Separator, localIval, elemFs.Family))
                            {
                                localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                            }

                            customFormat = ntn.Name + ntn.Separator + localIval;
                            localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                        }

                        Transaction t3 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                        try
                        {
                            t3.Start();
                        }
                        catch
                        {
                        }
                        newFs = (FamilySymbol)elemFs.Duplicate(customFormat);
                        double nlength = MyUnit.CovertToAPI(width, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        double nheight = MyUnit.CovertToAPI(heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                        ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                        ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_WIDTH, nlength);
                        // The instance's own size parameters are also set to the assembly's size.
                        ElementInfoCS.SetParameterValue( elem, BuiltInParameter.GENERIC_HEIGHT, nheight);
                        ElementInfoCS.SetParameterValue( elem, BuiltInParameter.GENERIC_WIDTH, nlength);

                        SetAssemblyParameter(newFs, _selectedAssemblyId);
                        SetAssemblyParameter(elem, _selectedAssemblyId);

                        // ReplaceWindows deletes the old instance and places a new one of newFs,
                        // and its new id is collected.
                        doneWindowIds.Add(ReplaceWindows(new ElementId(i), newFs, _selectedAssemblyId));

                        try
                        {
                            t3.Commit();
                        }
                        catch
                        {
                        }
                        
                        continue;
                    }

                    Transaction t2 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                    try
                    {
                        t2.Start();
                    }
                    catch
                    {
                    }

                    // The reused type is linked before the window is recreated with it.
                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                    doneWindowIds.Add(ReplaceWindows(new ElementId(i), newFs, _selectedAssemblyId));
                    
                    try
                    {
                        t2.Commit();
                    }
                    catch
                    {
                    }

                }

                // The new ids replace the selection, and their assembly links are checked.
                FixSelectedWindowsAssemblys(doneWindowIds);
            }
        }

        /// <summary>
        /// Single-window version with its own transactions. It returns early after the link-only
        /// case and after creating a new type.
        /// </summary>
        public static void replaceWindowByAssemblyDimensionOne(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
        {
            // Works on one window id in the given document and uses no controller state.
            if (_selectedAssemblyId != null)
            {// only one assembly with given name
                Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);
                FamilySymbol selectedAssemblyFs = (FamilySymbol)selectedAssemblyElement;
                Family selectedAssemblyFamily = selectedAssemblyFs.Family;
                
                NewTypeNaming ntn = null;

                if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }

                if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
                    ntn = null;

                double width = 0;
                double heigth = 0;

                GetFamilySymbolsWidthAndHeight(selectedAssemblyFs, ref width, ref heigth, doc);

                List<int> doneWindowIds = new List<int>();

                // A window that already matches only has its link written.
                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    // window allready in right assembly
                    // change out own Assembly

                    Element windowElem = ElementInfoCS.GetElement(doc, selectedWindowId);

                    FamilyInstance fi = (FamilyInstance)windowElem;

                    Transaction t1 = new Transaction(doc, "name");

                    try
                    {
                        t1.Start();
                    }
                    catch
                    {
                    }

                    SetAssemblyParameter(fi, selectedAssemblyElement.Id);

                    try
                    {
                        t1.Commit();
                    }
                    catch
                    {
                    }

                    // Ends after the link step.
                    return;
                }

                Element elem = ElementInfoCS.GetElement(doc, selectedWindowId);

                FamilySymbol elemFs = null;

                if (elem is FamilySymbol)
                {
                    elemFs = (FamilySymbol)elem;
                }
                else if (elem is FamilyInstance)
                {
                    FamilyInstance fi = (FamilyInstance)elem;
                    elemFs = fi.Symbol;
                }

                string localIval = "";
                if (ntn != null)
                {
                    localIval = GetLastSymbol(ntn, elemFs);
                }

                // Looks for a window type of the assembly's size that is linked to this assembly
                // or to none.
                FamilySymbol newFs = FindFamilySymbolInFamilyHavingAssembly(elemFs.Family, _selectedAssemblyId, width, heigth, doc);

                if (newFs == null)
                {
                    // create window new type

                    string customFormat = "";

                    if (ntn == null)
                    {
                        customFormat = FormatDefaultName(selectedAssemblyFs, selectedAssemblyElement, elemFs.Family, doc);
                    }
                    else
                    {
                        while (!StringUtilities.isValidSymbol(ntn.Separator, localIval, elemFs.Family))
                        {
                            localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                        }

                        customFormat = ntn.Name + ntn.Separator + localIval;
                        localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                    }

                    Transaction t3 = new Transaction(doc, "name");

                    try
                    {
                        t3.Start();
                    }
                    catch
                    {
                    }
                    newFs = (FamilySymbol)elemFs.Duplicate(customFormat);
                    double nlength = MyUnit.CovertToAPI(width, doc, UnitType.UT_Length);
                    double nheight = MyUnit.CovertToAPI(heigth, doc, UnitType.UT_Length);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_WIDTH, nlength);
                    // The instance's own size parameters are set as well.
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_WIDTH, nlength);

                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                    SetAssemblyParameter(elem, _selectedAssemblyId);

                    try
                    {
                        // Retype errors are caught without logging in this method.
                        elem.ChangeTypeId(newFs.Id);
                        SetAssemblyParameter(elem, _selectedAssemblyId);
                    }
                    catch (Exception)
                    {
                    }
                    
                    try
                    {
                        t3.Commit();
                    }
                    catch
                    {
                    }
                   
                    // Ends once the new type is in place.
                    return;
                }

                Transaction t2 = new Transaction(doc, "name");

                try
                {
                    t2.Start();
                }
                catch
                {
                }

                try
                {
                    // Reuse path: the window takes the existing type, and that type is linked.
                    elem.ChangeTypeId(newFs.Id);
                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(exc);
                }
                
                try
                {
                    t2.Commit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same as replaceWindowByAssemblyDimensionOne but with SubTransactions, so an outer
        /// transaction must already be open.
        /// </summary>
        public static void replaceWindowByAssemblyDimensionOneNoTransaction(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
        {
            // Makes the same decisions as the version with transactions.
            if (_selectedAssemblyId != null)
            {// only one assembly with given name
                Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);
                FamilySymbol selectedAssemblyFs = (FamilySymbol)selectedAssemblyElement;
                Family selectedAssemblyFamily = selectedAssemblyFs.Family;

                NewTypeNaming ntn = null;

                if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }

                if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
                    ntn = null;

                double width = 0;
                double heigth = 0;

                GetFamilySymbolsWidthAndHeight(selectedAssemblyFs, ref width, ref heigth, doc);

                List<int> doneWindowIds = new List<int>();

                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    // window allready in right assembly
                    // change out own Assembly

                    Element windowElem = ElementInfoCS.GetElement(doc, selectedWindowId);

                    FamilyInstance fi = (FamilyInstance)windowElem;

                    // The link-only case runs in a SubTransaction.
                    SubTransaction t1 = new SubTransaction(doc);
                    t1.Start();
                    SetAssemblyParameter(fi, selectedAssemblyElement.Id);
                    t1.Commit();

                    return;
                }

                Element elem = ElementInfoCS.GetElement(doc, selectedWindowId);

                FamilySymbol elemFs = null;

                if (elem is FamilySymbol)
                {
                    elemFs = (FamilySymbol)elem;
                }
                else if (elem is FamilyInstance)
                {
                    FamilyInstance fi = (FamilyInstance)elem;
                    elemFs = fi.Symbol;
                }

                string localIval = "";
                if (ntn != null)
                {
                    localIval = GetLastSymbol(ntn, elemFs);
                }

                FamilySymbol newFs = FindFamilySymbolInFamilyHavingAssembly(elemFs.Family, _selectedAssemblyId, width, heigth, doc);

                if (newFs == null)
                {
                    // create window new type

                    string customFormat = "";

                    if (ntn == null)
                    {
                        customFormat = FormatDefaultName(selectedAssemblyFs, selectedAssemblyElement, elemFs.Family, doc);
                    }
                    else
                    {
                        while (!StringUtilities.isValidSymbol(ntn.Separator, localIval, elemFs.Family))
                        {
                            localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                        }

                        customFormat = ntn.Name + ntn.Separator + localIval;
                        localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                    }

                    // The new type is made and applied in a single SubTransaction.
                    SubTransaction t3 = new SubTransaction(doc);

                    t3.Start();
                    
                    newFs = (FamilySymbol)elemFs.Duplicate(customFormat);
                    double nlength = MyUnit.CovertToAPI(width, doc, UnitType.UT_Length);
                    double nheight = MyUnit.CovertToAPI(heigth, doc, UnitType.UT_Length);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_WIDTH, nlength);
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_WIDTH, nlength);

                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                    SetAssemblyParameter(elem, _selectedAssemblyId);

                    try
                    {
                        elem.ChangeTypeId(newFs.Id);
                        SetAssemblyParameter(elem, _selectedAssemblyId);
                    }
                    catch (Exception exc)
                    {
                        DebugUtilities.WriteLine(exc);
                    }

                    // This commit is not wrapped, so an exception from it reaches the caller.
                    t3.Commit();

                    return;
                }

                // The reuse path runs in its own SubTransaction.
                SubTransaction t2 = new SubTransaction(doc);

                t2.Start();

                try
                {
                    elem.ChangeTypeId(newFs.Id);
                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(exc);
                }

                t2.Commit();
            }
        }


        /// <summary>
        /// Needs an open transaction from the caller. The window is recreated by ReplaceWindows and
        /// then its assembly is fixed.
        /// </summary>
        private void replaceWindowByAssemblyDimensionOneNoTrans(ElementId _selectedAssemblyId, int selectedWindowId)
        {
            // Uses the controller's command data; the caller holds the transaction.
            if (_selectedAssemblyId != null)
            {// only one assembly with given name
                Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
                FamilySymbol selectedAssemblyFs = (FamilySymbol)selectedAssemblyElement;
                Family selectedAssemblyFamily = selectedAssemblyFs.Family;

                Document doc = _commandData.Application.ActiveUIDocument.Document;
                NewTypeNaming ntn = null;

                if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
                }
                else if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
                }

                if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
                    ntn = null;

                double width = 0;
                double heigth = 0;

                GetFamilySymbolsWidthAndHeight(selectedAssemblyFs, ref width, ref heigth, doc);

                List<int> doneWindowIds = new List<int>();

                if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
                {
                    // window allready in right assembly
                    // change out own Assembly

                    Element windowElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);

                    FamilyInstance fi = (FamilyInstance)windowElem;

                    SetAssemblyParameter(fi, selectedAssemblyElement.Id);
                    // doneWindowIds is still empty here, so this call replaces
                    // _selectedElementsIds with an empty list and checks nothing.
                    FixSelectedWindowsAssemblys(doneWindowIds);
                    return;
                }

                Element elem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);

                FamilySymbol elemFs = null;

                if (elem is FamilySymbol)
                {
                    elemFs = (FamilySymbol)elem;
                }
                else if (elem is FamilyInstance)
                {
                    FamilyInstance fi = (FamilyInstance)elem;
                    elemFs = fi.Symbol;
                }

                string localIval = "";
                if (ntn != null)
                {
                    localIval = GetLastSymbol(ntn, elemFs);
                }

                FamilySymbol newFs = FindFamilySymbolInFamilyHavingAssembly(elemFs.Family, _selectedAssemblyId, width, heigth, doc);

                if (newFs == null)
                {
                    // create window new type

                    string customFormat = "";

                    if (ntn == null)
                    {
                        customFormat = FormatDefaultName(selectedAssemblyFs, selectedAssemblyElement, elemFs.Family, doc);
                    }
                    else
                    {
                        while (!StringUtilities.isValidSymbol(ntn.Separator, localIval, elemFs.Family))
                        {
                            localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                        }

                        customFormat = ntn.Name + ntn.Separator + localIval;
                        localIval = StringUtilities.getNextSymbolFromSymbol(localIval);
                    }

                    // The type is duplicated directly in the caller's transaction.
                    newFs = (FamilySymbol)elemFs.Duplicate(customFormat);
                    double nlength = MyUnit.CovertToAPI(width, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    double nheight = MyUnit.CovertToAPI(heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(newFs, BuiltInParameter.GENERIC_WIDTH, nlength);
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_HEIGHT, nheight);
                    ElementInfoCS.SetParameterValue(elem, BuiltInParameter.GENERIC_WIDTH, nlength);

                    SetAssemblyParameter(newFs, _selectedAssemblyId);
                    SetAssemblyParameter(elem, _selectedAssemblyId);

                    // The window is recreated with the new type and linked to the assembly.
                    doneWindowIds.Add(ReplaceWindows(new ElementId(selectedWindowId), newFs, _selectedAssemblyId));
                    FixSelectedWindowsAssemblys(doneWindowIds);
                    return;
                }

                SetAssemblyParameter(newFs, _selectedAssemblyId);

                // Reuse path: the found type is linked, the window is recreated with it, and then
                // its link is checked.
                doneWindowIds.Add(ReplaceWindows(new ElementId(selectedWindowId), newFs, _selectedAssemblyId));
                FixSelectedWindowsAssemblys(doneWindowIds);
            }
        }

        /// <summary>
        /// Replaces an instance by deleting it and placing a new one of the new type at the
        /// recorded point. A temporary model line is drawn and deleted in the same SubTransaction.
        /// </summary>
        private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType)
        {
            Document document = this._commandData.Application.ActiveUIDocument.Document;

            Element windowOldElem = ElementInfoCS.GetElement(document, elementId);
            // url is set only for an instance, which getElementInsertionInfo requires.
            FamilyInstance url = null;

            if (windowOldElem is FamilySymbol)
            {
                FamilySymbol windowFamilysymbolF = (FamilySymbol)windowOldElem;
            }
            else if (windowOldElem is FamilyInstance)
            {
                FamilyInstance windowFamilyInstance = (FamilyInstance)windowOldElem;
                url = windowFamilyInstance;
                FamilySymbol windowFamilysymbolF = windowFamilyInstance.Symbol;
            }

            // The name passed here is not used by the callers of this method.
            ElementInsertionInfo insertInfo = getElementInsertionInfo(url, "test");

            // Deletion and placement share one SubTransaction, so the caller must have a
            // transaction open.
            SubTransaction st = new SubTransaction(document);
            st.Start();
            // A model line is drawn from the recorded points and removed again in the same
            // SubTransaction.
            ModelLine modelLine = MyGeometry.DrawLine(document, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

            ElementInfoCS.DeleteElement(document, insertInfo.Id);
            ElementInfoCS.DeleteElement(document, modelLine);

            // The new type's hosting behaviour selects free or hosted placement.
            int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

            int iid = NewFamilyInstance(document, hostingBehaviour, newWindowType, windowOldElem, insertInfo);
            st.Commit();

            // Returns the new instance's integer id.
            return iid;
        }

        /// <summary>
        /// Like the overload above, but the new instance is linked to realAssId and keeps the old
        /// facing direction.
        /// </summary>
        private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType, ElementId realAssId)
        {
            Document document = this._commandData.Application.ActiveUIDocument.Document;

            Element windowOldElem = ElementInfoCS.GetElement(document, elementId);
            Element assembly = ElementInfoCS.GetElement(document, realAssId);

            FamilyInstance url = null;

            if (windowOldElem is FamilySymbol)
            {
                FamilySymbol windowFamilysymbolF = (FamilySymbol)windowOldElem;
            }
            else if (windowOldElem is FamilyInstance)
            {
                FamilyInstance windowFamilyInstance = (FamilyInstance)windowOldElem;
                url = windowFamilyInstance;
                FamilySymbol windowFamilysymbolF = windowFamilyInstance.Symbol;
            }

            ElementInsertionInfo insertInfo = getElementInsertionInfo(url, "test");
            // This overrides the direction from getElementInsertionInfo with the old instance's
            // facing, which sets the flip decision in NewFamilyInstance.
            insertInfo.Direction = url.FacingOrientation;

            SubTransaction st = new SubTransaction(document);
            st.Start();

            ModelLine modelLine = MyGeometry.DrawLine(document, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

            ElementInfoCS.DeleteElement(document, insertInfo.Id);
            ElementInfoCS.DeleteElement(document, modelLine);

            int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            // This overload also writes the assembly link on the new instance and its type.
            int iid = NewFamilyInstance(document, hostingBehaviour, newWindowType, windowOldElem, insertInfo, realAssId);

            st.Commit();
            return iid;
        }

        /// <summary>
        /// Same behaviour as SelectedAssemblyChanged: only a single selection updates the chosen
        /// assembly.
        /// </summary>
        public void assemblySelected(object sender, System.EventArgs e)
        {
            ListView lv = (ListView)sender;

            if (lv.SelectedItems.Count == 1)
            {
                _selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// With an assembly chosen, each window is linked directly if its size already matches or
        /// the assembly is locked. Otherwise it is linked to a same-sized type of that assembly
        /// family, which is created when missing.
        /// </summary>
        private void replaceWindowAssemblyCall()
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;

            if (_selectedAssemblyId != null)
            {
                // The chosen assembly type is the link target for every window.
                Element fsEl = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);

                // change all windows to this selection

                FamilySymbol assFs = (FamilySymbol)fsEl;

                foreach (int i in _selectedElementsIds)
                {
                    ElementId orgElemId = new ElementId(i);
                    Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                    // Each selected element must be a FamilyInstance.
                    FamilyInstance fi = (FamilyInstance)orgElem;
                    FamilySymbol fs = fi.Symbol;

                    ElementId id2 = fs.Id;
                    ElementId assId = _selectedAssemblyId;

                    // Compares the window type, not the instance, with the assembly. An
                    // instance-level size is therefore ignored here.
                    if (IsWindowAndAssemblyEqual(id2, assId, doc) == true)
                    {
                        // do not need all fallow
                        Transaction t2 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                        try
                        {
                            t2.Start();
                        }
                        catch
                        {
                        }

                        // With a matching size, the window is linked to the chosen assembly.
                        CreateFromExistingAssembly(fi, assFs, doc);

                        try
                        {
                            t2.Commit();
                        }
                        catch
                        {
                        }

                        continue;
                    }
                    else
                    {
                        // A locked assembly is linked as it is, with no size change.
                        if (IsWidthAndHeightReadOnlyNoMessageBox(_selectedAssemblyId, doc))
                        { // assembly is readonly no setting must be changed
                            Transaction t4 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
                            try
                            {
                                t4.Start();
                            }
                            catch
                            {
                            }

                            CreateFromExistingAssembly(fi, assFs, doc);

                            try
                            {
                                t4.Commit();
                            }
                            catch
                            {
                            }
                            continue;
                        }
                    }


                    // try check dimensions plus family

                    double width = 0;
                    double heigth = 0;
                    // The window's size is used to pick a same-sized type in the assembly family.
                    GetDimensions(orgElem, ref width, ref heigth, doc);

                    FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assFs.Family, width, heigth, doc);

                    Transaction t3 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                    try
                    {
                        t3.Start();
                    }
                    catch
                    {
                    }

                    if (matchedAssemblyFs == null)
                    {
                        // With no same-sized type, the chosen assembly is duplicated and sized to
                        // the window.
                        CreateNewAssembly(orgElem, fsEl, doc);
                    }
                    else
                    {
                        // Otherwise the window is linked to the same-sized type that was found.
                        CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                    }

                    try
                    {
                        t3.Commit();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // fix windows

                FixSelectedWindowsAssemblys();
            }
        }

        /// <summary>
        /// Shows a warning when the assembly size is locked. It returns true only when the user
        /// confirms with OK.
        /// </summary>
        private bool IsWidthAndHeightReadOnly(ElementId assemblyId)
        {
            Element assemblyElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

            FamilySymbol assemblyFs = null;

            // An assembly instance is resolved to its type.
            if (assemblyElem is FamilyInstance)
            {
                FamilyInstance assemblyFI = (FamilyInstance)assemblyElem;
                assemblyFs = assemblyFI.Symbol;
            }
            else
            {
                assemblyFs = (FamilySymbol)assemblyElem;
            }

            Parameter widthParameter = assemblyFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
            Parameter heightParameter = assemblyFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);

            // Either parameter being read-only counts as locked.
            if (widthParameter.IsReadOnly == true || heightParameter.IsReadOnly == true)
            {
                string message = Tallenex.Mui.Localization.GetString("messageAssemblyLockedWidthHeight");
                string messageBaxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionAssemblyLockedWidthHeight");
                DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBaxCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                // user selected OK
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    return true;
                }
                else
                    return false;

            }

            // Editable sizes return false without showing any message.
            return false;
        }

        /// <summary>
        /// The size is treated as locked when either GENERIC_WIDTH or GENERIC_HEIGHT on the
        /// assembly type is read-only. An assembly instance is resolved to its type first.
        /// </summary>
        public static bool IsWidthAndHeightReadOnlyNoMessageBox(ElementId assemblyId, Document doc)
        {
            Element assemblyElem = ElementInfoCS.GetElement(doc, assemblyId);

            FamilySymbol assemblyFs = null;

            if (assemblyElem is FamilyInstance)
            {
                FamilyInstance assemblyFI = (FamilyInstance)assemblyElem;
                assemblyFs = assemblyFI.Symbol;
            }
            else
            {
                assemblyFs = (FamilySymbol)assemblyElem;
            }

            Parameter widthParameter = assemblyFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
            Parameter heightParameter = assemblyFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);

            if (widthParameter.IsReadOnly == true || heightParameter.IsReadOnly == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as FixSelectedWindowsAssemblys without the read-only check, so a locked assembly
        /// may be duplicated and relinked.
        /// </summary>
        private void FixSelectedWindowAssembly(List<int> id)
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in id)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol fs = fi.Symbol;

                // Windows without a link are skipped.
                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // Windows that already match are left alone.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == true)
                {// allrigth
                    continue;
                }

                // get dimensions

                double width = 0;
                double heigth = 0;
                GetDimensions(orgElem, ref width, ref heigth, doc);

                // Looks for a same-sized type in the linked assembly's family.
                FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assemblyFs.Family, width, heigth, doc);

                // One transaction for each window that needs a change.
                Transaction t3 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                try
                {
                    t3.Start();
                }
                catch
                {
                }

                if (matchedAssemblyFs == null)
                {
                    CreateNewAssembly(orgElem, assemblyElement, doc);
                }
                else
                {
                    CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                }

                try
                {
                    t3.Commit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Goes through the current selection and relinks each window whose editable assembly does
        /// not match its size. It uses a same-sized assembly type when one exists and creates one
        /// otherwise.
        /// </summary>
        private void FixSelectedWindowsAssemblys()
        {
            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in _selectedElementsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol fs = fi.Symbol;

                // Windows with no link, or whose instance and type links disagree, are skipped.
                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // if read only return

                if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                    continue;

                // Windows that already match need no change.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == true)
                {// allrigth
                    continue;
                }

                // get dimensions

                double width = 0;
                double heigth = 0;
                GetDimensions(orgElem, ref width, ref heigth, doc);

                // Looks for an assembly type of the window's size before creating one.
                FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assemblyFs.Family, width, heigth, doc);

                Transaction t3 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");

                try
                {
                    t3.Start();
                }
                catch
                {
                }

                if (matchedAssemblyFs == null)
                {
                    CreateNewAssembly(orgElem, assemblyElement, doc);
                }
                else
                {
                    CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                }

                try
                {
                    t3.Commit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Windows are resized to their assembly's size. Every mismatched window gets its own
        /// transactions inside replaceWindowByAssemblyDimensionOne.
        /// </summary>
        public void ResizeWindowByAssembly(List<int> selectedWindowsIds)
        {
            // Replaces the stored selection with the ids passed in.
            _selectedElementsIds = selectedWindowsIds;

            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in selectedWindowsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol fs = fi.Symbol;

                // Windows without a link are left alone.
                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // Windows that already match need no change.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == true)
                {
                    // allrigth
                    continue;
                }

                // get dimensions
                replaceWindowByAssemblyDimensionOne(assemblyFs.Id, i, doc);
            }
        }

        /// <summary>
        /// Same as ResizeWindowByAssembly, but runs without opening transactions, so the caller
        /// must hold one.
        /// </summary>
        public void ResizeWindowByAssemblyOne(List<int> selectedWindowsIds)
        {
            // Replaces the stored selection with the ids passed in.
            _selectedElementsIds = selectedWindowsIds;

            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in selectedWindowsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol fs = fi.Symbol;

                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // Windows that already match are skipped.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == true)
                {
                    // allrigth
                    continue;
                }

                // get dimensions
                replaceWindowByAssemblyDimensionOneNoTrans(assemblyFs.Id, i);
            }
        }

        /// <summary>
        /// Windows linked to a locked assembly are skipped rather than resized.
        /// </summary>
        public void ResizeAssemblyByWindow(List<int> selectedWindowsIds)
        {
            // The stored selection becomes this list.
            _selectedElementsIds = selectedWindowsIds;

            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in selectedWindowsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol windowFs = fi.Symbol;

                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == true)
                {
                    // allright
                    continue;
                }

                if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc))
                    continue;

                // get dimensions

                double width = 0;
                double heigth = 0;

                // The window's own size, or its type's, in project units.
                GetDimensions(orgElem, ref width, ref heigth, doc);

                FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assemblyFs.Family,width, heigth, doc);

                // One transaction for each window that needs a new link.
                Transaction t3 = new Transaction(doc, "name");

                try
                {
                    t3.Start();
                }
                catch
                {
                }

                if (matchedAssemblyFs == null)
                {
                    CreateNewAssembly(orgElem, assemblyElement, doc);
                }
                else
                {
                    CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                }

                try
                {
                    t3.Commit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// There is no transaction here; the caller must already have one open, as the curtain wall
        /// replacement does.
        /// </summary>
        public bool ResizeAssemblyByWindowOne(List<int> selectedWindowsIds)
        {
            // The stored selection becomes this list.
            _selectedElementsIds = selectedWindowsIds;

            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in selectedWindowsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol windowFs = fi.Symbol;

                ElementId assemblyId = GetAssemblyId(fi);

                // A window with no link moves on to the next id.
                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // An already matching window returns true straight away and ends the loop, so
                // later ids are not processed. A locked assembly returns false. A resized window
                // moves on to the next id.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) != true)
                {
                    if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc) == false)
                    {
                        double width = 0;
                        double heigth = 0;

                        GetDimensions(orgElem, ref width, ref heigth, doc);

                        FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assemblyFs.Family, width, heigth, doc);

                        if (matchedAssemblyFs == null)
                        {
                            CreateNewAssembly(orgElem, assemblyElement, doc);
                        }
                        else
                        {
                            CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                        }
                    }
                    else
                    {
                        return false;
                    }

                    continue;
                }

                return true;
            }

            // An empty list, or one with no linked windows, returns true.
            return true;
        }

        /// <summary>
        /// This replaces the controller's selection list, so the handlers that run afterwards act
        /// on these ids.
        /// </summary>
        public void FixSelectedWindowsAssemblys(List<int> selectedWindowsIds)
        {
            _selectedElementsIds = selectedWindowsIds;

            Document doc = _commandData.Application.ActiveUIDocument.Document;

            foreach (int i in selectedWindowsIds)
            {
                ElementId orgElemId = new ElementId(i);
                Element orgElem = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, orgElemId);

                FamilyInstance fi = (FamilyInstance)orgElem;
                FamilySymbol windowFs = fi.Symbol;

                // Only linked windows are examined.
                ElementId assemblyId = GetAssemblyId(fi);

                if (assemblyId == null)
                    continue;

                Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
                FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;

                // A mismatch with an editable assembly resizes the assembly to the window. A
                // locked assembly instead resizes the windows to the assembly's size.
                if (IsWindowAndAssemblyEqual(orgElemId, assemblyFs.Id, doc) == false)
                {
                    if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc) == false)
                    {
                        double width = 0;
                        double heigth = 0;

                        GetDimensions(orgElem, ref width, ref heigth, doc);

                        FamilySymbol matchedAssemblyFs = FindFamilySymbolInFamily(assemblyFs.Family, width, heigth, doc);

                        Transaction t3 = new Transaction(doc, "name");

                        try
                        {
                            t3.Start();
                        }
                        catch
                        {
                        }

                        if (matchedAssemblyFs == null)
                        {
                            CreateNewAssembly(orgElem, assemblyElement, doc);
                        }
                        else
                        {
                            CreateFromExistingAssembly(fi, matchedAssemblyFs, doc);
                        }

                        try
                        {
                            t3.Commit();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // replaceWindowByAssemblyDimension walks _selectedElementsIds, which now
                        // equals this list, and the break then ends this loop.
                        replaceWindowByAssemblyDimension(assemblyFs.Id);
                        break;
                    }
                    
                    continue;
                }
            }
        }

        /// <summary>
        /// Keeps the ElementId from the Tag of the single selected assembly item.
        /// </summary>
        public void SelectedAssemblyChanged(object sender, System.EventArgs e)
        {
            ListView lv = (ListView)sender;

            if (lv.SelectedItems.Count == 1)
            {
                _selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Either id may be a type or an instance, since GetDimensions turns each into rounded
        /// project-unit sizes; replaceWindowAssemblyCall passes a window type id here.
        /// </summary>
        public static bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId, Document doc)
        {
            Element windowEl = ElementInfoCS.GetElement(doc, windowId);
            Element assemblyEl = ElementInfoCS.GetElement(doc, assemblyId);

            double widthWindow = 0;
            double heigthWindow = 0;

            double widthAssembly = 0;
            double heigthAssembly = 0;

            GetDimensions(windowEl, ref widthWindow, ref heigthWindow, doc);
            GetDimensions(assemblyEl, ref widthAssembly, ref heigthAssembly, doc);

            // An assembly whose width or height is 0.1 or less in project units has no fixed size,
            // so it counts as matching every window. Example: a 0 x 0 assembly type never triggers
            // a new assembly.
            if (widthAssembly <= 0.1 || heigthAssembly <= 0.1)
                return true;

            // Example: 900 x 1200 against 900 x 1200 is equal, while 900 x 1200 against 600 x 1200
            // is not.
            if (Math.Abs(widthWindow - widthAssembly) <= 0.0001 && Math.Abs(heigthWindow - heigthAssembly) <= 0.0001)
                return true;

            return false;
        }

        /// <summary>
        /// Same as the static overload, except the name must be free in elementFs's own family.
        /// </summary>
        private string FormatDefaultName(FamilySymbol elementFs, Element el, Document doc)
        {
            string insertText = string.Empty;
            string insertTextF = string.Empty;
            string separatorX = string.Empty;

            double dim1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
            double dim2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();

            // The width and height from the element replace the raw type values.
            GetDimensions(el, ref dim1, ref dim2, doc);

            string str1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();

            string str2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();

            string str11 = str1, str22 = str2;
            // Display strings from the element or from its type.
            GetNameDimensions(el, ref str11, ref str22);

            getWithoutEmptyDecimals(dim1, dim2, ref str11, ref str22);

            // The unit text and separator follow the type's name pattern.
            findUnitNameAddin(elementFs.Name, ref insertText, ref insertTextF, ref separatorX);

            string customFormat = string.Empty;

            if (separatorX == "") separatorX = "x";

            if (insertText.Length > 0)
            {
                insertText = insertText.Replace(" ", "");
                if (insertText == "")
                    insertText = " ";
            }

            // A spaces-only unit text becomes a single space on both sides of the separator. Any
            // other unit text is written once, before the separator.
            if (insertText == " ")
            {
                customFormat = str11 + insertText + separatorX + insertText + str22 + insertTextF;
            }
            else
            {
                customFormat = str11 + insertText + separatorX + str22 + insertTextF;
            }

            // If the name is taken, the suffixes " 1", " 2" and so on are tried until one is free.
            // Example: "900x1200" becomes "900x1200 1", and then "900x1200 2".
            if (FamilySymbolUtilities.IsFamilyTypeNameValid(customFormat, elementFs.Family) == false)
            {
                int temp = 1;
                string replaceTempName = customFormat;
                replaceTempName = replaceTempName + " " + temp.ToString();

                while (!FamilySymbolUtilities.IsFamilyTypeNameValid(replaceTempName, elementFs.Family))
                {
                    replaceTempName = customFormat;
                    temp = temp + 1;
                    replaceTempName = replaceTempName + " " + temp.ToString();
                }
                customFormat = replaceTempName;

            }

            return customFormat;
        }


        /// <summary>
        /// Example: an element of 900 x 1200 with a type named "600 x 600" gives "900 x 1200", or
        /// "900 x 1200 1" if that name is taken in windowFamily.
        /// </summary>
        public static string FormatDefaultName(FamilySymbol elementFs, Element el, Family windowFamily, Document doc)
        {
            string insertText = string.Empty;
            string insertTextF = string.Empty;
            string separatorX = string.Empty;

            // These raw values are overwritten by GetDimensions below and only decide which
            // decimals getWithoutEmptyDecimals strips.
            double dim1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
            double dim2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();

            // The element's size in rounded project units; an instance with no size of its own
            // uses its type's.
            GetDimensions(el, ref dim1, ref dim2, doc);

            string str1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();

            string str2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();

            string str11 = str1, str22 = str2;
            // Display strings, which are later replaced by the numbers' own text.
            GetNameDimensions(el, ref str11, ref str22);

            getWithoutEmptyDecimals(dim1, dim2, ref str11, ref str22);

            // The unit text and separator come from the template type's name.
            findUnitNameAddin(elementFs.Name, ref insertText, ref insertTextF, ref separatorX);

            string customFormat = string.Empty;

            if (separatorX == "") separatorX = "x";

            if (insertText.Length > 0)
            {
                insertText = insertText.Replace(" ", "");
                if (insertText == "")
                    insertText = " ";
            }

            if (insertText == " ")
            {
                customFormat = str11 + insertText + separatorX + insertText + str22 + insertTextF;
            }
            else
            {
                customFormat = str11 + insertText + separatorX + str22 + insertTextF;
            }

            // The name is checked against the target window family, not the family of elementFs,
            // because the new type is created in the target family.
            if (FamilySymbolUtilities.IsFamilyTypeNameValid(customFormat, windowFamily) == false)
            {
                int temp = 1;
                string replaceTempName = customFormat;
                replaceTempName = replaceTempName + " " + temp.ToString();

                while (!FamilySymbolUtilities.IsFamilyTypeNameValid(replaceTempName, windowFamily))
                {
                    replaceTempName = customFormat;
                    temp = temp + 1;
                    replaceTempName = replaceTempName + " " + temp.ToString();
                }
                customFormat = replaceTempName;

            }

            return customFormat;
        }

        /// <summary>
        /// The first two reads are replaced by the rounded project-unit values.
        /// </summary>
        public static void GetFamilySymbolsWidthAndHeight(FamilySymbol elementFs, ref double returnWidth, ref double returnHeight, Document doc)
        {
            returnWidth = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
            returnHeight = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();
            GetWidthAndHeightAsProjectUnits(elementFs, out returnWidth, out returnHeight, doc);
        }

        /// <summary>
        /// Gives a size in rounded project units. An instance uses its own width and height unless
        /// both are zero, in which case its type's are used; a type uses its own; any other element
        /// leaves the ref values as they were passed.
        /// </summary>
        public static void GetDimensions(Element el, ref double Width, ref double Height, Document doc)
        {
            if (el is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)el;
                FamilySymbol fs = fi.Symbol;

                try
                {
                    double iWidth = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_WIDTH);
                    double iHeight = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_HEIGHT);
                    GetWidthAndHeightAsProjectUnits(el, out iWidth, out iHeight, doc);

                    double cWidth = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_WIDTH);
                    double cHeight = (double)ElementInfoCS.GetParameterValue( fs, BuiltInParameter.GENERIC_HEIGHT);

                    // The type's size, used as the fallback.
                    GetWidthAndHeightAsProjectUnits(fs, out cWidth, out cHeight,doc);

                    // Both instance dimensions must be zero before the type's size is used. If
                    // only one is zero, the instance values are kept as they are.
                    if (iWidth == 0 && iHeight == 0)
                    {
                        Width = cWidth;
                        Height = cHeight;
                    } 
                    else
                    {
                        Width = iWidth;
                        Height = iHeight;
                    }
                }
                catch (Exception exc)
                {
                    // A read failure gives 0 x 0; on the assembly side, IsWindowAndAssemblyEqual
                    // treats that as a size that matches any window.
                    DebugUtilities.WriteLine(exc);
                    Width = 0;
                    Height = 0;
                }

            }
            else if (el is FamilySymbol)
            {
                FamilySymbol fs = (FamilySymbol)el;
                // A type is converted in the same way.
                Width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH);
                Height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fs, out Width, out Height, doc);
            }

        }

        /// <summary>
        /// The thickness is the wall type's width, which every wall of that type shares.
        /// </summary>
        private double GetWallThickness(Wall wall)
        {
            WallType wt = wall.WallType;
            Parameter pwidth = wt.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            // The value is in internal feet, matching the orientation vectors it scales.
            return pwidth.AsDouble();
        }


    }

}
