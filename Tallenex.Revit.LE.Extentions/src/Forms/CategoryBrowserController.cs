/*
 * Replaces selected windows, doors, skylights or curtain walls in the active Revit document with a
 * type picked in a list. It also keeps each window's linked assembly type, an ElementId parameter
 * on both instance and type, sized like the window. List and checkbox handlers store the picked
 * type, the picked assembly and the keep-old-dimensions flag, and the click handlers read them to
 * choose a path. Keep-old paths find or duplicate a type of the old size, named from a stored
 * suffix scheme or from the sizes; new-dimension paths use the picked type as it is. Replace paths
 * give each element its own transaction and close the owning form at the end.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Tallenex.Gui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System.Collections.Generic;
using System.Text.RegularExpressions;



namespace Tallenex.Revit.LE.Extentions.Forms
{
	public class CategoryBrowserController
	{
		/// <summary>
		/// Source of the active document for every instance method, reached through
		/// Application.ActiveUIDocument.Document. Only the Initialize overloads set it, so it is
		/// null until one of them runs, and any handler called earlier fails when it dereferences
		/// it.
		/// </summary>
		ExternalCommandData _commandData=null;
		/// <summary>
		/// Id of the type last picked in the type list, taken from the list item's Tag by
		/// itemSelected. The replace handlers pass it on as the target type. It stays null until
		/// exactly one item has been selected, and a later multi-selection leaves the previous
		/// single pick in place.
		/// </summary>
		ElementId _selectedElementId = null;
		/// <summary>
		/// Id of the assembly type last picked in the assembly list, set by assemblySelected or
		/// SelectedAssemblyChanged. While it is null, the assembly handlers skip replacement and
		/// only re-fit existing assemblies to their windows.
		/// </summary>
		ElementId _selectedAssemblyId = null;
		/// <summary>
		/// Integer ids of the elements being replaced. Initialize stores the caller's list itself,
		/// and the Resize and Fix methods overwrite it with the list they are given. The last such
		/// call therefore decides what a later handler iterates.
		/// </summary>
		List<int> _selectedElementsIds = null;
		/// <summary>
		/// Form closed at the end of each replace method. Only the four-argument Initialize sets
		/// it, so after the single-argument overload the replace methods would dereference null
		/// when they call Close.
		/// </summary>
		Form _BIDForm=null;
		public int selectedWindowElementIntId;
		public NewTypeNaming ntn;
		/// <summary>
		/// When true, curtain-wall conversion keeps the curtain wall and only adds the window. When
		/// false, the curtain wall is deleted. It is set through SetAddWindow and read at click
		/// time.
		/// </summary>
		bool addWindow = false;
		/// <summary>
		/// Mirrors the keep-old-dimensions checkbox. It starts true, so every click handler takes
		/// the keep-old-dimension path until the box is unchecked.
		/// </summary>
		bool keepOldDimensions = true;

		#region DEFAULT CONSTRUCTOR

		/// <summary>
		/// default constructor
		/// </summary>
		public CategoryBrowserController()
		{
		}

		#endregion

		#region INITIALIZATION
		/// <summary>
		/// Initialize members
		/// </summary>
		/// <param name="commandData"></param>
		/// <param name="categoryId"></param>
		/// <param name="selectedElementsIds"></param>
		/// <param name="parentForm"></param>
		public void Initialize(ExternalCommandData commandData, ElementId categoryId,List<int> selectedElementsIds, System.Windows.Forms.Form parentForm)
		{
			// The selection list is kept by reference, not copied, so changes the caller makes to
			// it before a click are seen by the handlers.
			_commandData=commandData;
			_BIDForm = parentForm;
			_selectedElementsIds = selectedElementsIds;
		}

		/// <summary>
		/// Lighter setup for callers that only use the Resize and Fix methods, which set the
		/// selection themselves. The form and selection stay as they were, so the replace methods
		/// still need the four-argument overload to have run.
		/// </summary>
		public void Initialize(ExternalCommandData commandData)
		{
			_commandData = commandData;
		}
		#endregion

		public void itemSelected(System.Object sender, System.EventArgs e) 
		{
			// The cast ties this handler to ListView events; any other sender throws
			// InvalidCastException. Each item's Tag must hold an ElementId, or the cast below
			// throws.
			ListView listView = (ListView) sender; 

			// Only a single selection updates the pick. Zero or several selected items leave the
			// previous id unchanged.
			if (listView.SelectedItems.Count == 1)
			{
				_selectedElementId = (ElementId) listView.SelectedItems[0].Tag; 
			}

		}
		public void cbKeepOldDimensionsCheckedChanged(System.Object sender, System.EventArgs e) 
		{
			// Wired to the keep-old-dimensions checkbox. The flag is read again at every click, so
			// toggling it between clicks switches the path the next click takes.
			CheckBox cb = (CheckBox)sender;
			keepOldDimensions = cb.Checked;
		}

		#region implementation
		public void editFamilyCall(System.Object sender, System.EventArgs e) 
		{
		}

		/// <summary>
		/// Must be called before the curtain-wall click, since replaceCurtainWallWithWindowCall
		/// passes on the value current at click time.
		/// </summary>
		public void SetAddWindow(bool value)
		{
			addWindow = value;
		}
		
		public void replaceWithWindowCall(System.Object sender, System.EventArgs e) 
		{
			// Both paths act on the stored picked type and the stored selection. The keep-old path
			// finds or duplicates types so each element keeps its size; the other switches to the
			// picked type's own size.
			if (keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
				return;
			}
			// New dimension
			replaceWithWindowNewDimension(_selectedElementId);
		}

		/// <summary>
		/// Gives each selected instance the picked type with that type's own size. A first pass
		/// records point, rotation, host, facing and hand orientation of every instance before
		/// anything changes, because the second pass may delete an instance and rebuild it from
		/// that record. The second pass runs one transaction per instance. It changes the type in
		/// place when hosting behaviour matches, rebuilds the instance as unhosted when the target
		/// is unhosted, and then re-fits the assembly.
		/// </summary>
		public void replaceWithWindowNewDimension(ElementId selectedElementId)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			List<SelectedElementsInfo> selectedElements = new List<SelectedElementsInfo>();
			foreach (int id in _selectedElementsIds)
			{
				Element selctedSkylight = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id); //user selected skylight
				// The cast and the LocationPoint read assume every selected id is a point-based
				// family instance. A wall or a curve-based instance makes this loop throw before
				// any change is made.
				FamilyInstance fi = (FamilyInstance)selctedSkylight;
				LocationPoint lp = fi.Location as LocationPoint;
				double rotation = lp.Rotation;
				XYZ orientation = fi.FacingOrientation;
				selectedElements.Add(new SelectedElementsInfo(selctedSkylight.Id, lp.Point,
																fi.Host,
																orientation,
																rotation,
																fi.HandOrientation));
			}

			Element selectedElement = ElementInfoCS.GetElement(doc, selectedElementId);
			if (selectedElement is FamilySymbol)
			{
				FamilySymbol fs = (FamilySymbol)selectedElement;
				Family f = fs.Family;
			}
			else if (selectedElement is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)selectedElement;
				Family f = fi.Symbol.Family;
			}

			// From here on the picked element must be a FamilySymbol. Its family's hosting
			// behaviour is compared below with the family of each original instance.
			FamilySymbol familySymbol = (FamilySymbol)selectedElement;
			FamilyHostingBehavior familyHostingBehavior = (FamilyHostingBehavior)ElementInfoCS.GetParameterValue(
																	familySymbol.Family,
																	BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

			List<int> familyIds = new List<int>();
			foreach (SelectedElementsInfo insertInfo in selectedElements)
			{
				// One transaction per instance, named after its id, so each instance is committed
				// on its own. Warnings raised while it runs go to CantReplaceWarningSwallower, and
				// rolled-back failures are cleared.
				Transaction tr = new Transaction(doc, insertInfo.Id.ToString());
				FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
				failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
				failOpt.SetClearAfterRollback(true);
				tr.SetFailureHandlingOptions(failOpt);
				// Start failures are caught and ignored; the element operations below are
				// attempted whether or not the transaction opened.
				try {
					tr.Start();
				}

				catch { }
				// The instance is fetched again by id inside the transaction, so the hosting
				// behaviour of its current family is the one compared.
				Element element = ElementInfoCS.GetElement(doc, insertInfo.Id);
				FamilyHostingBehavior hostBehavior = (FamilyHostingBehavior)ElementInfoCS.GetParameterValue(((FamilyInstance)element).Symbol.Family,
																	BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				// When hosting behaviour differs, a change of type id is not attempted. If the new
				// type is unhosted, a fresh instance is created at the old point and the old element
				// is deleted.
				if (hostBehavior != familyHostingBehavior)
				{
					// An unhosted target gets a fresh free instance at the recorded point, on the
					// level of the picked element. It is then oriented to the recorded facing and,
					// where the family allows, to the recorded hand direction.
					if (familyHostingBehavior == FamilyHostingBehavior.None)
					{
						FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, familySymbol, selectedElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

						if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.FacingOrientation))
						{
							newVarFi.flipFacing();
						}

						if (newVarFi.CanFlipHand)
						{
							if (!newVarFi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
							{
								newVarFi.flipHand();
							}
						}

						// Rotation is applied about a vertical axis through the insertion point.
						// For a point at (10, 5, 0) the axis runs from (10, 5, 0) to (10, 5, 1),
						// and the new instance is turned by the original's recorded rotation
						// angle.
						XYZ startPoint = insertInfo.InsertionPoint;
						XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
						Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
						ElementTransformUtilities.RotateElement(doc, newVarFi.Id, axis, insertInfo.Rotation, true);
						familyIds.Add(newVarFi.Id.IntegerValue);

						// The original is deleted only after its replacement exists, inside the
						// same transaction, so a rolled-back transaction keeps the original.
						ElementInfoCS.DeleteElement(doc, insertInfo.Id);
						// From here on element refers to the new instance, so a hosted original
						// rebuilt as unhosted continues to the assembly check below.
						element = newVarFi;
					}
					// An unhosted original skips the assembly check below. The transaction is
					// committed before the loop moves on.
					if (hostBehavior == FamilyHostingBehavior.None)
					{
						try {
							tr.Commit();
						}

						catch { }
						continue;
					}
				}
				else
				{
					// Same hosting behaviour: the type is swapped in place, keeping host, location
					// and orientation, and the instance takes the picked type's size.
					element.ChangeTypeId(familySymbol.Id);
				}
				// Check assemblies
				ElementId assemblyId = GetAssemblyId(element);

				// Reached by in-place type changes, by hosted originals rebuilt as unhosted, and
				// by pairs of differing hosted behaviours, where the original keeps its old type.
				// GetAssemblyId returns null when instance and type disagree, and a null id skips
				// re-fitting.
				if (assemblyId != null)
				{ //if there is a assemby id parameter

					Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

					// IsWindowAndAssemblyEqual also reports equal for an assembly whose width or
					// height is 0.1 or less, so zero-sized assemblies are never re-fitted here.
					if (!IsWindowAndAssemblyEqual(element.Id, assemblyId, doc))//if window and assembly dimensions are NOT equal
					{ //match the assembly with new dimension

						// CreateNewAssembly duplicates and resizes the assembly type inside this
						// sub-transaction of the instance's transaction, so its changes roll back
						// together with the instance's.
						SubTransaction transaction = new SubTransaction(doc);
						transaction.Start();
						CreateNewAssembly(element, assemblyElement, doc);
						transaction.Commit();
					}
				}
				// Commit failures are caught and ignored, and the loop goes on with the next
				// instance.
				try {
					tr.Commit();
				}

				catch { }
			}
			// The form is closed once every instance has been processed; an exception thrown
			// earlier leaves it open.
			_BIDForm.Close();
		}

		/// <summary>
		/// replaces the selected windows with the given window type, keeping the dimensions of the selected windows
		/// </summary>
		/// <param name="windowId"></param>
		public void replaceWithWindowOldDimension(ElementId windowId)
		{
			// Keeps every selected instance's size while moving it into the picked type's family.
			// Pass one works out, per instance, a size in project units and a new type name. Pass
			// two finds a type of that size in the picked family, or duplicates the picked type
			// under the name and sets its width and height. It then re-fits the assembly, swaps or
			// rebuilds the instance, and commits. The naming scheme is written back to its file at
			// the end.
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			
			Element element = ElementInfoCS.GetElement(doc, windowId);
			NewTypeNaming ntn = null;
			// The picked type's category chooses the naming file: windows and doors each have
			// their own. Any other category leaves ntn null, which selects size-based names.
			if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
			{
				ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
			}
			else if(element.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
			{
				ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
			}
			// A stored Name equal to TypeNamingXML.DefaultString marks that no custom scheme is
			// active, so names also fall back to sizes.
			if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
			{
				ntn = null;
			}

			FamilySymbol familySymbol = (FamilySymbol)element;
			List<ElementInsertionInfo> listInsertInfo = new List<ElementInsertionInfo>();
			// Running suffix shared by all instances. It starts at the stored Suffix, or at "a"
			// when that is empty, and advances past each name it hands out. With Name "W",
			// Separator "-" and an empty Suffix, the first instance gets W-a, or a later suffix
			// from getNextSymbolFromSymbol when isValidSymbol rejects a.
			string symbolSymbol = "";
			if (ntn != null)
			{
				symbolSymbol = ntn.Suffix;
				if (symbolSymbol == "")
				{
					symbolSymbol = "a";
				}
			}
			
			foreach (int id in _selectedElementsIds)
			{
				/* 
				 * 1) determina info de inserare ale element pt elementul curent
				 * 2) creeaza un nume nou pentru family type-ul curent
				 * 3) s-ar putea ca numele creat sa existe deja  -  aici nu verifica si nu modifica
				 * se intoarce pentru pasul 1) pt urmatorul elemnt
				 */
				Element selectedWindow = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id); //user selected window
				// Each selected id must be a family instance. Its current type supplies the size,
				// and it is kept as FamilyFS for the assembly comparison in pass two.
				FamilyInstance fi = (FamilyInstance)selectedWindow;
				
				FamilySymbol fs = fi.Symbol;
				string name = "";
				if (ntn == null) //d-nu name for window type comes from automatical naming depending of windoe size 
				{
					// Size-based name: the numbers come from the instance's effective width and
					// height and the pattern from the old type's name. Clashes are checked against
					// the picked family, where the new type will live.
					name = FormatDefaultName(fs, selectedWindow, familySymbol.Family, doc);
				}

				else //custom name
				{
					// Suffixes already taken in the picked family are skipped. The suffix is
					// advanced once more after use because the type carrying this name is only
					// created in pass two, so it is not yet in the family when the next instance
					// is named.
					while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, familySymbol.Family))
					{
						symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
					}
					name = ntn.Name + ntn.Separator + symbolSymbol;
					symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
				}

				// getElementInsertionInfo records the size in project units, plus the location,
				// host, rotation, facing and hand data. Pass two needs these after the original
				// may already be gone.
				ElementInsertionInfo insertInfo = getElementInsertionInfo(fi, name);
				insertInfo.FamilyFS = fs;
				listInsertInfo.Add(insertInfo); // d-window has all insert info
			}

			Element replaceElement = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol replaceFamilySymbol = (FamilySymbol)replaceElement;
			Family windowFamily = replaceFamilySymbol.Family;

			//Find assembly
			ElementId assemblyId = GetAssemblyId(replaceElement); //check if there is a assembly id parameter

			List<int> familyIds = new List<int>(); //stores Ids of all added elements
            
			foreach (ElementInsertionInfo insertInfo in listInsertInfo)
			{
				// One transaction per instance, named after the new type name and the instance id.
				// Setup and Start failures are caught and ignored, and warnings go to
				// CantReplaceWarningSwallower.
				Transaction tr = new Transaction(doc, insertInfo.Name + " - " + insertInfo.Id.ToString());
				FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
				try
				{
					failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
					failOpt.SetClearAfterRollback(true);
					tr.SetFailureHandlingOptions(failOpt);
					try
					{
						tr.Start();
					}

					catch
					{ }
				}
				catch
				{ }
				//First test to see whether there is already a window that has proper instance parameters
				FamilySymbol newWindowType = null;
				if (assemblyId == null)
				{
					// Match by size only: first on type parameters, then on the effective size of
					// placed instances of each type.
					newWindowType = FindFamilySymbolInFamily(windowFamily, insertInfo, doc);
				}
				else
				{
					newWindowType = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, assemblyId , insertInfo.Length, insertInfo.Heigth);
				}

				if (newWindowType == null)
				{
					//In case we didn't find a proper window, we duplicate the current family symbol and will change its parameters
					/* se creaza tipul de familie pt element cu numele creat in pasul 2 */
					SubTransaction trWindow = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
					trWindow.Start();
					// Duplicate under the planned name if the family accepts it, otherwise append
					// a counter. When "1200x1500" is taken, "1200x1500 1", "1200x1500 2" and so on
					// are tried. The counter is always appended to the base name, so suffixes
					// never pile up.
					if (FamilySymbolUtilities.IsFamilyTypeNameValid(insertInfo.Name, replaceFamilySymbol.Family))
					{
						newWindowType = (FamilySymbol)replaceFamilySymbol.Duplicate(insertInfo.Name);
					}
					else
					{
						int i = 1;
						string newName = insertInfo.Name;
						newName = newName + " " + i;
						while (!FamilySymbolUtilities.IsFamilyTypeNameValid(newName, replaceFamilySymbol.Family))
						{
							newName = insertInfo.Name;
							i = i + 1;
							newName = newName + " " + i;
						}
						newWindowType = (FamilySymbol)replaceFamilySymbol.Duplicate(newName);
					}
					try
					{
						trWindow.Commit();
					}

					catch
					{ }


					// The recorded sizes are in rounded project units, so they are converted back
					// with MyUnit.CovertToAPI before being written as the new type's
					// GENERIC_HEIGHT and GENERIC_WIDTH. Length feeds the width.
					double length = MyUnit.CovertToAPI(insertInfo.Length, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
					double height = MyUnit.CovertToAPI(insertInfo.Heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

					/* se modifica dimensiunile tipului de familie cuw width si height ale elementului */
					ElementInfoCS.SetParameterValue(newWindowType, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(newWindowType, BuiltInParameter.GENERIC_WIDTH, length);

					// The duplicate is asked for its assembly. If it reports one, the steps below
					// work with assemblyId, the picked type's assembly, looked up again by id.
					ElementId realAssId = GetAssemblyId(newWindowType);

					if (realAssId != null)
					{
						Element realAssElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
						FamilySymbol realAssSymbol = (FamilySymbol)realAssElement;

						bool shouldContinue = true;
						// The comparison uses the old type's size. If it differs from the assembly
						// and the assembly's width or height is read-only, the assembly cannot be
						// resized, so the new type is linked to it unchanged and the size lookup
						// below is skipped.
						if (!IsWindowAndAssemblyEqual(insertInfo.FamilyFS.Id, assemblyId, doc))
						{
							if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
							{
								CreateFromExistingAssembly(newWindowType, realAssSymbol, doc);
								shouldContinue = false;
							}
						}
						if (shouldContinue)
						{
							Element newAssElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
							FamilySymbol newAssemblySymbol = (FamilySymbol)newAssElement;
							Family newAssemblyFamily = newAssemblySymbol.Family;
							// Otherwise an assembly type of the recorded size is sought in the
							// assembly's family. If none is found, CreateNewAssembly duplicates
							// the assembly type and sizes it from the new window type; a found
							// match is just linked.
							FamilySymbol assemblyType = FindFamilySymbolInFamily(newAssemblyFamily, insertInfo.Length, insertInfo.Heigth, doc);
							SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
							st.Start();
							//If we do not find the proper type we create a new one
							if (assemblyType == null)
							{
								CreateNewAssembly(newWindowType, newAssElement, doc);
							}
							//If we have found it we just assign this type
							else
							{
								CreateFromExistingAssembly(newWindowType, assemblyType, doc);
							}
							try
							{
								st.Commit();
							}

							catch
							{ }
						}
					}
				}
				else
				{
					//And now find out what assembly does it have to keep it consistent
					//Find it to see if it has assembly 
					ElementId adrId = GetAssemblyId(newWindowType);
					// An existing type was reused. Its own assembly, if it has one, is re-fitted
					// to the recorded size within that assembly's family, so the reused type and
					// its assembly stay consistent.
					if (adrId != null) //if it has assembly
					{
						Element realAssElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, adrId);
						FamilySymbol realAssSymbol = (FamilySymbol)realAssElement;
						Family newAssemblyFamily = realAssSymbol.Family;
						FamilySymbol assemblyType = FindFamilySymbolInFamily(newAssemblyFamily, insertInfo.Length, insertInfo.Heigth, doc);
						SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
						st.Start();
						//If we do not find the proper type we create a new one
						if (assemblyType == null)
						{
							CreateNewAssembly(newWindowType, realAssElement, doc);
						}
						//If we have found it we just assign this type
						else
						{
							CreateFromExistingAssembly(newWindowType, assemblyType, doc);
						}
						try
						{
							st.Commit();
						}

						catch
						{ }
					}
				}

				//We create a line to temporary find the wall, then we will delete it and reposition the inserted window
				ModelLine tempLine = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);
				//temporary line for better positioning


				Element insertedElement = ElementInfoCS.GetElement(doc, insertInfo.Id);
				// The temporary model line between TempLinePoint1 and TempLinePoint2 was drawn
				// just above, and the branches below delete it. The hosting behaviours of the
				// original's family and of the new type's family decide between an in-place type
				// change and a rebuild.
				FamilyHostingBehavior hostingBehavior1 = (FamilyHostingBehavior)ElementInfoCS.GetParameterValue(((FamilyInstance)insertedElement).Symbol.Family,
																	BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				FamilyHostingBehavior hostingBehavior2 = (FamilyHostingBehavior)ElementInfoCS.GetParameterValue(newWindowType.Family,
																	BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				if (hostingBehavior2 != hostingBehavior1)
				{ //if on different hosting behavior do an insertion from scractch
					// Unhosted target: the temp line and the original are deleted first. A free
					// instance is then created at the recorded point on the picked element's
					// level, flipped to the recorded facing and hand direction, and turned by the
					// recorded rotation about a vertical axis.
					if (hostingBehavior2 == FamilyHostingBehavior.None)
					{
						ElementInfoCS.DeleteElement(doc, tempLine);
						ElementInfoCS.DeleteElement(doc, insertInfo.Id);
						FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newWindowType, replaceElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
						if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
						{
							newVarFi.flipFacing();
						}
						if (newVarFi.CanFlipHand)
						{
							if (!newVarFi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
							{
								newVarFi.flipHand();
							}
						}
						XYZ startPoint = insertInfo.InsertionPoint;
						XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
						Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
						ElementTransformUtilities.RotateElement(doc, newVarFi.Id, axis, insertInfo.Rotation, true);
					}
					// Replace face based to wall based
					if (hostingBehavior1 == FamilyHostingBehavior.None)
					{
						// An unhosted original is not moved to a hosted type. Only the temp line
						// is removed, and the original keeps its old type; any new type or
						// assembly made above is still committed.
						ElementInfoCS.DeleteElement(doc, tempLine);
						try
						{
							tr.Commit();
						}

						catch
						{ }
						continue;
					}
				}
				else
				{
					// Same hosting behaviour: the type is switched in place, and the instance
					// keeps its host, location and orientation.
					insertedElement.ChangeTypeId(newWindowType.Id);

					ElementInfoCS.DeleteElement(doc, tempLine);
				}
				try
				{
					tr.Commit();
				}

				catch
				{ }
			}

			//Serialize the new type naming
			if (ntn != null)
			{
				// The custom scheme is written back as it was read; the running suffix is not
				// stored in it. Without a scheme, a record with DefaultString in all three fields
				// is written, which the next run reads as size-based naming.
				if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(element.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
				}
			}
			else
			{
				ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
				if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(element.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
				}
			}
			_BIDForm.Close();
		}
		/// <summary>
		/// Reads the assembly id from the parameter named
		/// WindowsAssemblyName.AssemblyParameterName, on both an instance and its type, or twice on
		/// a type. If only one value is set, that value is returned; if both are set and compare
		/// equal with ==, it is returned too. With none set, or two different values, the result is
		/// null. For example, an instance value of id 123 with the type unset returns 123, while
		/// 123 on the instance and 456 on the type returns null.
		/// </summary>
		public static ElementId GetAssemblyId(Element window)
		{
			ElementId instanceAssemblyParameter = null;
			ElementId fsAssemblyParameter = null;
			if (window is FamilyInstance)
			{
				FamilyInstance fi = window as FamilyInstance;
				fsAssemblyParameter = (ElementId)ElementInfoCS.GetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName);
				instanceAssemblyParameter = (ElementId)ElementInfoCS.GetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName);
			}
			else if (window is FamilySymbol)
			{
				fsAssemblyParameter = (ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
				instanceAssemblyParameter = (ElementId)ElementInfoCS.GetParameterValue((FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
			}

			if (instanceAssemblyParameter != null && fsAssemblyParameter == null)
			{
				return instanceAssemblyParameter;
			}
			else if (instanceAssemblyParameter == null && fsAssemblyParameter != null)
			{
				return fsAssemblyParameter;
			}
			else if (instanceAssemblyParameter != null && fsAssemblyParameter != null && instanceAssemblyParameter == fsAssemblyParameter)
			{
				return fsAssemblyParameter;
			}
			return null;
		}
		public void replaceWithDoorCall(System.Object sender, System.EventArgs e) 
		{
			// Doors go through the window methods unchanged; inside them the naming file is picked
			// from the category of the chosen type.
			if(keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
				return;
			}
			// New dimension
			replaceWithWindowNewDimension(_selectedElementId);
		}

		public void replaceWithSkylightCall(System.Object sender, System.EventArgs e) 
		{	
			// Skylights take the same window paths. Their roof hosts are handled by the
			// hosting-behaviour checks and by the roof case in getElementInsertionInfo.
			if (keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
				return;
			}
			// New dimension
			replaceWithWindowNewDimension(_selectedElementId);
		}

		public void replaceCurtainWallWithWindowCall(System.Object sender, System.EventArgs e) 
		{
			// Curtain walls have their own pair of methods because the window has to be placed in
			// a neighbouring wall found by geometry. addWindow, set through SetAddWindow, is
			// passed as it stands at click time.
			if (keepOldDimensions)
			{
				replaceCurtainWallWithWindowsOldDimension(_selectedElementId, addWindow);
				return;
			}
			// New dimension
			replaceCurtainWallWithWindowsNewDimension(_selectedElementId, addWindow);
		}

		/// <summary>
		/// converts the selected curtain walls to the selected window type, keeping the dimension of the previous window
		/// </summary>
		/// <param name="windowId"></param>
		/// <param name="addWindow"></param>
		public void replaceCurtainWallWithWindowsOldDimension(ElementId windowId, bool addWindow)
		{
			// Turns each selected curtain wall into a window of the picked family at the curtain
			// wall's size. Pass one measures each wall and names a type. It also takes the nearest
			// or farthest parallel ordinary wall overlapping the curtain wall's bounding box as
			// host, and computes the insertion point. Pass two finds or duplicates a type of that
			// size, creates the instance, deletes the curtain wall unless addWindow is set, and
			// re-fits the assembly.
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			Autodesk.Revit.ApplicationServices.Application app = doc.Application;
			UIDocument uidoc = new UIDocument(doc);
			List<ElementInsertionInfo> listInsertInfo = new List<ElementInsertionInfo>();

			// Only the windows naming file is read here, whatever the picked type's category.
			NewTypeNaming ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
			if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
			{
				ntn = null;
			}
			Element replaceElement = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol replaceFamilySymbol = (FamilySymbol)replaceElement;
			string symbolSymbol = "";

			if (ntn != null)
			{
				// GetLastSymbol returns a starting suffix of "1", "A" or "a" depending on the
				// stored Suffix. The loop further down then skips the ones the family already
				// uses.
				symbolSymbol = GetLastSymbol(ntn,replaceFamilySymbol);
			}


			foreach (int curtainWallObjId in _selectedElementsIds)
			{
				Element selectedCurtainWall = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, curtainWallObjId);
				Wall curtainWall = (Wall)selectedCurtainWall;
				// Display strings of length and unconnected height, used only for size-based
				// names. getWithoutEmptyDecimals replaces them from the numeric values before they
				// are used.
				string lengthstring = curtainWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueString();
				string heigthstring = curtainWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsValueString();
				
				double length = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
				double height = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
				// Converts the internal length and height to project units, rounded to two
				// decimals and floored when lengths display in millimetres. The type lookup and
				// the name both use these values.
				GetWidthAndHeightAsProjectUnits(curtainWall, out length, out height, length, height, _commandData.Application.ActiveUIDocument.Document);
				double baseOffset = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_BASE_OFFSET);


				string name = "";
				if (ntn == null)
				{
					// Rewrites both strings from the numbers, cut at the decimal mark. In a
					// culture using a dot, a 1200.5 by 2400 wall is named from "1200" and "2400".
					getWithoutEmptyDecimals(length, height, ref lengthstring, ref heigthstring);
					//Find the units
					string first = string.Empty;
					string second = string.Empty;
					string separatorX = string.Empty;
					// Takes the unit text and separator around the sizes in the curtain wall's
					// Name. A name "1200 x 2400 mm" gives first " ", separator "x" and second "
					// mm", so the new name repeats that layout with the new sizes. A name without
					// a size pattern gives an "x" separator and no unit text.
					findUnitNameAddin(curtainWall.Name, ref first, ref second, ref separatorX);
					if (separatorX == "")
					{
						separatorX = "x";
					}

					if (first.Length > 0)
					{
						first = first.Replace(" ", ""); //replace spaces with nothing
						if (first == "")
						{
							first = " ";
						}
					}

					if (first == " ")
					{
						name = lengthstring + first + separatorX + first + heigthstring + second;
					}
					else
					{
						name = lengthstring + first + separatorX + heigthstring + second;
					}

				}
				else
				{
					while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, replaceFamilySymbol.Family))
					{
						symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
					}
					name = ntn.Name + ntn.Separator + symbolSymbol;
					symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
				}


				//endpoints of a tempotory line
				LocationCurve ironCurve = curtainWall.Location as LocationCurve;
				// The curtain wall must lie on a straight line; an arc-based wall makes ironWall
				// null and the geometry below fails.
				Line ironWall = ironCurve.Curve as Line;

				XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(ironWall);
				// The probe point is the midpoint of the wall line raised by the base offset. The
				// host search, the insertion point and the temporary line all start from it.
				XYZ startPoint = new XYZ(midPoint.X, midPoint.Y, midPoint.Z + baseOffset);

				// Candidate hosts are walls whose bounding boxes in the active view intersect the
				// curtain wall's box in that view.
				IList<Element> closeElements = (new FilteredElementCollector(doc)).WherePasses((new BoundingBoxIntersectsFilter(new Outline(curtainWall.get_BoundingBox(doc.ActiveView).Min, curtainWall.get_BoundingBox(doc.ActiveView).Max)))).OfCategory(BuiltInCategory.OST_Walls).ToElements();
				XYZ wallLP = null;
				XYZ endPoint = new XYZ(startPoint.X, startPoint.Y, startPoint.Z);

				ElementInsertionInfo wallInfo = new ElementInsertionInfo();
				List<Wall> walls = new List<Wall>();
				XYZ oldOrientation = curtainWall.Orientation;
				bool wallFound = false;
				foreach (Element e in closeElements)
				{
					// Ordinary walls only; curtain walls, including the selected one, are passed
					// over.
					if (e is Wall && (e as Wall).WallType.Kind != WallKind.Curtain)
					{
						LocationCurve ironCurve2 = (e as Wall).Location as LocationCurve; //this is for each close wall element
						Line ironWall2 = ironCurve2.Curve as Line;
						
						XYZ p = MyGeometry.GetEndPoint(ironWall, 0) - MyGeometry.GetEndPoint(ironWall, 1);
						p = p.Normalize();

						XYZ wallOrientation = (e as Wall).Orientation;
						Wall wall = e as Wall;
						double w = GetWallThickness(wall);
						// endPoint is pushed along the curtain wall's orientation by the wall's
						// thickness to test that a bounded line can be built; if building it
						// throws, the wall is skipped. endPoint is reset to the probe point after
						// each wall that gets past this test.
						endPoint = endPoint + oldOrientation * w;

						try
						{
							MyGeometry.NewLineBound(_commandData.Application.Application.Create, startPoint, endPoint);
						}
						catch (System.Exception ex)
						{
							DebugUtilities.WriteLine(ex);
							continue;
						}

						List<Face> faceList = new List<Face>();
						MyGeometry.FindIntersectionsMethod(ironWall, e , ref faceList, _commandData);
						// Only walls parallel or anti-parallel to the curtain wall, within
						// IsLinesParallel's tolerance, become host candidates. Each candidate
						// needs a straight location line.
						if (IsLinesParallel(ironWall2, ironWall))
						{
							walls.Add(wall);
						}
						endPoint = startPoint;
					}
				}

				// The type's "external_layer" parameter, read as in the new-dimension method. If the
				// value is 0, the farthest parallel wall is chosen. Otherwise, or if the parameter
				// is missing, the nearest one is chosen.
				Parameter par = replaceFamilySymbol.get_Parameter("external_layer");
				bool findOne = false;
				if (par != null && par.AsInteger() == 0)
				{
					findOne = true;
				}


				if (walls.Count == 0)
				{
					wallFound = false;
				}
				else
				{
					if (walls.Count >= 1)
					{
						// Distance is measured from the probe point to its projection on each
						// candidate's line. The nearest wall wins unless findOne is set, in which
						// case the farthest wins. Each new winner adds its own thickness to
						// endPoint again: if a wall 0.8 thick wins and a nearer one 0.6 thick then
						// replaces it, endPoint moves 1.4 along the orientation.
						double min = double.MaxValue;
						double max = double.MinValue;
						List<double> inter = new List<double>();
						for (int i = 0; i < walls.Count; i++)
						{
							Line closeWallLine = ((walls[i].Location as LocationCurve).Curve as Line);
							// Project the point onto the Line in 3D and return the output on the line
							IntersectionResult result = closeWallLine.Project(startPoint);
							double distance = MyGeometry.GetXYZWithZ(result.XYZPoint, startPoint.Z).DistanceTo(startPoint);
							if (findOne == false)
							{
								if (distance < min)
								{
									min = distance;
									wallInfo.Host = walls[i];
									double wThickness = GetWallThickness(walls[i]);
									endPoint = endPoint + oldOrientation * wThickness;
									wallFound = true;
								}
							}
							else
							{
								if (distance > max)
								{
									max = distance;
									wallInfo.Host = walls[i];
									double wThickness = GetWallThickness(walls[i]);
									endPoint = endPoint + oldOrientation * wThickness;
									wallFound = true;
								}
							}
						}
						// Any parallel candidate counts as a host found. Facing flip, orientation
						// and a default insertion point at the probe are recorded.
						wallFound = true;
						wallInfo.FacingFliped = curtainWall.Flipped;
						wallInfo.Direction = oldOrientation;
						wallLP = startPoint;
						if (wallInfo.Host != null)
						{
							if (wallInfo.Host.Location is LocationCurve)
							{
								// The insertion point is the probe projected onto the host's
								// location curve, kept at the probe's height (midpoint plus base
								// offset).
								wallLP = (wallInfo.Host.Location as LocationCurve).Curve.Project(startPoint).XYZPoint;

								wallLP = new XYZ(wallLP.X, wallLP.Y, startPoint.Z);

							}
						}
					}
				}
				// Without a host, the curtain wall is reported in a warning box offering only OK.
				// When the box returns OK, the wall is left out of pass two.
				if (!wallFound)
				{
					string message = Tallenex.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
					message = string.Format(message, curtainWall.Id.ToString());
					string messageBoxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
					DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					if (dr == DialogResult.OK)
					{
						continue;
					}
				}
				wallInfo.Id = curtainWall.Id;
				wallInfo.Name = name;
				wallInfo.Length = length;
				wallInfo.Heigth = height;
				wallInfo.BaseOffset = baseOffset;
				wallInfo.InsertionPoint = wallLP;
				wallInfo.TempLinePoint1 = startPoint;
				wallInfo.TempLinePoint2 = endPoint;
				try
				{
					// The picked element is a type, and the rotation is taken from its location
					// only if that is a LocationPoint. Otherwise the failed cast is logged and
					// Rotation stays as constructed.
					LocationPoint lp = (LocationPoint)replaceElement.Location;
					wallInfo.Rotation = lp.Rotation;
				}
				catch (System.Exception ex)
				{
					DebugUtilities.WriteLine(ex);
				}
				listInsertInfo.Add(wallInfo);
			}

			Element element = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol familySymbol = (FamilySymbol)element;
			Family windowFamily = familySymbol.Family;

			List<int> familyIds = new List<int>(); //stores Ids of all added elements
			foreach (ElementInsertionInfo insertInfo in listInsertInfo)
			{
				Transaction tr = new Transaction(doc, insertInfo.Name + " - " + insertInfo.Id.ToString());
				FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
				failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
				failOpt.SetClearAfterRollback(true);
				tr.SetFailureHandlingOptions(failOpt);
				try
				{
					tr.Start();
				}

				catch
				{ }
				//First test to see whether there is already a window that has proper instance parameters
				FamilySymbol newWindowType = null;
				//Find assembly
				ElementId assemblyId = GetAssemblyId(element);
				if (assemblyId != null)
				{
					// A read-only assembly cannot be resized, so a type linked to any assembly of
					// the same family is accepted, whatever that assembly's size. Otherwise the
					// linked assembly must match the size or be zero-sized. Without an assembly,
					// any type of the right size is reused.
					if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
					{
						newWindowType = FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(windowFamily, assemblyId, insertInfo.Length, insertInfo.Heigth);
					}
					else
					{
						newWindowType = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, assemblyId, insertInfo.Length, insertInfo.Heigth);
					}
				}
				else
				{
					newWindowType = FindFamilySymbolInFamily(windowFamily, insertInfo, doc);
				}

				// No suitable type: the picked type is duplicated under the planned name, or with
				// a counter appended as in the other keep-old path. The duplicate is given the
				// wall's size, converted back to internal units.
				if (newWindowType == null)
				{
					//In case we didn't find a proper window, we duplicate the current family symbol and will change its parameters
					SubTransaction trWindow = new SubTransaction(doc);
					trWindow.Start();
					if (FamilySymbolUtilities.IsFamilyTypeNameValid(insertInfo.Name, familySymbol.Family))
					{
						newWindowType = (FamilySymbol)familySymbol.Duplicate(insertInfo.Name);
					}
					else
					{
						int i = 1;
						string newName = insertInfo.Name;
						newName = newName + " " + i;
						while (!FamilySymbolUtilities.IsFamilyTypeNameValid(newName, familySymbol.Family))
						{
							newName = insertInfo.Name;
							i = i + 1;
							newName = newName + " " + i;
						}
						newWindowType = (FamilySymbol)familySymbol.Duplicate(newName);
					}
					trWindow.Commit();
					doc.Regenerate();

					double length = MyUnit.CovertToAPI(insertInfo.Length, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
					double height = MyUnit.CovertToAPI(insertInfo.Heigth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

					ElementInfoCS.SetParameterValue(newWindowType, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(newWindowType, BuiltInParameter.GENERIC_WIDTH, length);
					doc.Regenerate();
				}

				//We create a line to temporary find the wall, then we will delete it and reposition the inserted window
				ModelLine tempLine = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);

				// Without addWindow, the curtain wall is deleted and that deletion is committed on
				// its own. The same Transaction object is then started again for the window
				// creation.
				if (!addWindow)
				{
					ElementInfoCS.DeleteElement(doc, insertInfo.Id);
					try
					{
						tr.Commit();
						tr.Start();
					}

					catch { }
				}


				// The picked family's hosting behaviour as an integer. A value of 0 takes the
				// free-standing branch; anything else creates the window in the host wall found in
				// pass one.
				int hb = (int)ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				List<int> ids = new List<int>();
				ElementId id = null;
				if (hb == 0)
				{
					FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newWindowType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

					// Facing rule: for an unflipped curtain wall the window must not face along
					// the wall's orientation, and for a flipped one it must. A mismatch flips both
					// facing and hand, so the handing stays consistent with the flipped facing.
					if (!insertInfo.FacingFliped)
					{
						if (newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
						{
							newVarFi.flipFacing();
							newVarFi.flipHand();
						}
					}
					else
					{
						if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
						{
							newVarFi.flipFacing();
							newVarFi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(newVarFi, insertInfo);
					// AngleTo gives an unsigned angle between 0 and pi. The instance is turned by
					// it about a vertical axis through the insertion point.
					double angle = newVarFi.FacingOrientation.AngleTo(insertInfo.Direction);

					XYZ startPoint = insertInfo.InsertionPoint;
					XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
					Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
					ElementTransformUtilities.RotateElement(doc, newVarFi.Id, axis, angle, true);

					familyIds.Add(newVarFi.Id.IntegerValue);
					ids.Add(newVarFi.Id.IntegerValue);
					id = newVarFi.Id;
				}
				else
				{
					// Hosted creation in the wall found in pass one, on that wall's level. The
					// location point is then set back to the recorded insertion point; if that
					// throws, a warning is shown and the instance stays where it was created.
					FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newWindowType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);//wall based - which you have done yourself
					ElementTransformUtilities.MoveElement(newVarFi, XYZ.Zero, true);
					LocationPoint lp = newVarFi.Location as LocationPoint;
					if (lp != null && !lp.IsReadOnly)
					{
						try
						{
							lp.Point = insertInfo.InsertionPoint;
						}
						catch (System.Exception ex)
						{
							DebugUtilities.WriteLine(ex);
							string message = Tallenex.Mui.Localization.GetString("messageCantSetLocationPoint");
							string messageBoxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage");
							DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

						}
					}

					if (!insertInfo.FacingFliped)
					{
						if (newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
						{
							newVarFi.flipFacing();
							newVarFi.flipHand();
						}
					}
					else
					{
						if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
						{
							newVarFi.flipFacing();
							newVarFi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(newVarFi, insertInfo);

					familyIds.Add(newVarFi.Id.IntegerValue);
					ids.Add(newVarFi.Id.IntegerValue);
					id = newVarFi.Id;
				}
				// The temporary line is removed only after the window exists.
				ElementInfoCS.DeleteElement(doc, tempLine);




				// When the assembly can be resized, the assembly linked to the new instance is
				// re-fitted to the instance's effective size. An assembly type of that size in the
				// same family is reused; otherwise one is duplicated and sized.
				if (assemblyId != null && !IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
				{
					Element inserte = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					FamilyInstance insertedFI = (FamilyInstance)inserte;
					FamilySymbol fi = insertedFI.Symbol;
					ElementId aId = GetAssemblyId(insertedFI);

					Element a = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, aId);
					FamilySymbol newFS = (FamilySymbol)a;
					if (!IsWindowAndAssemblyEqual(id, newFS.Id, doc))
					{
						Double width = 0;
						Double height = 0;
						GetDimensions(inserte, ref width, ref height, doc);


						FamilySymbol newAssemblyType = FindFamilySymbolInFamily(newFS.Family, width, height, doc);

						SubTransaction st = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
						st.Start();
						if (newAssemblyType == null)
						{
							CreateNewAssembly(inserte, a, doc);
						}
						else
						{
							CreateFromExistingAssembly(insertedFI, newAssemblyType, doc);
						}
						st.Commit();
					}

				}
				List<int> new0list = new List<int>();
				new0list.Add(id.IntegerValue);
				// ResizeAssemblyByWindowOne re-fits the new window's assembly once more. It also
				// replaces _selectedElementsIds with this one-item list, so after the method
				// returns the stored selection no longer lists the curtain walls.
				ResizeAssemblyByWindowOne(new0list);

				try
				{
					tr.Commit();
				}

				catch { }
			}
			//Serialize new type
			if (ntn != null)
			{
				// The scheme is written back as it was read. When no custom scheme was active, a
				// DefaultString record is written instead.
				ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
			}
			else
			{
				ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
				ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
			}
			_BIDForm.Close();
		}

        public void replaceCurtainWallWithWindowsNewDimension(ElementId windowId, bool addWindow)
        {
            // Places the picked type itself against each selected curtain wall, without
            // duplicating or resizing any type. Host search, facing rules and assembly re-fit
            // follow the keep-old variant, but the temporary line is deleted straight after it is
            // drawn.
            Document doc = _commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            UIDocument uidoc = new UIDocument(doc);
            List<ElementInsertionInfo> listInsertInfo = new List<ElementInsertionInfo>();


            Element replaceElement = ElementInfoCS.GetElement(doc, windowId);
            FamilySymbol replaceFamilySymbol = (FamilySymbol)replaceElement;


            foreach (int curtainWallObjId in _selectedElementsIds)
            {
                Element selectedCurtainWall = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, curtainWallObjId);
                Wall curtainWall = (Wall)selectedCurtainWall;
                double length = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
                double height = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                double baseOffset = (double)ElementInfoCS.GetParameterValue(curtainWall, BuiltInParameter.WALL_BASE_OFFSET);

                LocationCurve lineWallLocationCurve = curtainWall.Location as LocationCurve;
                ElementArray hostWallsAtStart = lineWallLocationCurve.get_ElementsAtJoin(0);

                ElementArray hostWallsAtEnd = lineWallLocationCurve.get_ElementsAtJoin(1);

                Line ironWall = lineWallLocationCurve.Curve as Line;
                XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(ironWall);
                XYZ startPoint = new XYZ(midPoint.X, midPoint.Y, midPoint.Z + baseOffset);

                BoundingBoxXYZ bb = curtainWall.get_BoundingBox(doc.ActiveView);
                Outline outLine = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter wallFilter = new BoundingBoxIntersectsFilter(outLine);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                IList<Element> closeElements = collector.WherePasses(wallFilter).OfCategory(BuiltInCategory.OST_Walls).ToElements();
                XYZ wallLP = null;
                XYZ endPoint = new XYZ(startPoint.X, startPoint.Y, startPoint.Z);

                ElementInsertionInfo wallInfo = new ElementInsertionInfo();
                List<Wall> walls = new List<Wall>();
                XYZ oldOrientation = curtainWall.Orientation;
                bool wallFound = false;

                // An external_layer value of 0 makes the search keep the farthest parallel wall
                // instead of the nearest.
                Parameter par = replaceFamilySymbol.get_Parameter("external_layer");
                bool findOne = false;
                if (par != null && par.AsInteger() == 0)
                {
                    findOne = true;
                }

                foreach (Element e in closeElements)
                {
                    if (e is Wall && (e as Wall).WallType.Kind != WallKind.Curtain)
                    {
                        LocationCurve ironCurve2 = (e as Wall).Location as LocationCurve; //this is for each close wall element
                        Line ironWall2 = ironCurve2.Curve as Line;

                        XYZ p = MyGeometry.GetEndPoint(ironWall, 0) - MyGeometry.GetEndPoint(ironWall, 1);
                        p = p.Normalize();

                        XYZ wallOrientation = (e as Wall).Orientation;
                        Wall wall = e as Wall;
                        double w = GetWallThickness(wall);
                        endPoint = endPoint + oldOrientation * w;

                        try
                        {
                            MyGeometry.NewLineBound(_commandData.Application.Application.Create, startPoint, endPoint);
                        }
                        catch (System.Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            continue;
                        }

                        List<Face> faceList = new List<Face>();
                        MyGeometry.FindIntersectionsMethod(ironWall, e, ref faceList, _commandData);
                        if (IsLinesParallel(ironWall2, ironWall))
                        {
                            walls.Add(wall);
                        }
                        endPoint = startPoint;
                    }
                }

                if (walls.Count == 0)
                {
                    wallFound = false;
                }
                else
                {
                    if (walls.Count >= 1)
                    {
                        double min = double.MaxValue;
                        double max = double.MinValue;
                        List<double> inter = new List<double>();
                        for (int i = 0; i < walls.Count; i++)
                        {
                            Line closeWallLine = ((walls[i].Location as LocationCurve).Curve as Line);
                            // Project the point onto the Line in 3D and return the output on the line
                            IntersectionResult result = closeWallLine.Project(startPoint);
                            double distance = MyGeometry.GetXYZWithZ(result.XYZPoint, startPoint.Z).DistanceTo(startPoint);
                            if (!findOne)
                            {
                                if (distance < min)
                                {
                                    min = distance;
                                    wallInfo.Host = walls[i];
                                    double wThickness = GetWallThickness(walls[i]);
                                    endPoint = endPoint + oldOrientation * wThickness;
                                    wallFound = true;
                                }
                            }
                            else
                            {
                                if (distance > max)
                                {
                                    max = distance;
                                    wallInfo.Host = walls[i];
                                    double wThickness = GetWallThickness(walls[i]);
                                    endPoint = endPoint + oldOrientation * wThickness;
                                    wallFound = true;
                                }
                            }
                        }
                        wallFound = true;
                        wallInfo.FacingFliped = curtainWall.Flipped;
                        wallInfo.Direction = oldOrientation;
                        wallLP = startPoint;
                        if (wallInfo.Host != null)
                        {
                            if (wallInfo.Host.Location is LocationCurve)
                            {
                                wallLP = (wallInfo.Host.Location as LocationCurve).Curve.Project(startPoint).XYZPoint;

                                // Unlike the keep-old variant, the height comes from the projected
                                // point itself, lowered by the fixed 0.0032808398950131233 in
                                // internal units.
                                wallLP = new XYZ(wallLP.X, wallLP.Y, wallLP.Z - 0.0032808398950131233);

                            }
                        }
                    }
                }
                if (!wallFound)
                {
                    string message = Tallenex.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
                    message = string.Format(message, curtainWall.Id.ToString());
                    string messageBoxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.OK)
                    {
                        continue;
                    }
                }
                wallInfo.Id = curtainWall.Id;
                wallInfo.Length = length;
                wallInfo.Heigth = height;
                wallInfo.BaseOffset = baseOffset;
                wallInfo.InsertionPoint = wallLP;
                wallInfo.TempLinePoint1 = startPoint;
                wallInfo.TempLinePoint2 = endPoint;
                try
                {
                    LocationPoint lp = (LocationPoint)replaceElement.Location;
                    wallInfo.Rotation = lp.Rotation;
                }
                catch (System.Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
                listInsertInfo.Add(wallInfo);
            }

            Element element = ElementInfoCS.GetElement(doc, windowId);
            FamilySymbol familySymbol = (FamilySymbol)element;
            Family windowFamily = familySymbol.Family;


            List<int> familyIds = new List<int>(); //stores Ids of all added elements
            foreach (ElementInsertionInfo insertInfo in listInsertInfo)
            {
                Transaction tr = new Transaction(doc, insertInfo.Name + " - " + insertInfo.Id.ToString());
                FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
                failOpt.SetClearAfterRollback(true);
                tr.SetFailureHandlingOptions(failOpt);
                try
                {
                    tr.Start();
                }

                catch
                { }
   

                //We create a line to temporary find the wall, then we will delete it and reposition the inserted window
                ModelLine tempLine = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);
              

                if (!addWindow)
                {
                    // Without addWindow, the curtain wall is deleted in the same transaction as
                    // the window creation, with no intermediate commit.
                    ElementInfoCS.DeleteElement(doc, insertInfo.Id);
                }
                ElementInfoCS.DeleteElement(doc, tempLine);
                int hb = (int)ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                List<int> ids = new List<int>();
                ElementId id = null;
                if (hb == 0)
                {
                    // The picked type is placed as it is, so the window keeps that type's size.
                    FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, familySymbol, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    if (!insertInfo.FacingFliped)
                    {
                        if (newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newVarFi.flipFacing();
                            newVarFi.flipHand();
                        }
                    }
                    else
                    {
                        if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newVarFi.flipFacing();
                            newVarFi.flipHand();
                        }
                    }
                    FixFamilyInstanceHandOrientation(newVarFi, insertInfo);
                    double angle = newVarFi.FacingOrientation.AngleTo(insertInfo.Direction);

                    XYZ startPoint = insertInfo.InsertionPoint;
                    XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
                    Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
                    ElementTransformUtilities.RotateElement(doc, newVarFi.Id, axis, angle, true);

                    familyIds.Add(newVarFi.Id.IntegerValue);
                    ids.Add(newVarFi.Id.IntegerValue);
                    id = newVarFi.Id;
                }
                else
                {
                    // Hosted creation on the chosen wall. The location point is reset to the
                    // recorded insertion point, and a failure there only brings up a warning.
                    FamilyInstance newVarFi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, familySymbol, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);//wall based - which you have done yourself
                    LocationPoint lp = newVarFi.Location as LocationPoint;
                    if (lp != null && !lp.IsReadOnly)
                    {
                        try
                        {
                            lp.Point = insertInfo.InsertionPoint;
                        }
                        catch (System.Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                            string message = Tallenex.Mui.Localization.GetString("messageCantSetLocationPoint");
                            string messageBoxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage");
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                        }
                    }

                    if (!insertInfo.FacingFliped)
                    {
                        if (newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newVarFi.flipFacing();
                            newVarFi.flipHand();
                        }
                    }
                    else
                    {
                        if (!newVarFi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                        {
                            newVarFi.flipFacing();
                            newVarFi.flipHand();
                        }
                    }
                    FixFamilyInstanceHandOrientation(newVarFi, insertInfo);


                    familyIds.Add(newVarFi.Id.IntegerValue);
                    ids.Add(newVarFi.Id.IntegerValue);
                    id = newVarFi.Id;
                }
               
                List<int> new0list = new List<int>();
                new0list.Add(id.IntegerValue);
                // As in the keep-old variant, this re-fits the new window's assembly and replaces
                // _selectedElementsIds with the one-item list.
                ResizeAssemblyByWindowOne(new0list);

                try
                {
                    tr.Commit();
                }

                catch { }
            }
            _BIDForm.Close();
        }
		/// <summary>
		/// Finds the highest suffix used after separator among the family's type names; an empty
		/// separator or no suffixes gives "". Numeric suffixes are ranked by value and letters by
		/// LetterToNumberLower or LetterToNumber, all on one scale. A numeric suffix that does not
		/// beat the current best still goes through the letter checks. With suffixes "2", "10" and
		/// "7" it returns "10"; when no suffix scores above zero, the first one found is returned.
		/// </summary>
		private string getLattestSymbol(string separator, Family _family)
		{
			List<string> symbols = new List<string>();
			int lattest = 0;
			if (separator != "") //not custom
			{
				string symbol = "";
				foreach (FamilySymbol type in _family.Symbols) //for each family type
				{
					symbol = StringUtilities.getSymbolsAfterSeparator(type.Name, separator);

					if (symbol != string.Empty) //if id has symbol
					{
						symbols.Add(symbol); //add it
					}
					symbol = string.Empty;
				}
				int gValue = 0;
				int symbolInt = 0;
				foreach (string s in symbols) //for each symbol (1 or a)
				{
					bool number = false;

					int numer = 0;
					try
					{
						// Convert.ToInt32 throws FormatException for letters, which marks the
						// suffix as non-numeric. A digit string beyond the Int32 range throws
						// OverflowException instead, which this catch does not take.
						numer = Convert.ToInt32(s);
						number = true;
					}
					catch (System.FormatException ex) //not number
					{
                        DebugUtilities.WriteLine(ex);
					}
					
					if (number == true)
					{
						symbolInt = numer;
						if (symbolInt > gValue)
						{
							lattest = symbols.IndexOf(s);
							gValue = symbolInt;
							continue;
						}

					}
					if (StringUtilities.IsLower(s))
					{
						symbolInt = StringUtilities.LetterToNumberLower(s);
						if (symbolInt > gValue)
						{
							lattest = symbols.IndexOf(s);
							gValue = symbolInt;
						}
					}
					else if (StringUtilities.IsUpper(s))
					{
						symbolInt = StringUtilities.LetterToNumber(s);
						if (symbolInt > gValue)
						{
							lattest = symbols.IndexOf(s);
							gValue = symbolInt;
						}
					}
					
				}

				if (symbols.Count == 0)
				{
					return "";
				}
				return symbols[lattest];
			}
			else
			{
				return "";
			}

		}

		public bool IsLinesParallel(Line line1, Line line2)
		{
			XYZ p = MyGeometry.GetEndPoint(line1, 1) - MyGeometry.GetEndPoint(line1, 0);
			p = p.Normalize();
			XYZ u = MyGeometry.GetEndPoint(line2, 1) - MyGeometry.GetEndPoint(line2, 0);
			u = u.Normalize();
			p.CrossProduct(u).GetLength();
			var dxcd2 = Math.Pow(p.CrossProduct(u).GetLength(), 2);
			if (Math.Abs(dxcd2) < 0.001)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// True when the list from findFamilyTypesHavingSeparator for this family does not contain
		/// the stored Suffix.
		/// </summary>
		private bool isValidSymbol(NewTypeNaming ntn, FamilySymbol famFs)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			List<string> results = StringUtilities.findFamilyTypesHavingSeparator(ntn.Separator, famFs.Family);
			if (results.Contains(ntn.Suffix))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// True only when every selected id is a family instance hosted by a roof. An empty list
		/// gives true, and any exception while reading gives false after logging.
		/// </summary>
		public static bool isAllSelectedSkylights(List<int> _selectedElementsIds, ExternalCommandData _commandData)
		{
			try
			{
				bool allSkylights = true;
				foreach (int i in _selectedElementsIds)
				{
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);
					if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						Element host = fi.Host;
						if (host is RoofBase)
						{
							continue;
						}
						allSkylights = false;
						break;
					}
					allSkylights = false;
					break;
				}
				return allSkylights;
			}
			catch(System.Exception ex)
			{
				DebugUtilities.WriteLine(ex);
				return false;
			}
		}
        
		/// <summary>
		/// True when the selection holds at least one roof-hosted instance and at least one
		/// instance with any other host, including none. Ids that are not family instances are
		/// ignored.
		/// </summary>
		public static bool isAtLeastOneSkylightAndOneWindow(List<int> _selectedElementsIds, ExternalCommandData _commandData)
		{
			try
			{
				bool skylightFound = false;
				bool windowFound = false;
				foreach (int i in _selectedElementsIds)
				{
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, i);
					if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						Element host = fi.Host;
						if (host is RoofBase)
						{
							
							skylightFound = true;
						}
						else
						{
							windowFound = true;
						}
					}
				}

				if (windowFound == true)
				{
					return skylightFound;
				}
				else
				{
					return false;
				}
			}
			catch(System.Exception ex)
			{
				DebugUtilities.WriteLine(ex);
				return false;
			}
		}
		/// <summary>
		/// Splits a type name such as "900 x 2100 mm" around its sizes. first is the text after a
		/// number up to an x or X that is followed, after optional spaces, by another number;
		/// separatorX is that letter; second is everything after the second number. With several
		/// matches the last one wins, and with none the ref values stay as passed, which callers
		/// preset to empty before defaulting the separator to "x".
		/// </summary>
		public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
		{
			Regex regex = new Regex(@"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
			MatchCollection matcheso = regex.Matches(input);
			foreach (Match matcho in matcheso)
			{
				first = matcho.Groups["first"].Value;
				second = matcho.Groups["second"].Value;
				separatorX  = matcho.Groups["separator"].Value;
			}
		}
		/// <summary>
		/// Creates an instance of newType from recorded insertion data and returns its integer id.
		/// An unhosted family gets a free instance on element's level, flipped to the recorded
		/// facing and hand and turned by the recorded rotation. Any other family is created in the
		/// recorded host on the host's level, moved back to the recorded point and flipped to
		/// match. ReplaceWindows deletes the original before calling this.
		/// </summary>
		int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo)
		{
			if (hostingBehaviour == (int)FamilyHostingBehavior.None) //Face based
			{
				FamilyInstance newFI = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

				if (!newFI.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					newFI.flipFacing();
				}

				FixFamilyInstanceHandOrientation(newFI, insertInfo);

				XYZ startPoint = insertInfo.InsertionPoint;
				XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
				Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
				ElementTransformUtilities.RotateElement(doc, newFI.Id, axis, insertInfo.Rotation, true);

				return newFI.Id.IntegerValue;
			}
			else //Wall based
			{
				FamilyInstance newFI = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);//wall based - which you have done yourself
				LocationPoint lp = newFI.Location as LocationPoint;
				if (lp != null)
				{
					lp.Point = insertInfo.InsertionPoint;
				}
				if (!newFI.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					newFI.flipFacing();
				}

				FixFamilyInstanceHandOrientation(newFI, insertInfo);

				return newFI.Id.IntegerValue;

			}
		}
        /// <summary>
        /// Same creation as the overload above, after which realAssId is linked to the new instance
        /// and its type through SetAssemblyParameter.
        /// </summary>
        int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo, ElementId realAssId)
        {
            if (hostingBehaviour == (int)FamilyHostingBehavior.None) //Face based
            {
                FamilyInstance newFI = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                if (!newFI.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newFI.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newFI, insertInfo);

                XYZ startPoint = insertInfo.InsertionPoint;
                XYZ endPoint = startPoint + Autodesk.Revit.DB.XYZ.BasisZ;
                Line axis = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
                ElementTransformUtilities.RotateElement(doc, newFI.Id, axis, insertInfo.Rotation, true);
                SetAssemblyParameter(newFI, realAssId);
                return newFI.Id.IntegerValue;
            }
            else //Wall based
            {
                FamilyInstance newFI = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                LocationPoint lp = newFI.Location as LocationPoint;
                if (lp != null)
                {
                    lp.Point = insertInfo.InsertionPoint;
                }
                if (!newFI.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
                {
                    newFI.flipFacing();
                }

                FixFamilyInstanceHandOrientation(newFI, insertInfo);

                SetAssemblyParameter(newFI, realAssId);
                return newFI.Id.IntegerValue;
            }
        }
		
		
		/// <summary>
		/// Flips the hand only when the family allows it and a hand orientation was recorded, and
		/// only if the current one differs beyond IsAlmostEqualTo's tolerance.
		/// </summary>
		void FixFamilyInstanceHandOrientation(FamilyInstance fi, ElementInsertionInfo insertInfo)
		{
			if (fi.CanFlipHand && insertInfo.HandOrientation != null)
			{
				if (!fi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
				{
					fi.flipHand();
				}
			}
		}
		
		
		
		/// <summary>
		/// Records what is needed to rebuild a point-based instance after it is deleted. That
		/// covers the size from InsertBeam.Util.GetWidthAndHeight in project units, location point,
		/// host, rotation, facing, flips and hand orientation. The temporary line ends 10 units
		/// along a host wall's orientation, one unit along +Y for a roof host, or at the origin
		/// otherwise.
		/// </summary>
		ElementInsertionInfo getElementInsertionInfo(FamilyInstance curtainWall, string name)
		{
			ElementInsertionInfo info = new ElementInsertionInfo();

			double width = 0;
			double height = 0;
			Tallenex.Revit.LE.Extentions.InsertBeam.Util.GetWidthAndHeight(curtainWall, ref width, ref height);
			// The internal width and height just read are converted to project units, rounded to
			// two decimals and floored in millimetre projects. This puts them on the scale the
			// type lookups compare.
			GetWidthAndHeightAsProjectUnits(curtainWall, out width, out height, width, height, _commandData.Application.ActiveUIDocument.Document);

			LocationPoint location = curtainWall.Location as LocationPoint;

			XYZ insertionPoint = location.Point;

			info.Id = curtainWall.Id;
			info.Name = name;
			info.Length = width;
			info.Heigth = height;

			info.Host = curtainWall.Host;
			info.InsertionPoint = insertionPoint;
			info.TempLinePoint1 = insertionPoint;

			XYZ tempLinePoint2 = new XYZ(0, 0, 0);
			if (curtainWall.Host != null)
			{
				if (curtainWall.Host is Wall)
				{
					XYZ hostOrientation = (curtainWall.Host as Wall).Orientation;
					tempLinePoint2 = new XYZ(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
					tempLinePoint2 = tempLinePoint2 + hostOrientation * 10;
				}
				else if (curtainWall.Host is RoofBase)
				{
					XYZ yAxis = new XYZ(insertionPoint.X, insertionPoint.Y + 1, insertionPoint.Z);
					tempLinePoint2 = yAxis;
				}
			}
			info.TempLinePoint2 = tempLinePoint2;
			if (curtainWall.Host is Wall)
			{
				Wall wall = curtainWall.Host as Wall;
				info.Direction = wall.Orientation;
			}
			else
			{
				info.Direction = curtainWall.FacingOrientation;
			}
			info.Rotation = location.Rotation;

			// In the end Direction is always the instance's facing orientation; the host-based
			// value set just above is replaced.
			info.Direction = curtainWall.FacingOrientation;

			info.FacingFliped = curtainWall.FacingFlipped;

			info.HandFliped = curtainWall.HandFlipped;

			info.HandOrientation = curtainWall.HandOrientation;

			return info;
		}
		
		
		FamilySymbol FindFamilySymbolInFamily(Family family, ElementInsertionInfo info, Document doc)
		{
			return FindFamilySymbolInFamily(family, info.Length, info.Heigth, doc);
		}
        /// <summary>
        /// Fallback lookup: for each type of the family, each placed instance is measured with
        /// GetDimensions. The type of the first instance matching the required size within 0.0001
        /// is returned, or null when none matches.
        /// </summary>
        private static FamilySymbol FindFamilySymbolInFamilyUsingInstanceDimensions(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
        {
            /* se determina assemblu-ul elementului */
            var collector = new FilteredElementCollector(doc);
            double width = 0;
            double height = 0;
            
            foreach (FamilySymbol fsym in assemblyFamily.Symbols)
            {
                FamilyInstanceFilter filtru = new FamilyInstanceFilter(doc, fsym.Id);
                collector = new FilteredElementCollector(doc);
                ICollection<Element> assembly = collector.WherePasses(filtru).ToElements();
                foreach (Element e in assembly)
                {
                    GetDimensions(e, ref width, ref height, doc);
                    if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                    {
                        return fsym;
                    }
                }
            }

            return null;
        }
		/// <summary>
		/// Returns the first type whose own width and height, in project units, match the required
		/// size within 0.0001; otherwise it falls back to placed instances. Both sides are rounded
		/// to two decimals and floored in millimetre projects, so the tolerance works as equality
		/// of the rounded values. A type at 1199.996 rounds to 1200.00, floors to 1200 and matches
		/// a required 1200.
		/// </summary>
		public static FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
		{
			FamilySymbol assemblyedFamilySymbolF = null;
			double widthD;
			double heightD;
			foreach (FamilySymbol fsym in assemblyFamily.Symbols)
			{
				widthD = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_WIDTH);
				heightD = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fsym, out widthD, out heightD, doc);

				// for every window type in family that is sablemby
				if (Math.Abs(requiredWidth - widthD) <= 0.0001 && Math.Abs(requiredHeight - heightD) <= 0.0001)
				{
					assemblyedFamilySymbolF = fsym;
					break;
				}
			}

			if (assemblyedFamilySymbolF != null)
			{
				return assemblyedFamilySymbolF;
			}
            return FindFamilySymbolInFamilyUsingInstanceDimensions(assemblyFamily, requiredWidth, requiredHeight, doc);
			
		}
		/// <summary>
		/// Returns the first type of the required size whose assembly is assemblyId or which has no
		/// assembly at all. Same-sized types linked to another assembly are passed over. Sizes are
		/// compared as in FindFamilySymbolInFamily, without the instance fallback.
		/// </summary>
		static FamilySymbol FindFamilySymbolInFamilyHavingAssembly(Family assemblyFamily, ElementId assemblyId, Double requiredWidth, Double requiredHeight, Document doc)
		{
			Double width;
			Double height;
			foreach (FamilySymbol fsym in assemblyFamily.Symbols)
			{
				width = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_WIDTH);
				height = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fsym, out width, out height, doc);
				// for every window type in family that is sablemby
				if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					var d = GetAssemblyId(fsym);
					if (d != assemblyId)
					{
						if (d == null)
						{
							return fsym;
						}
						continue;
					}
					else
					{
						return fsym;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a type of the required size whose linked assembly belongs to the same family as
		/// assemblyId. The linked assembly must either have that same size or be zero-sized, which
		/// counts as a wildcard. A same-sized type without an assembly id is passed over.
		/// </summary>
		FamilySymbol FindFamilySymbolInFamilyHavingAssemblyNew(Family windowFamily, ElementId assemblyId, Double requiredWidth, Double requiredHeight)
		{
			// assemblyId must name a FamilySymbol; only its family is used as the reference below.
			Element realAssElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
			FamilySymbol realAssSymbol = (FamilySymbol)realAssElement;
			Family realAssemblyFamily = realAssSymbol.Family;

			Double width;
			Double height;
			foreach (FamilySymbol fsym in windowFamily.Symbols)
			{
				width = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_WIDTH);
				height = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fsym, out width, out height, _commandData.Application.ActiveUIDocument.Document);

				if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					var ad = GetAssemblyId(fsym); //get the assembly id parameter 
					if (ad == null)
						continue;
					Element wd = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ad); //get element of id in the window family
					FamilySymbol fs = (FamilySymbol)wd;
					Family f = fs.Family;
					if (f.Id == realAssemblyFamily.Id) //if family of assembly where window has dimesion equal to the one is needed is equal to the assembly of window to be replaced
					{
						//check window dimeion is adequate
						Double ww = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH); //get width
						Double hh = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT); //get height
						GetWidthAndHeightAsProjectUnits(fs, out ww, out hh, _commandData.Application.ActiveUIDocument.Document);
						if (Math.Abs(ww - requiredWidth) <= 0.0001 && Math.Abs(hh - requiredHeight) <= 0.0001)
						{
							return fsym;
						}
						if (Math.Abs(ww) <= 0.0001 && Math.Abs(hh) <= 0.0001)
						{
							return fsym;
						}
					}
				}
			}
			return null;
		}
        /// <summary>
        /// Like FindFamilySymbolInFamilyHavingAssemblyNew, but with no size condition on the linked
        /// assembly. It returns the first type of the required size that is linked to an assembly
        /// in the same family as assemblyId. It is used when that assembly's size cannot be
        /// changed.
        /// </summary>
        FamilySymbol FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(Family windowFamily, ElementId assemblyId, Double requiredWidth, Double requiredHeight)
        {
            Element realAssElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
            FamilySymbol realAssSymbol = (FamilySymbol)realAssElement;
            Family realAssemblyFamily = realAssSymbol.Family;

            Double width;
            Double height;
            foreach (FamilySymbol fsym in windowFamily.Symbols)
            {
                width = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_WIDTH);
                height = (double)ElementInfoCS.GetParameterValue(fsym, BuiltInParameter.GENERIC_HEIGHT);
                GetWidthAndHeightAsProjectUnits(fsym, out width, out height, _commandData.Application.ActiveUIDocument.Document);

                if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
                {
                    var ad = GetAssemblyId(fsym); //get the assembly id parameter 
                    if (ad == null)
                        continue;
                    Element wd = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ad); //get element of id in the window family
                    FamilySymbol fs = (FamilySymbol)wd;
                    Family f = fs.Family;
                    if (f.Id == realAssemblyFamily.Id) //if family of assembly where window has dimesion equal to the one is needed is equal to the assembly of window to be replaced
                    {
                       return fsym;
                    }
                }
            }
            return null;
        }
		/// <summary>
		/// The suffix from getEarliestSymbol is always replaced, so the start depends only on the
		/// stored Suffix. It is "1" when the Suffix parses as an Int32, "A" when
		/// StringUtilities.IsUpper accepts it, and "a" otherwise. A stored "7" gives "1" and a
		/// stored "C" gives "A"; callers then skip suffixes already in use.
		/// </summary>
		static string GetLastSymbol(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
		{
			string suggestedSymbol = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);
			String firstSymbol = ntn.Suffix;
			Boolean IsNumeric = false;
			try
			{
				Convert.ToInt32(firstSymbol);
				IsNumeric = true;
			}
			catch (System.Exception ex)
			{
                DebugUtilities.WriteLine(ex);
			}
			if (IsNumeric == true)
				suggestedSymbol = "1";
			else
			{
				if (StringUtilities.IsUpper(firstSymbol))
				{
					suggestedSymbol = "A";
				}
				else
				{
					suggestedSymbol = "a";
				}
			}

			return suggestedSymbol;
		}
		/// <summary>
		/// Builds Name + Separator + suffix, starting from getEarliestSymbol or, when that is
		/// empty, from "1", "A" or "a" as in GetLastSymbol. Suffixes the family already uses are
		/// then skipped. The chosen suffix is stored in ntn.Suffix, so the caller's object changes.
		/// </summary>
		string FormatCustomName(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
		{
			string suggestedSymbol = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);
			if (suggestedSymbol == "")
			{
				String firstSymbol = ntn.Suffix;
				Boolean IsNumeric = false;
				try
				{
					Convert.ToInt32(firstSymbol);
					IsNumeric = true;
				}
				catch (System.Exception ex)
				{
                    DebugUtilities.WriteLine(ex);
				}
				if (IsNumeric == true)
					suggestedSymbol = "1";
				else
				{
					if (StringUtilities.IsUpper(firstSymbol))
					{
						suggestedSymbol = "A";
					}
					else
					{
						suggestedSymbol = "a";
					}
				}
			}
			while (!StringUtilities.isValidSymbol(ntn.Separator, suggestedSymbol, windowFamilysymbolF.Family))
			{
				suggestedSymbol = StringUtilities.getNextSymbolFromSymbol(suggestedSymbol);
			}
			ntn.Suffix = suggestedSymbol;
			return ntn.Name + ntn.Separator + suggestedSymbol;
		}
		/// <summary>
		/// Converts the type's GENERIC_WIDTH and GENERIC_HEIGHT with MyUnit.CovertFromAPI, rounds
		/// to two decimals and floors the result when lengths display in millimetres. A converted
		/// 1199.996 becomes 1200.00 and then 1200, and 1199.4 becomes 1199. Math.Round here rounds
		/// halves to even. Whatever the caller holds in width and height is ignored, since they are
		/// out parameters.
		/// </summary>
		static void GetWidthAndHeightAsProjectUnits(FamilySymbol fs, out double width, out double height, Document doc)
		{
			width = 0;
			height = 0;

			Autodesk.Revit.DB.Units unitss = doc.GetUnits();

			double w = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH);
			double h = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT);
			width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, w);
			height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, h);

			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			FormatOptions formatOptions = unitss.GetFormatOptions(UnitType.UT_Length);
			DisplayUnitType dut = formatOptions.DisplayUnits;
			if (dut == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}

		}

		/// <summary>
		/// Same conversion, but reading the element's own GENERIC_WIDTH and GENERIC_HEIGHT, which
		/// for an instance are its instance values.
		/// </summary>
		static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Document doc)
		{

			Autodesk.Revit.DB.Units unitss = doc.GetUnits();

			double w = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_WIDTH);
			double h = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_HEIGHT);
			width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, w);
			height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, h);

			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			FormatOptions formatOptions = unitss.GetFormatOptions(UnitType.UT_Length);
			DisplayUnitType dut = formatOptions.DisplayUnits;
			if (dut == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}

		}
		/// <summary>
		/// Same conversion and rounding, applied to width0 and height0, internal values the caller
		/// has already read.
		/// </summary>
		static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, double width0, double height0, Document doc)
		{
			width = 0;
			height = 0;

			double w = width0;
			double h = height0;
			width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, w);
			height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, h);

			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			Autodesk.Revit.DB.Units unitss = doc.GetUnits();

			FormatOptions formatOptions = unitss.GetFormatOptions(UnitType.UT_Length);
			DisplayUnitType dut = formatOptions.DisplayUnits;
			if (dut == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}

		}

		/// <summary>
		/// Replaces both strings with the numbers' current-culture text, cut at the decimal mark,
		/// so the incoming strings are discarded. Both are cut at their last comma only when both
		/// contain one; otherwise each is cut at its own last dot. Cutting truncates, so 1200.9
		/// gives "1200". With text "1200,5" and "2400", the second has no comma and neither has a
		/// dot, so both stay as they are.
		/// </summary>
		public static void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
		{
			string stringNum1 = number1.ToString();
			string stringNum2 = number2.ToString();
			int len1 = stringNum1.Length;
			int len2 = stringNum2.Length;
			int index1 = stringNum1.Length;
			int index2 = stringNum2.Length;
			len1 = stringNum1.LastIndexOf(",");
			len2 = stringNum2.LastIndexOf(",");
			index1 = stringNum1.LastIndexOf(".");
			index2 = stringNum2.LastIndexOf(".");

			stringNumber1 = stringNum1;
			stringNumber2 = stringNum2;
			if (len1 != -1 && len2 != -1)
			{
				stringNumber1 = stringNumber1.Substring(0, len1);
				stringNumber2 = stringNumber2.Substring(0, len2);
			}
			else
			{
				if (index1 != -1)
				{
					stringNumber1 = stringNumber1.Substring(0, index1);
				}
				if (index2 != -1)
				{
					stringNumber2 = stringNumber2.Substring(0, index2);
				}
			}

		}
		/// <summary>
		/// Makes a new assembly type sized to the window and links the window to it. The name lays
		/// the window's displayed sizes into the assembly type's name pattern, with a counter
		/// appended when the name is taken. The duplicate is created in the caller's open
		/// transaction. The size change and the link each run in a sub-transaction, with the same
		/// SubTransaction object started twice.
		/// </summary>
		public static void CreateNewAssembly(Element windowElement, Element assemblyElement, Document doc)
		{
			FamilySymbol assemblyFamilySymbol = (FamilySymbol)assemblyElement;
			Family assemblyFamily = assemblyFamilySymbol.Family;

			double we = 0;
			double he = 0;
			string wes = "0.0";
			string hes = "0.0";
			// Effective size in project units for the parameters, display strings for the name.
			// Both fall back to the type when the instance width is zero, the strings by a text
			// comparison.
			GetDimensions(windowElement, ref we, ref he,doc);
			GetNameDimensions(windowElement, ref wes, ref hes);



			string name = FormatName(assemblyFamilySymbol, wes, hes);
			FamilySymbol newAssemblyType = null;
			if (FamilySymbolUtilities.IsFamilyTypeNameValid(name, assemblyFamily))
			{
				newAssemblyType = (FamilySymbol)assemblyFamilySymbol.Duplicate(name);
			}
			else
			{
				int i = 1;
				string newName = name;
				newName = newName + " " + i;
				while (!FamilySymbolUtilities.IsFamilyTypeNameValid(newName, assemblyFamily))
				{
					newName = name;
					i = i + 1;
					newName = newName + " " + i;
				}
				newAssemblyType = (FamilySymbol)assemblyFamilySymbol.Duplicate(newName);
			}

			SubTransaction st = new SubTransaction(doc);
			st.Start();
			// Back to internal units before writing, since GetDimensions returned project units.
			we = MyUnit.CovertToAPI(we, doc, UnitType.UT_Length);
			he = MyUnit.CovertToAPI(he, doc, UnitType.UT_Length);
			ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.GENERIC_WIDTH, we);
			ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.GENERIC_HEIGHT, he);
			st.Commit();

			if (windowElement is FamilySymbol)
			{
				FamilySymbol insertfs = (FamilySymbol)windowElement;
			}
			else if (windowElement is FamilyInstance)
			{
				FamilyInstance insertfi = (FamilyInstance)windowElement;
				FamilySymbol insertfs = insertfi.Symbol;
			}

			st.Start();
			SetAssemblyParameter(windowElement, newAssemblyType.Id);
			st.Commit();
		}
		/// <summary>
		/// Writes the assembly id into the parameter named
		/// WindowsAssemblyName.AssemblyParameterName. For an instance, both the instance and its
		/// type are written, so GetAssemblyId then finds the two values equal; for a type, only the
		/// type is written. Other elements are left alone.
		/// </summary>
		static void SetAssemblyParameter(Element windowElement, ElementId assemblyId)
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
		/// reads Generic_width and Generic_height form the element. If the width of the element is zero, the width and heigt of the family symbol are read
		/// </summary>
		/// <param name="element"></param>
		/// <param name="stringWidth"></param>
		/// <param name="stringHeight"></param>
		public static void GetNameDimensions(Element element, ref string stringWidth, ref string stringHeight)
		{
			// The type found here is only used to read the fallback strings.
			FamilySymbol fs = null;
			if (element is FamilySymbol)
			{
				fs = (FamilySymbol)element;
			}
			if (element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)element;
				fs = fi.Symbol;
			}
			if (fs != null)
			{
				string w = element.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
				string h = element.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();

				string ww = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
				string hh = fs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();
				// The zero test is textual, so only a width shown as "0.0" or "0,0" switches both
				// sizes to the type's strings.
				if (w == "0.0" || w == "0,0")
				{
					stringWidth = ww;
					stringHeight = hh;
				}
				else
				{
					stringWidth = w;
					stringHeight = h;
				}
			}
			else
			{
				stringWidth = element.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString();
				stringHeight = element.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString();
			}
		}

		/// <summary>
		/// Builds an assembly type name from the window's display sizes and the pattern of
		/// assemblyFS's name, cutting each size at its decimal mark. For sizes "1200.5" and "2400",
		/// the dot in the first gives cut points 4 and -1, and -1 means the whole string. With an
		/// assembly named "900 x 2100", the result is "1200 x 2400".
		/// </summary>
		private static string FormatName(FamilySymbol assemblyFS, string nameLength, string nameHeigth)
		{
			string first = string.Empty;
			string second = string.Empty;
			string separatorX = string.Empty;
			findUnitNameAddin(assemblyFS.Name, ref first, ref second, ref separatorX);

			if (separatorX == "")
			{
				separatorX = "x";
			}

			int lenght1 = nameLength.Length;
			int len2 = nameHeigth.Length;
			try
			{
				int idx11 = nameLength.LastIndexOf('.');
				int idx2 = nameHeigth.LastIndexOf('.');


				int len1 = nameLength.LastIndexOf(',');
				int len22 = nameHeigth.LastIndexOf(',');
				// The dot position decides for both strings: when the width has no dot, comma
				// positions are used for both. A value without any decimal mark gives -1 and is
				// then kept whole.
				if (idx11 == -1)
				{
					lenght1 = len1;
					len2 = len22;
				}
				else
				{
					lenght1 = idx11;
					len2 = idx2;
				}

				if (lenght1 == -1)
					lenght1 = nameLength.Length;
				if (len2 == -1)
					len2 = nameHeigth.Length;
			}
			catch
			{
			}
			string name = string.Empty;
			if (first.Length > 0)
			{
				first = first.Replace(" ", "");
				if (first == "")
				{
					first = " ";
				}
			}

			if (first == " ")
			{
				name = nameLength.Substring(0, lenght1) + first + separatorX + first + nameHeigth.Substring(0, len2) + second;
			}
			else
			{
				name = nameLength.Substring(0, lenght1) + first + separatorX + nameHeigth.Substring(0, len2) + second;
			}
			return name;
		}
		/// <summary>
		/// Links a window instance to an existing assembly type inside a sub-transaction, so the
		/// caller must have a transaction open.
		/// </summary>
		public static void CreateFromExistingAssembly(FamilyInstance windowElement, FamilySymbol newAssemblyType, Document doc)
		{
			SubTransaction trAssemblyMode = new SubTransaction(doc);
			trAssemblyMode.Start();
			SetAssemblyParameter(windowElement, newAssemblyType.Id);
			trAssemblyMode.Commit();
		}
		/// <summary>
		/// Type overload: only the type's parameter is written, again inside a sub-transaction of
		/// an open transaction.
		/// </summary>
		public static void CreateFromExistingAssembly(FamilySymbol windowElement, FamilySymbol newAssemblyType, Document doc)
		{
			SubTransaction trAssemblyMode = new SubTransaction(doc);
			trAssemblyMode.Start();
			SetAssemblyParameter(windowElement, newAssemblyType.Id);
			trAssemblyMode.Commit();
		}
		public void replaceAssemblyCall(System.Object sender, System.EventArgs e) 
		{
			// With keep-old dimensions, assemblies are fitted to the windows; otherwise windows
			// are resized to the picked assembly.
			if (keepOldDimensions)
			{
				replaceWindowAssemblyCall();
				return;
			}
			// New dimension
			replaceWindowAssemblyNewDimensionCall();
		}
		/// <summary>
		/// Resizes each selected window to the picked assembly's size. A window that already
		/// matches, or any window when the assembly is zero-sized, is only linked. Otherwise a type
		/// of the assembly's size in the window's family, linked to this assembly or to none, is
		/// reused, or the window's type is duplicated under a new name with that size. The instance
		/// is then switched to it and linked. With no assembly picked, existing links are re-fitted
		/// instead.
		/// </summary>
		void replaceWindowAssemblyNewDimensionCall()
		{
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				Family selectedAssemblyFamily = selectedFS.Family;
				Document doc = _commandData.Application.ActiveUIDocument.Document;

				NewTypeNaming ntn = null;
				if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(selectedAssemblyElement.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}
				if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
				//Get the selected assembly instance parameters (length and heght)
				Double requiredWidth = 0;
				Double requiredHeight = 0;
				// Required size is the assembly type's own width and height in project units.
				GetFamilySymbolsWidthAndHeight(selectedFS, ref requiredWidth, ref requiredHeight,doc);

				ICollection<int> listWithSelectedItems = new List<int>();
				foreach (int id in _selectedElementsIds)
				{
					// Matching windows are only linked, each in a short transaction of its own.
					if (IsWindowAndAssemblyEqual(new ElementId(id), _selectedAssemblyId, doc)) // if the dimenion of window with id given is equal to those of the assembly selected
					{
						Element si = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
						FamilyInstance fi = (FamilyInstance)si;

						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }

						SetAssemblyParameter(fi, selectedFS.Id);
						try
						{
							tr1.Commit();
						}
						catch
						{ }
						
						continue;
					}
					//Now we have to find all different window types and change it's parameters to match ones of the selected assembly instance
					Element selectedWindowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					FamilySymbol selectedWindowFS = null;
					if (selectedWindowElement is FamilySymbol)
					{
						selectedWindowFS = (FamilySymbol)selectedWindowElement;
					}
					else if (selectedWindowElement is FamilyInstance)
					{
						FamilyInstance selectedWindowFI = (FamilyInstance)selectedWindowElement;
						selectedWindowFS = selectedWindowFI.Symbol;
					}
					string symbolSymbol = "";
					if (ntn != null)
					{
						// The suffix restarts from GetLastSymbol for every window. Names created
						// for earlier windows exist by then, so the validity loop skips them.
						symbolSymbol = GetLastSymbol(ntn, selectedWindowFS);
					}
					//Check if family type with new dimensions exists already (probably some other window type has been adapted before)
					FamilySymbol otherWindowSymbol = FindFamilySymbolInFamilyHavingAssembly(selectedWindowFS.Family,
						_selectedAssemblyId, requiredWidth, requiredHeight, doc);
					//if it doesnt't,create it
					if (otherWindowSymbol == null)
					{
						string name = "";

						if (ntn == null)
						{
							name = FormatDefaultName(selectedFS, selectedAssemblyElement, selectedWindowFS.Family, doc);
						}
						else
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, selectedWindowFS.Family))
							{
								symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
							}
							name = ntn.Name + ntn.Separator + symbolSymbol;
							symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
						}

						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }

						// The window's current type is duplicated, so the new type stays in the
						// window's family. It then receives the assembly's size converted to
						// internal units.
						otherWindowSymbol = (FamilySymbol)selectedWindowFS.Duplicate(name);

						//Transform into metric units
						double length = MyUnit.CovertToAPI(requiredWidth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
						double height = MyUnit.CovertToAPI(requiredHeight, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_HEIGHT, height);
						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_WIDTH, length);
						// The assembly id is written on the new type directly. After the type
						// change, SetAssemblyParameter writes it on the instance and its current
						// type as well.
						ElementInfoCS.SetParameterValue(otherWindowSymbol, WindowsAssemblyName.AssemblyParameterName, _selectedAssemblyId);

						// If the type change or the link throws, the error is logged and the
						// transaction is still committed, keeping the duplicated type.
						try
						{
							selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
							SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
						}
						catch (System.Exception ex)
						{
                            DebugUtilities.WriteLine(ex);
						}
						/* se salveaza modificarile */ 
						try
						{
							tr1.Commit();
						}
						catch
						{ }
					}
					else
					{
						Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr.Start();
						}

						catch { }
						try
						{
							selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
							// An existing fitted type is reused: the instance switches to it, and
							// both the type and the instance are linked to the assembly.
							SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
							SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
						}
						catch (System.Exception ex)
						{
                            DebugUtilities.WriteLine(ex);
						}

						try
						{
							tr.Commit();
						}
						catch
						{ }
					}
				}
			}
			else
			{
				FixSelectedWindowsAssemblys();
			}
		}
		
		/// <summary>
		/// Variant that rebuilds each window instead of changing its type. ReplaceWindows deletes
		/// the window and creates a new instance of the fitted type, linked to the assembly. The
		/// new ids are passed to FixSelectedWindowsAssemblys. The parameter hides the field of the
		/// same name.
		/// </summary>
		void replaceWindowByAssemblyDimension(ElementId _selectedAssemblyId)
		{
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				Family selectedAssemblyFamily = selectedFS.Family;
				Document doc = _commandData.Application.ActiveUIDocument.Document;

				NewTypeNaming ntn = null;
				if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(selectedAssemblyElement.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}
				if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
				//Get the selected assembly instance parameters (length and heght)
				Double requiredWidth = 0;
				Double requiredHeight = 0;
				GetFamilySymbolsWidthAndHeight(selectedFS, ref requiredWidth, ref requiredHeight, doc);

				List<int> assembliedElementsIds = new List<int>();
				foreach (int id in _selectedElementsIds)
				{
					if (IsWindowAndAssemblyEqual(new ElementId(id), _selectedAssemblyId, doc))
					{
						Element si = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
						FamilyInstance fi = (FamilyInstance)si;

						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }

						SetAssemblyParameter(fi, selectedFS.Id);
						try
						{
							tr1.Commit();
						}
						catch { }
						continue;
					}

					//Now we have to find all different window types and change it's parameters to match ones of the selected assembly instance
					Element selectedWindowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					FamilySymbol selectedWindowFS = null;
					if (selectedWindowElement is FamilySymbol)
					{
						selectedWindowFS = (FamilySymbol)selectedWindowElement;
					}
					else if (selectedWindowElement is FamilyInstance)
					{
						FamilyInstance selectedWindowFI = (FamilyInstance)selectedWindowElement;
						selectedWindowFS = selectedWindowFI.Symbol;
					}
					string symbolSymbol = "";
					if (ntn != null)
					{
						symbolSymbol = GetLastSymbol(ntn, selectedWindowFS);
					}
					//Check if family type with new dimensions exists already (probably some other window type has been adapted before)
					FamilySymbol otherWindowSymbol = FindFamilySymbolInFamilyHavingAssembly(selectedWindowFS.Family,
						_selectedAssemblyId, requiredWidth, requiredHeight, doc);
					//if it doesnt't,create it
					if (otherWindowSymbol == null)
					{
						string name = "";
						if (ntn == null)
						{
							name = FormatDefaultName(selectedFS, selectedAssemblyElement, selectedWindowFS.Family, doc);
						}
						else
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, selectedWindowFS.Family))
							{
								symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
							}
							name = ntn.Name + ntn.Separator + symbolSymbol;
							symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
						}
						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }
						otherWindowSymbol = (FamilySymbol)selectedWindowFS.Duplicate(name);

						//Transform into metric units
						double length = MyUnit.CovertToAPI(requiredWidth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
						double height = MyUnit.CovertToAPI(requiredHeight, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_HEIGHT, height);
						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_WIDTH, length);
						ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_HEIGHT, height);
						ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_WIDTH, length);
						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);

						// ReplaceWindows returns the id of the rebuilt instance, which stands in
						// for the original id from here on.
						assembliedElementsIds.Add(ReplaceWindows(new ElementId(id), otherWindowSymbol, _selectedAssemblyId));

						try
						{
							tr1.Commit();
						}
						catch
						{ }
					}
					else
					{
						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }

						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
						assembliedElementsIds.Add(ReplaceWindows(new ElementId(id), otherWindowSymbol, _selectedAssemblyId));

						try
						{
							tr1.Commit();
						}
						catch
						{ }
					}
				}

				// This call stores the new ids as _selectedElementsIds and re-fits their
				// assemblies.
				FixSelectedWindowsAssemblys(assembliedElementsIds);
			}
		}

		/// <summary>
		/// Single-window, static form of the type-switching variant, opening its own transactions
		/// on doc. It returns early after linking when the window already matches the assembly. The
		/// instance keeps its id, since the type is changed in place.
		/// </summary>
		public static void replaceWindowByAssemblyDimensionOne(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
		{
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				Family selectedAssemblyFamily = selectedFS.Family; 

				NewTypeNaming ntn = null;
				if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(selectedAssemblyElement.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}
				if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
				//Get the selected assembly instance parameters (length and heght)
				Double requiredWidth = 0;
				Double requiredHeight = 0;
				GetFamilySymbolsWidthAndHeight(selectedFS, ref requiredWidth, ref requiredHeight, doc);

				ICollection<int> listWithSelectedItems = new List<int>();


				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element si = ElementInfoCS.GetElement(doc, selectedWindowId);
					FamilyInstance fi = (FamilyInstance)si;

					Transaction tr1 = new Transaction(doc, "name");
					try
					{
						tr1.Start();
					}

					catch { }

					SetAssemblyParameter(fi, selectedFS.Id);
					try
					{
						tr1.Commit();
					}
					catch { }
					return;
				}

				//Now we have to find all different window types and change it's parameters to match ones of the selected assembly instance
				Element selectedWindowElement = ElementInfoCS.GetElement(doc, selectedWindowId);
				FamilySymbol selectedWindowFS = null;
				if (selectedWindowElement is FamilySymbol)
				{
					selectedWindowFS = (FamilySymbol)selectedWindowElement;
				}
				else if (selectedWindowElement is FamilyInstance)
				{
					FamilyInstance selectedWindowFI = (FamilyInstance)selectedWindowElement;
					selectedWindowFS = selectedWindowFI.Symbol;
				}
				string symbolSymbol = "";
				if (ntn != null)
				{
					symbolSymbol = GetLastSymbol(ntn, selectedWindowFS);
				}
				//Check if family type with new dimensions exists already (probably some other window type has been adapted before)
				FamilySymbol otherWindowSymbol = FindFamilySymbolInFamilyHavingAssembly(selectedWindowFS.Family,
					_selectedAssemblyId, requiredWidth, requiredHeight, doc);
				//if it doesnt't,create it
				if (otherWindowSymbol == null)
				{
					string name = "";
					if (ntn == null)
					{
						name = FormatDefaultName(selectedFS, selectedAssemblyElement, selectedWindowFS.Family, doc);
					}
					else
					{
						while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, selectedWindowFS.Family))
						{
							symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
						}
						name = ntn.Name + ntn.Separator + symbolSymbol;
						symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
					}
					Transaction tr1 = new Transaction(doc, "name");
					try
					{
						tr1.Start();
					}

					catch { }
					otherWindowSymbol = (FamilySymbol)selectedWindowFS.Duplicate(name);

					//Transform into metric units
					double length = MyUnit.CovertToAPI(requiredWidth, doc, UnitType.UT_Length);
					double height = MyUnit.CovertToAPI(requiredHeight, doc, UnitType.UT_Length);

					ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_WIDTH, length);
					ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_WIDTH, length);
					SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
					SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
					try
					{
						selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
					}
					catch (System.Exception)
					{
					}
					/* se salveaza modificarile */
					try
					{
						tr1.Commit();
					}
					catch
					{ }


				}
				else
				{
					Transaction tr1 = new Transaction(doc, "name");
					try
					{
						tr1.Start();
					}

					catch { }
					try {
						selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
					} catch (System.Exception ex)
					{
                        DebugUtilities.WriteLine(ex);
					}

					try
					{
						tr1.Commit();
					}
					catch
					{ }
				}
			}
		}
		/// <summary>
		/// Same as replaceWindowByAssemblyDimensionOne, but with sub-transactions, so the caller
		/// must already hold an open transaction on doc.
		/// </summary>
		public static void replaceWindowByAssemblyDimensionOneNoTransaction(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
		{
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				Family selectedAssemblyFamily = selectedFS.Family;

				NewTypeNaming ntn = null;
				if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(selectedAssemblyElement.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}
				if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
				//Get the selected assembly instance parameters (length and heght)
				Double requiredWidth = 0;
				Double requiredHeight = 0;
				GetFamilySymbolsWidthAndHeight(selectedFS, ref requiredWidth, ref requiredHeight,doc);

				ICollection<int> listWithSelectedItems = new List<int>();


				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element si = ElementInfoCS.GetElement(doc, selectedWindowId);
					FamilyInstance fi = (FamilyInstance)si;

					SubTransaction trWindow = new SubTransaction(doc);
					trWindow.Start();
                    SetAssemblyParameter(fi, selectedFS.Id);
					trWindow.Commit();
					return;
				}

				//Now we have to find all different window types and change it's parameters to match ones of the selected assembly instance
				Element selectedWindowElement = ElementInfoCS.GetElement(doc, selectedWindowId);
				FamilySymbol selectedWindowFS = null;
				if (selectedWindowElement is FamilySymbol)
				{
					selectedWindowFS = (FamilySymbol)selectedWindowElement;
				}
				else if (selectedWindowElement is FamilyInstance)
				{
					FamilyInstance selectedWindowFI = (FamilyInstance)selectedWindowElement;
					selectedWindowFS = selectedWindowFI.Symbol;
				}
				string symbolSymbol = "";
				if (ntn != null)
				{
					symbolSymbol = GetLastSymbol(ntn, selectedWindowFS);
				}
				//Check if family type with new dimensions exists already (probably some other window type has been adapted before)
				FamilySymbol otherWindowSymbol = FindFamilySymbolInFamilyHavingAssembly(selectedWindowFS.Family,
					_selectedAssemblyId, requiredWidth, requiredHeight, doc);
				//if it doesnt't,create it
				if (otherWindowSymbol == null)
				{
					string name = "";
					if (ntn == null)
					{
						name = FormatDefaultName(selectedFS, selectedAssemblyElement, selectedWindowFS.Family, doc);
					}
					else
					{
						while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, selectedWindowFS.Family))
						{
							symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
						}
						name = ntn.Name + ntn.Separator + symbolSymbol;
						symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
					}
					SubTransaction trWindow = new SubTransaction(doc);
					trWindow.Start();
					otherWindowSymbol = (FamilySymbol)selectedWindowFS.Duplicate(name);

					//Transform into metric units
					double length = MyUnit.CovertToAPI(requiredWidth, doc, UnitType.UT_Length);
					double height = MyUnit.CovertToAPI(requiredHeight, doc, UnitType.UT_Length);

					ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_WIDTH, length);
					ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_HEIGHT, height);
					ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_WIDTH, length);
					SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
					SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
					try
					{
						selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);       
					}
                    catch (System.Exception ex)
                    {
                     DebugUtilities.WriteLine(ex);
                    }
					/* se salveaza modificarile */
					trWindow.Commit();
				}
				else
				{
					SubTransaction trWindow = new SubTransaction(doc);
					trWindow.Start();
					try
					{
						selectedWindowElement.ChangeTypeId(otherWindowSymbol.Id);
						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);      
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
					}
                    catch (System.Exception ex)
                    {
                      DebugUtilities.WriteLine(ex);
                    }

					trWindow.Commit();
				}
			}
		}
		
		/// <summary>
		/// Single-window form of the rebuilding variant, with no transactions of its own, so the
		/// caller must have one open. A window that already matches is relinked. Otherwise it is
		/// rebuilt through ReplaceWindows and the new id's assembly is re-fitted, which also
		/// replaces _selectedElementsIds.
		/// </summary>
		void replaceWindowByAssemblyDimensionOneNoTrans(ElementId _selectedAssemblyId, int selectedWindowId)
		{
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				Family selectedAssemblyFamily = selectedFS.Family;

				Document doc = _commandData.Application.ActiveUIDocument.Document;
				NewTypeNaming ntn = null;
				if (selectedAssemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if(selectedAssemblyElement.Category.Id.IntegerValue ==  (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}
				if (ntn != null && ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
				//Get the selected assembly instance parameters (length and heght)
				Double requiredWidth = 0;
				Double requiredHeight = 0;
				GetFamilySymbolsWidthAndHeight(selectedFS, ref requiredWidth, ref requiredHeight, doc);

				List<int> assembliedElementsIds = new List<int>();

				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element si = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);
					FamilyInstance fi = (FamilyInstance)si;

					SetAssemblyParameter(fi, selectedFS.Id);
				}
				else
				{
					//Now we have to find all different window types and change it's parameters to match ones of the selected assembly instance
					Element selectedWindowElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);
					FamilySymbol selectedWindowFS = null;
					if (selectedWindowElement is FamilySymbol)
					{
						selectedWindowFS = (FamilySymbol)selectedWindowElement;
					}
					else if (selectedWindowElement is FamilyInstance)
					{
						FamilyInstance selectedWindowFI = (FamilyInstance)selectedWindowElement;
						selectedWindowFS = selectedWindowFI.Symbol;
					}
					string symbolSymbol = "";
					if (ntn != null)
					{
						symbolSymbol = GetLastSymbol(ntn, selectedWindowFS);
					}
					//Check if family type with new dimensions exists already (probably some other window type has been adapted before)
					FamilySymbol otherWindowSymbol = FindFamilySymbolInFamilyHavingAssembly(selectedWindowFS.Family,
						_selectedAssemblyId, requiredWidth, requiredHeight, doc);
					//if it doesnt't,create it
					if (otherWindowSymbol == null)
					{

						string name = "";
						if (ntn == null)
						{
							name = FormatDefaultName(selectedFS, selectedAssemblyElement, selectedWindowFS.Family, doc);
						}
						else
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, symbolSymbol, selectedWindowFS.Family))
							{
								symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
							}
							name = ntn.Name + ntn.Separator + symbolSymbol;
							symbolSymbol = StringUtilities.getNextSymbolFromSymbol(symbolSymbol);
						}
						otherWindowSymbol = (FamilySymbol)selectedWindowFS.Duplicate(name);

						//Transform into metric units
						double length = MyUnit.CovertToAPI(requiredWidth, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
						double height = MyUnit.CovertToAPI(requiredHeight, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);

						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_HEIGHT, height);
						ElementInfoCS.SetParameterValue(otherWindowSymbol, BuiltInParameter.GENERIC_WIDTH, length);
						ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_HEIGHT, height);
						ElementInfoCS.SetParameterValue(selectedWindowElement, BuiltInParameter.GENERIC_WIDTH, length);
						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
						SetAssemblyParameter(selectedWindowElement, _selectedAssemblyId);
						assembliedElementsIds.Add(ReplaceWindows(new ElementId(selectedWindowId), otherWindowSymbol, _selectedAssemblyId));
					}
					else
					{
						SetAssemblyParameter(otherWindowSymbol, _selectedAssemblyId);
						assembliedElementsIds.Add(ReplaceWindows(new ElementId(selectedWindowId), otherWindowSymbol, _selectedAssemblyId));
					}
				}

				FixSelectedWindowsAssemblys(assembliedElementsIds);
			}
		}
		/// <summary>
		/// Rebuilds a point-based instance as newWindowType in one sub-transaction. The insertion
		/// data is captured first; then the original and the temporary line are deleted and
		/// NewFamilyInstance creates the replacement. The element must be a family instance, since
		/// its insertion data is read from it, and the caller needs a transaction open.
		/// </summary>
		int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			Element element = ElementInfoCS.GetElement(doc, elementId);
			FamilyInstance fi = null;
			if (element is FamilySymbol)
			{
				FamilySymbol fs = (FamilySymbol)element;
			}
			else if (element is FamilyInstance)
			{
				fi = (FamilyInstance)element;
				FamilySymbol fs = fi.Symbol;
			}

			ElementInsertionInfo insertInfo = getElementInsertionInfo(fi, "test");
			SubTransaction tr = new SubTransaction(doc);
			tr.Start();
			ModelLine line = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);
			ElementInfoCS.DeleteElement(doc, insertInfo.Id); //the original element
			ElementInfoCS.DeleteElement(doc, line);
			int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
			int elementIntId = NewFamilyInstance(doc, hostingBehaviour, newWindowType, element, insertInfo);
			tr.Commit();

			return elementIntId;
		}
		/// <summary>
		/// Same rebuild, with Direction reset to the old facing and the new instance linked to
		/// realAssId.
		/// </summary>
		int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType, ElementId realAssId)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			Element element = ElementInfoCS.GetElement(doc, elementId);
			Element el = ElementInfoCS.GetElement(doc, realAssId);
			FamilyInstance fi = null;
			if (element is FamilySymbol)
			{
				FamilySymbol fs = (FamilySymbol)element;
			}
			else if (element is FamilyInstance)
			{
				fi = (FamilyInstance)element;
				FamilySymbol fs = fi.Symbol;
			}
			ElementInsertionInfo insertInfo = getElementInsertionInfo(fi, "test");
			insertInfo.Direction = fi.FacingOrientation;


			SubTransaction tr = new SubTransaction(doc);
			tr.Start();

			ModelLine line = MyGeometry.DrawLine(doc, insertInfo.TempLinePoint1, insertInfo.TempLinePoint2);
			ElementInfoCS.DeleteElement(doc, insertInfo.Id); //the original element
			ElementInfoCS.DeleteElement(doc, line);
			int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
			int elementIntId = NewFamilyInstance(doc, hostingBehaviour, newWindowType, element, insertInfo, realAssId);
			tr.Commit();

			return elementIntId;
		}
		#endregion


		#region EVENT HANDLERS
		/// <summary>
		/// Event handler for when the selection changed
		/// Updates the selected element member
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		public void assemblySelected(System.Object sender, System.EventArgs e) 
		{
			// Same single-selection rule as itemSelected, applied to the assembly list.
			ListView listView = (ListView) sender; 

			if (listView.SelectedItems.Count == 1)
			{
				_selectedAssemblyId = (ElementId) listView.SelectedItems[0].Tag; 
			}
		}
		#endregion

		/// <summary>
		/// Fits assemblies to the selected windows, keeping the windows' sizes. A window whose type
		/// matches the picked assembly is simply linked to it. Otherwise, if the assembly's size is
		/// read-only, the window is linked anyway. If it is not, an assembly type of the window's
		/// effective size is found in the picked assembly's family, or created, and linked. With no
		/// assembly picked, existing links are re-fitted instead.
		/// </summary>
		void replaceWindowAssemblyCall()
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			if (_selectedAssemblyId != null)
			{
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;

				foreach (int id in _selectedElementsIds)
				{
					ElementId elementId = new ElementId(id);
					Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
					FamilyInstance fi = (FamilyInstance)element;
					FamilySymbol fsym = fi.Symbol;
					// The match test uses the window's type, while the search below uses the
					// instance's effective size.
					if (!IsWindowAndAssemblyEqual(fsym.Id, _selectedAssemblyId, doc))
					{
						if (IsWidthAndHeightReadOnlyNoMessageBox(_selectedAssemblyId, doc))
						{
							Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
							try
							{
								tr1.Start();
							}

							catch { }

                            // A read-only assembly cannot be resized, so the window is linked to
                            // the picked assembly despite the size difference.
                            CreateFromExistingAssembly(fi, selectedFS,doc);
							try
							{
								tr1.Commit();
							}
							catch
							{ }
							continue;
						}


						Double width = 0;
						Double height = 0;
					
						GetDimensions(element, ref width, ref height, doc);
						FamilySymbol newAssemblyType;

						// Looks in the picked assembly's family for a type of the window's
						// effective size; null leads to CreateNewAssembly.
						newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

						/* se creezeaza / schimba familia cu noul assemblu */
						Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr.Start();
						}

						catch { }
						if (newAssemblyType == null)
						{
                            CreateNewAssembly(element, selectedAssemblyElement,doc);
						}
						else
						{
                           CreateFromExistingAssembly(fi, newAssemblyType,doc);
						}
						try
						{
							tr.Commit();
						}
						catch
						{ }
					}
					else
					{
						Transaction tr1 = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							tr1.Start();
						}

						catch { }

						CreateFromExistingAssembly(fi, selectedFS,doc);
						try
						{
							tr1.Commit();
						}
						catch
						{ }
					}
				}
			}
			else
			{
				FixSelectedWindowsAssemblys();
			}
		}
		/// <summary>
		/// Shows a warning and returns true when the assembly's width or height is read-only and
		/// the user answers OK; otherwise returns false. An instance id is resolved to its type
		/// first.
		/// </summary>
		bool IsWidthAndHeightReadOnly(ElementId assemblyId)
		{
			Element el = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
			FamilySymbol fs = null;
			if (el is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)el;
				fs = fi.Symbol;
			}
			else
			{
				fs = (FamilySymbol)el;
			}
			Parameter widthPar = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
			Parameter heightPar = fs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
			if (widthPar.IsReadOnly || heightPar.IsReadOnly)
			{
				string message = Tallenex.Mui.Localization.GetString("messageAssemblyLockedWidthHeight");
				string messageBoxCaption = Tallenex.Mui.Localization.GetString("messageBoxCaptionAssemblyLockedWidthHeight");
				DialogResult dr = MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				if (dr == DialogResult.OK)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		/// <summary>
		/// Same test without the dialog. Any element that is not a family instance is cast to
		/// FamilySymbol, so other element kinds throw.
		/// </summary>
		public static bool IsWidthAndHeightReadOnlyNoMessageBox(ElementId assemblyId, Document doc)
		{
			Element el = ElementInfoCS.GetElement(doc, assemblyId);
			FamilySymbol fs = null;
			if (el is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)el;
				fs = fi.Symbol;
			}
			else
			{
				fs = (FamilySymbol)el;
			}
			Parameter widthPar = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
			Parameter heightPar = fs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
			if (widthPar.IsReadOnly || heightPar.IsReadOnly)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Re-fits the assembly of each listed window to the window's effective size, one
		/// transaction per window. An assembly type of that size in the same family is reused, or
		/// one is created. Windows without an assembly, or already matching, are skipped.
		/// </summary>
		void FixSelectedWindowAssembly(List<int> id)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int idL in id)
			{
				ElementId elementId = new ElementId(idL);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
					Double width = 0;
					Double height = 0;
					
					GetDimensions(element, ref width, ref height, doc);
					FamilySymbol newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

					/* se creezeaza / schimba familia cu noul assemblu */
					Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
					try
					{
						tr.Start();
					}

					catch { }
					if (newAssemblyType == null)
					{
						CreateNewAssembly(element, selectedAssemblyElement, doc);
					}
					else
					{
                     CreateFromExistingAssembly(fi, newAssemblyType,doc);
					}
					try
					{
						tr.Commit();
					}
					catch
					{ }
				}
			}
		}
		/// <summary>
		/// Same re-fit over the stored selection, one transaction per window.
		/// </summary>
		void FixSelectedWindowsAssemblys()
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in _selectedElementsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				// Assemblies with a read-only size are skipped here, unlike in
				// FixSelectedWindowAssembly.
				if (IsWidthAndHeightReadOnlyNoMessageBox(assemId, doc))
				{
					continue;
				}
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
					Double width = 0;
					Double height = 0;
					
					GetDimensions(element, ref width, ref height, doc);
					FamilySymbol newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

					/* se creezeaza / schimba familia cu noul assemblu */
					Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
					try
					{
						tr.Start();
					}

					catch { }
					if (newAssemblyType == null)
					{
						CreateNewAssembly(element, selectedAssemblyElement, doc);
					}
					else
					{
                      CreateFromExistingAssembly(fi, newAssemblyType,doc);
					}
					try
					{
						tr.Commit();
					}
					catch
					{ }
				}
			}
		}

		/// <summary>
		/// Resizes each listed window to its own assembly by changing its type in place;
		/// replaceWindowByAssemblyDimensionOne opens a transaction per window. The list becomes the
		/// stored selection.
		/// </summary>
		public void ResizeWindowByAssembly(List<int> selectedWindowsIds)
		{
			_selectedElementsIds = selectedWindowsIds;
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in selectedWindowsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
                    replaceWindowByAssemblyDimensionOne(selectedFS.Id,id,doc);
				}
			}
		}

		/// <summary>
		/// Same as ResizeWindowByAssembly, but through the rebuilding variant without transactions.
		/// The caller must hold one open, and each mismatched window is replaced by a new instance
		/// with a new id.
		/// </summary>
		public void ResizeWindowByAssemblyOne(List<int> selectedWindowsIds)
		{
			_selectedElementsIds = selectedWindowsIds;
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in selectedWindowsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
                    replaceWindowByAssemblyDimensionOneNoTrans(selectedFS.Id, id);
				}
			}
		}
		/// <summary>
		/// Opposite direction: each listed window keeps its size and its assembly is re-fitted to
		/// it, one transaction per window. The list becomes the stored selection.
		/// </summary>
		public void ResizeAssemblyByWindow(List<int> selectedWindowsIds)
		{
			_selectedElementsIds = selectedWindowsIds;// oricum fiecare trebuie procesata individual

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in selectedWindowsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
					// A read-only assembly is left as it is, and the loop moves on to the next
					// window.
					if (IsWidthAndHeightReadOnlyNoMessageBox(selectedFS.Id, doc))
					{
						continue;
					}



					Double width = 0;
					Double height = 0;
					
					GetDimensions(element, ref width, ref height, doc);
					FamilySymbol newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

					/* se creezeaza / schimba familia cu noul assemblu */
					Transaction tr = new Transaction(doc, "name");
					try
					{
						tr.Start();
					}

					catch { }
					if (newAssemblyType == null)
					{
						CreateNewAssembly(element, selectedAssemblyElement, doc);
					}
					else
					{
                        CreateFromExistingAssembly(fi, newAssemblyType,doc);
					}
					try
					{
						tr.Commit();
					}
					catch
					{ }
				}
			}
		}

		/// <summary>
		/// Transaction-free form of ResizeAssemblyByWindow that reports its outcome. It returns
		/// false as soon as a mismatched assembly is read-only, true as soon as a window already
		/// matches its assembly, and true after the loop. Windows after the first one with an
		/// assembly are therefore not processed; the callers in this class pass one id.
		/// </summary>
		public bool ResizeAssemblyByWindowOne(List<int> selectedWindowsIds)
		{
			_selectedElementsIds = selectedWindowsIds;// oricum fiecare trebuie procesata individual

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in selectedWindowsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
					if (IsWidthAndHeightReadOnlyNoMessageBox(selectedFS.Id, doc))
					{
						return false;
					}


					Double width = 0;
					Double height = 0;
					
					GetDimensions(element, ref width, ref height, doc);
					FamilySymbol newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

					/* se creezeaza / schimba familia cu noul assemblu */

					if (newAssemblyType == null)
					{
						CreateNewAssembly(element, selectedAssemblyElement, doc);
					}
					else
					{
                        CreateFromExistingAssembly(fi, newAssemblyType, doc);
					}
				}
				else
				{
					return true;
				}
			}
			return true;
		}
		/// <summary>
		/// Windows whose assembly is read-only are resized to that assembly through
		/// replaceWindowByAssemblyDimension, which processes the whole stored selection, not only
		/// this window, so the loop stops there.
		/// </summary>
		public void FixSelectedWindowsAssemblys(List<int> selectedWindowsIds)
		{
			// The list becomes the stored selection. Assemblies that can be resized are re-fitted
			// to their windows, each in its own transaction.
			_selectedElementsIds = selectedWindowsIds;
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int id in selectedWindowsIds)
			{
				ElementId elementId = new ElementId(id);
				Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
				FamilyInstance fi = (FamilyInstance)element;
				FamilySymbol fsym = fi.Symbol;
				ElementId assemId = GetAssemblyId(fi);
				if (assemId == null)
				{
					continue;
				}
				Element selectedAssemblyElement = ElementInfoCS.GetElement(doc, assemId);
				FamilySymbol selectedFS = selectedAssemblyElement as FamilySymbol;
				if (!IsWindowAndAssemblyEqual(elementId, selectedFS.Id, doc))
				{
					if (IsWidthAndHeightReadOnlyNoMessageBox(selectedFS.Id, doc))
					{
                        replaceWindowByAssemblyDimension(selectedFS.Id); //this replaces the assembly with an assembly with good dimension

						break;
					}
					Double width = 0;
					Double height = 0;
					
					GetDimensions(element, ref width, ref height, doc);
					FamilySymbol newAssemblyType = FindFamilySymbolInFamily(selectedFS.Family, width, height, doc);

					/* se creezeaza / schimba familia cu noul assemblu */
					Transaction tr = new Transaction(doc, "name");
					try
					{
						tr.Start();
					}

					catch { }
					if (newAssemblyType == null)
					{
						CreateNewAssembly(element, selectedAssemblyElement, doc);
					}
					else
					{
                        CreateFromExistingAssembly(fi, newAssemblyType,doc);
					}
					try
					{
						tr.Commit();
					}
					catch
					{ }
				}
			}
		}
		public void SelectedAssemblyChanged(System.Object sender, System.EventArgs e)
		{
			// Second handler for the assembly list, with the same single-selection rule.
			ListView listView = (ListView)sender;

			if (listView.SelectedItems.Count == 1)
			{
				_selectedAssemblyId = (ElementId)listView.SelectedItems[0].Tag;
			}
		}
		/// <summary>
		/// Compares the effective sizes, in project units, of the window and the assembly. An
		/// assembly with width or height of 0.1 or less matches any window; otherwise both sizes
		/// must agree within 0.0001. A 1200 by 2400 window matches a 1200 by 2400 assembly and a 0
		/// by 2400 one, but not a 1210 by 2400 one.
		/// </summary>
		public static bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId,Document doc)
		{
			Element window = ElementInfoCS.GetElement(doc, windowId);
			Element assemebly = ElementInfoCS.GetElement(doc, assemblyId);
			double windowWidth = 0;
			double windowHeight = 0;
			double assemblyWidth = 0;
			double assemblyHeight = 0;
			GetDimensions(window,ref windowWidth, ref windowHeight, doc);
			GetDimensions(assemebly,ref assemblyWidth, ref assemblyHeight, doc);

			if (assemblyWidth <= 0.1 || assemblyHeight <= 0.1)
			{
				return true;
			}
			if (Math.Abs(windowWidth - assemblyWidth) <= 0.0001 && Math.Abs(windowHeight - assemblyHeight) <= 0.0001)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Builds a size-based type name for el. The sizes end up as el's effective size in project
		/// units, so the type values read first are overwritten, and getWithoutEmptyDecimals
		/// replaces the display strings as well. The sizes are laid into the pattern of elementFs's
		/// name. A clash in elementFs's family gets " 1", " 2" and so on: an effective 1200 by 2400
		/// with a type named "900 x 2100" gives "1200 x 2400", or "1200 x 2400 1" when that exists.
		/// </summary>
		string FormatDefaultName(FamilySymbol elementFs, Element el,Document doc)
		{
			string first = string.Empty;
			string second = string.Empty;
			string separatorX = string.Empty;

			double widthInFt = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
			double heightInFt = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();
			GetDimensions(el, ref widthInFt,ref heightInFt, doc);
			string strPar1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString(); //in user units
			string strPar2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString(); //in user units
			GetNameDimensions(el, ref strPar1, ref strPar2);

			getWithoutEmptyDecimals(widthInFt, heightInFt, ref strPar1, ref strPar2);

			findUnitNameAddin(
				elementFs.Name,
				ref first,
				ref second,
				ref separatorX);

			string name = string.Empty;
			if (separatorX == "")
			{
				separatorX = "x";
			}
			if (first.Length > 0)
			{
				first = first.Replace(" ", ""); //replace spaces with nothing
				if (first == "")
				{
					first = " ";
				}
			}
			if (first == " ")
			{
				name = strPar1 + first + separatorX + first + strPar2 + second; //se ia  ce s-a introdus
			}
			else
			{
				name = strPar1 + first + separatorX + strPar2 + second;
			}
			if (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, elementFs.Family))
			{
				int i = 1;
				string tname = name;
				tname = tname + " " + i;
				while (!FamilySymbolUtilities.IsFamilyTypeNameValid(tname, elementFs.Family))
				{
					tname = name;
					i = i + 1;
					tname = tname + " " + i;
				}
				name = tname;
			}

			return name;
		}
        /// <summary>
        /// Same as the overload above, but the free-name checks, including the numbered retries,
        /// use windowFamily.
        /// </summary>
        public static string FormatDefaultName(FamilySymbol elementFs, Element el, Family windowFamily, Document doc)
        {
            string first = string.Empty;
            string second = string.Empty;
            string separatorX = string.Empty;

            double widthInFt = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
            double heightInFt = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();
            GetDimensions(el, ref widthInFt, ref heightInFt, doc);
            string strPar1 = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsValueString(); //in user units
            string strPar2 = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsValueString(); //in user units
            GetNameDimensions(el, ref strPar1, ref strPar2);

            getWithoutEmptyDecimals(widthInFt, heightInFt, ref strPar1, ref strPar2);

            findUnitNameAddin(
                elementFs.Name,
                ref first,
                ref second,
                ref separatorX);

            string name = string.Empty;
            if (separatorX == "")
            {
                separatorX = "x";
            }
            if (first.Length > 0)
            {
                first = first.Replace(" ", ""); //replace spaces with nothing
                if (first == "")
                {
                    first = " ";
                }
            }
            if (first == " ")
            {
                name = strPar1 + first + separatorX + first + strPar2 + second; //se ia  ce s-a introdus
            }
            else
            {
                name = strPar1 + first + separatorX + strPar2 + second;
            }
            if (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, windowFamily))
            {
                int i = 1;
                string tname = name;
                tname = tname + " " + i;
                while (!FamilySymbolUtilities.IsFamilyTypeNameValid(tname, windowFamily))
                {
                    tname = name;
                    i = i + 1;
                    tname = tname + " " + i;
                }
                name = tname;
            }

            return name;
        }	
		/// <summary>
		/// Only the project-unit values from GetWidthAndHeightAsProjectUnits reach the caller; the
		/// raw reads are replaced.
		/// </summary>
		public static void GetFamilySymbolsWidthAndHeight(FamilySymbol elementFs, ref double returnWidth, ref double returnHeight, Document doc)
		{
			returnWidth = elementFs.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
			returnHeight = elementFs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();
			GetWidthAndHeightAsProjectUnits(elementFs, out returnWidth, out returnHeight, doc);
		}

		/// <summary>
		/// get the width and heigth of a window in project units.
		/// if the instance width and height are both zero, the values are taken from the window type
		/// </summary>
		/// <param name="el"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		/// <param name="doc"></param>
		public static void GetDimensions(Element el, ref double Width, ref double Height, Document doc)
		{
			// For an instance, both size pairs are converted and rounded first, and the type's
			// values are used only when both instance values are zero after rounding. Any
			// exception yields 0 by 0, which IsWindowAndAssemblyEqual treats as a zero-sized
			// assembly. Elements that are neither instances nor types leave Width and Height as
			// passed.
			if (el is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)el;
				FamilySymbol fs = fi.Symbol;
				try
				{
					double instWidth = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_WIDTH) ; //in revit internal units
					double instHeigth = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.GENERIC_HEIGHT); //in revit internal units
					GetWidthAndHeightAsProjectUnits(el, out instWidth, out instHeigth, doc); // in revit user units


					double wstype = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_WIDTH); //in revit internal units
					double hstype = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.GENERIC_HEIGHT); //in revit internal units
					GetWidthAndHeightAsProjectUnits(fs, out wstype, out hstype, doc);

					if (instWidth == 0 && instHeigth == 0)
					{
						Width = wstype;
						Height = hstype;
					}
					else
					{
						Width = instWidth;
						Height = instHeigth;
					}
				}
				catch (System.Exception ex)
				{
                    DebugUtilities.WriteLine(ex);
					Width = 0;
					Height = 0;
				}

				return;
			}
			else if (el is FamilySymbol)
			{
				FamilySymbol fi = (FamilySymbol)el;
				Width = (double)ElementInfoCS.GetParameterValue(fi, BuiltInParameter.GENERIC_WIDTH);
				Height = (double)ElementInfoCS.GetParameterValue(fi, BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fi, out Width, out Height, doc);
				return;
			}
		}
		/// <summary>
		/// Thickness from the wall type's width parameter, in internal units. It is used to push
		/// the temporary line's end point away from the probe point.
		/// </summary>
		double GetWallThickness(Wall wall)
		{
			WallType wallType = wall.WallType;
			Parameter wallWidth = wallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
			return wallWidth.AsDouble();
		}
	}
}
