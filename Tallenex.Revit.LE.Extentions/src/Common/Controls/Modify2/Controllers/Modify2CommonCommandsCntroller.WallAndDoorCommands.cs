/*
 * Connects the element browser grid's context-menu actions to Revit model edits. The actions
 * change family types, explode walls, write host marks, flip state, orientation and swing
 * direction into text parameters, build the coordinate and elevation submenus, and allow or
 * disallow wall joins. Each click handler passes a lambda to
 * TaskExecutor.ExecuteTaskModalOrModless, and the matching ClickTask method does the work. The
 * parameter-writing tasks share one sequence: read category, parameter name and elements from the
 * grid, start a modeless transaction, optionally prompt for a parameter, widen a one-element list
 * to the whole category, write, then add the parameter column and refresh. The finally block
 * commits that transaction even when the task returns early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Windows.Media;
using Microsoft.Win32;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using DB = Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;

using Tallenex.Gui.Forms;
using Tallenex.Mui;

using aa = Autodesk.Revit.DB.Architecture;
using bb = Autodesk.Revit.DB.Structure;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection;
using Tallenex.Revit.LE.Extentions.ExplodeWall;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
	public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, Tallenex.Revit.LE.Extentions.Common.Interfaces.IModifyElementsController2
	{

		#region Change type
		/// <summary>
		/// Runs menuItemChangeType_ClickTask through TaskExecutor.ExecuteTaskModalOrModless, the
		/// same route every click handler in this class uses.
		/// </summary>
		private void menuItemChangeType_Click(object sender, EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemChangeType_ClickTask(sender, e));
		}

		private void menuItemChangeType_ClickTask(object sender, EventArgs e)
		{
			// The change-type action is handled entirely by ChangeFamilyTypeEPP; nothing else
			// happens here.
			ChangeFamilyTypeEPP();
		}
		#endregion


		
		//
		// 2. Explode Wall /////////////////////////////////////////////
		//        ////////////////////////////////////////////////////////
		//
		#region 
		private void menuItemExplodeWall_Click(object sender, EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemExplodeWall_ClickTask(sender, e));
		}

		private void menuItemExplodeWall_ClickTask(object sender, EventArgs e)
		{
			// The explode runs on the browser's current selection before the browser list is
			// rebuilt below.
			CommandRunner myExplodeWallCmd = new CommandRunner(this._commandData);
			List<Element> selectedElements = this._elementBrowser.GetSelectedElements();
			myExplodeWallCmd.Explode(selectedElements);

			// After the explode, the browser's list is rebuilt from scratch so that it matches the
			// model as it now stands.
			List<ElementInfoCS> all = new List<ElementInfoCS>();
			// Walls are gathered from every document that DocumentManager.GetAllDocuments returns
			// for the active document, not only from the active one.
			List<Document> alldocs = DocumentManager.GetAllDocuments(this._commandData.Application.ActiveUIDocument.Document);

			foreach (Document doc in alldocs)
			{
				FilteredElementCollector newCollector = new FilteredElementCollector(doc);
				// Only wall instances are collected, because WhereElementIsNotElementType leaves
				// out wall types.
				foreach (Element item in newCollector.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType())
				{
					ElementInfoCS eii = new ElementInfoCS(item, true);

					// Documents are told apart by PathName, and walls from any document whose path
					// differs from the active one are marked read-only in the browser.
					if (_commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
					{
						eii.ReadOnly = true;
					}
					all.Add(eii);
				}
			}
			// SetAllElememts replaces the whole element list, and the heavy refresh then redraws
			// the grid from it.
			this._elementBrowser.SetAllElememts(all);
			this._elementBrowser.RefreshDataHEAVY(true, false);
		}
		#endregion
		

		//
		// 3. Copy Host Element Mark /////////////////////////////////
		//        ////////////////////////////////////////////////////////
		#region 
		private void menuItemCopyHostElementMark_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCopyHostElementMark_ClickTask(sender, e));
		}

		private void menuItemCopyHostElementMark_ClickTask(object sender, System.EventArgs e)
		{
			// The getter below fills paramName, elems2 and category from the grid. It returns
			// false to abort the command before any transaction starts.
			string paramName = null;
			List<Element> elems2 = null;
			DataGridView dgv = this._elementBrowser.bidBrowser.DataGridView;

			// When editParameterDirectly comes back true, the target parameter is not taken from
			// the grid, and the user is asked for it instead.
			bool editParameterDirectly = false;
			DB.Category category = null;
			if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out editParameterDirectly, ref category, ref paramName, ref elems2, ref dgv, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
			{
				try
				{
					// The transaction starts before the optional prompt, so cancelling the prompt
					// and returning still passes through the finally block's commit.
					StartTransactionForModeless(Localization.GetString("menuItemCopyHostElementMark"));

					if (editParameterDirectly)
					{
						// Asks for a text instance parameter of the chosen category; an empty or
						// blank answer cancels the command just below.
						paramName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, category, "");
					}

					if (string.IsNullOrWhiteSpace(paramName))
					{
						return;
					}
					// If the grid supplied no elements, the selected elements of the same category
					// are used instead.
					if (elems2.Count == 0)
					{
						elems2 = this._elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
					}

					// A single element means "apply to the whole category". One selected door
					// becomes every door in the browser, while two selected doors stay as those
					// two. A fallback from the step above that yields one element is widened the
					// same way.
					if (elems2.Count == 1) elems2 = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);

					// The browser gains the parameter column and refreshes only that column when
					// the copy reports success; exceptions are swallowed, and the transaction is
					// committed either way.
					if (CopyHostElementMarkCommand.CopyHostElementMark(paramName, elems2))
					{
						_elementBrowser.AddToAllParametersIfNeeded(paramName, elems2);

						_elementBrowser.AddToSelectedParameters(paramName);
						_elementBrowser.RefreshDataLIGHT(paramName, null, true, true);
					}
				}
				catch (Exception)
				{ }
				finally
				{
					CommitModelessTransaction();
				}
			}
		}
		#endregion

		//
		// 4. Write hand flip /////////////////////////////////////////
		//        ////////////////////////////////////////////////////////
		private void menuItemWriteHandFlipOrientation_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemWriteHandFlipOrientation_ClickTask(sender, e));
		}
		private void menuItemWriteHandFlipOrientation_ClickTask(object sender, System.EventArgs e)
		{
			try
			{
				string paramName = null;
				List<Element> elems2 = null;
				// Uses the same grid getter and prompt sequence as the host-mark task, but an
				// empty element list is not refilled from the selection here.
				DataGridView dgv = this._elementBrowser.bidBrowser.DataGridView;
				// för att kunna använda detta på annat än door-category och spara i annan kategori
				// så finns denna variabeln
				bool editParameterDirectly = false;
				DB.Category category = null;

				if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out editParameterDirectly, ref category, ref paramName, ref elems2, ref dgv, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
				{
					try
					{
						StartTransactionForModeless(Localization.GetString("menuItemWriteHandFlipOrientation"));

						if (editParameterDirectly)
						{
							paramName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, category, "");
						}

						if (string.IsNullOrWhiteSpace(paramName))
						{
							return;
						}

						// As with host marks, a single element is widened to every browser element
						// of the category.
						if (elems2.Count == 1) elems2 = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);

						// Passed to Write as its last argument, with the value false.
						bool checkIfExists = false;

						//4b) Write hand flip
						if (SwingDirection.SwingDirection.Write(_commandData.Application.ActiveUIDocument.Document,
							 category,
							 paramName,
							 ref elems2,
							 "Not Flipped/Mirrored",
							 "Flipped/Mirrored",
							 true,
							 this.menuItemWriteHandFlipOrientation.Text,
							 true,
							 checkIfExists))
						{
							_elementBrowser.AddToAllParametersIfNeeded(paramName, elems2);
							_elementBrowser.AddToSelectedParameters(paramName);
							_elementBrowser.RefreshDataLIGHT(paramName, null, true, true);
						}
					}
					catch { }
					finally
					{
						CommitModelessTransaction();
					}
				}
			}
			catch (System.Exception ex)
			{
				// This outer handler logs exceptions that escape the getter or the inner block;
				// the inner catch swallows errors silently.
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		//
		// 6. Calculate orientation /////////////////////////////////
		//        ////////////////////////////////////////////////////////
		private void menuItemCalculateOrientation_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateOrientation_ClickTask(sender, e));
		}
		private void menuItemCalculateOrientation_ClickTask(object sender, System.EventArgs e)
		{
			string paramName = null;
			List<Element> elems2 = null;
			DataGridView dgv = this._elementBrowser.bidBrowser.DataGridView;
			// för att kunna använda detta på annat än door-category och spara i annan kategori
			// så finns denna variabeln
			bool editParameterDirectly = false;
			DB.Category cat = null;

			if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out editParameterDirectly, ref cat, ref paramName, ref elems2, ref dgv, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
			{
				try
				{
					StartTransactionForModeless(Localization.GetString("menuItemCalculateOrientation"));

					if (editParameterDirectly)
					{
						paramName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, cat, "");
					}

					if (string.IsNullOrWhiteSpace(paramName))
					{
						return;
					}

					// A single element is widened to the whole category here too; an empty list
					// stays empty, and the loop then writes nothing.
					if (elems2.Count == 1) elems2 = _elementBrowser.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);

					//4) Calculate orientation

					foreach (Element element in elems2)
					{
						// The orientation of each element is saved into paramName one by one.
						// There is no success flag, so the column is always added and refreshed
						// afterwards.
						OrientationServices.SaveElementOrientation(element, paramName);
					}

					_elementBrowser.AddToAllParametersIfNeeded(paramName, elems2);
					_elementBrowser.AddToSelectedParameters(paramName);
					_elementBrowser.RefreshDataLIGHT(paramName, null, true, true);
				}
				catch { }
				finally
				{
					CommitModelessTransaction();
				}
			}
		}

		//
		// 7. Set swing direction /////////////////////////////////
		//        ////////////////////////////////////////////////////////
		private void menuItemSetSwingDirection_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSetSwingDirection_ClickTask(sender, e));
		}

		private void menuItemSetSwingDirection_ClickTask(object sender, System.EventArgs e)
		{
			string paramName = null;
			List<Element> elems2 = null;

			DataGridView dgv = this._elementBrowser.bidBrowser.DataGridView;

			// för att kunna använda detta på annat än door-category och spara i annan kategori
			// så finns denna variabeln
			bool editParameterDirectly = false;
			DB.Category cat = null;

			if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out editParameterDirectly, ref cat, ref paramName, ref elems2, ref dgv, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
			{
				try
				{
					StartTransactionForModeless(Localization.GetString("menuItemSetSwingDirection"));

					if (editParameterDirectly)
					{
						paramName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, cat, "");
					}

					if (string.IsNullOrWhiteSpace(paramName))
					{
						return;
					}

					// For swing direction, a list of zero or one element is replaced by null
					// before it goes by ref to Write.
					if (elems2.Count == 0 || elems2.Count == 1)
					{ elems2 = null; }

					if (SwingDirection.SwingDirection.Write(_commandData.Application.ActiveUIDocument.Document,
						cat,
						paramName,
						ref elems2,
						null,
						null,
						false,
						null,
						false,
						false))
					{
						// If Write leaves the list null, the refresh uses every element in the
						// browser across all categories, not just the chosen category.
						if (elems2 == null) elems2 = _elementBrowser.GetAllElementsAsElements();
						_elementBrowser.AddToAllParametersIfNeeded(paramName, elems2);
						_elementBrowser.AddToSelectedParameters(paramName);
						_elementBrowser.RefreshDataLIGHT(paramName, null, true, true);
					}

				}
				catch { }
				finally
				{
					CommitModelessTransaction();
				}
			}
		}

		#region "Column Recalculate"
		/// <summary>
		/// These hold the coordinates submenu items; they stay null until
		/// InitalizeCalculateCoordinatesMenuItem runs, and the show/hide method below needs them
		/// set.
		/// </summary>
		protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByStartPoint;
		protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByMiddlePoint;
		protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByEndPoint;
		protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByStartPoint;
		protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByMiddlePoint;
		protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByEndPoint;
		protected ToolStripMenuItem menuItemCalculateCoordinates;

		/// <summary>
		/// Builds six leaf items (shared or project coordinates by start, middle or end point)
		/// under one parent item and inserts the parent into GridContextMenu at index. Each Name
		/// string leaves out the CalculateCoordinates part of its field name, and each Text is
		/// looked up by that same name. Calling this a second time inserts a second parent and
		/// overwrites the fields.
		/// </summary>
		public void InitalizeCalculateCoordinatesMenuItem(int index)
		{
			menuItemCalculateCoordinatesSharedByStartPoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesSharedByStartPoint.Name = "menuItemSharedByStartPoint";
			menuItemCalculateCoordinatesSharedByStartPoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesSharedByStartPoint.Text = Localization.GetString("menuItemSharedByStartPoint");
			menuItemCalculateCoordinatesSharedByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByStartPoint_Click);

			menuItemCalculateCoordinatesSharedByMiddlePoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesSharedByMiddlePoint.Name = "menuItemSharedByMiddlePoint";
			menuItemCalculateCoordinatesSharedByMiddlePoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesSharedByMiddlePoint.Text = Localization.GetString("menuItemSharedByMiddlePoint");
			menuItemCalculateCoordinatesSharedByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByMiddlePoint_Click);

			menuItemCalculateCoordinatesSharedByEndPoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesSharedByEndPoint.Name = "menuItemSharedByEndPoint";
			menuItemCalculateCoordinatesSharedByEndPoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesSharedByEndPoint.Text = Localization.GetString("menuItemSharedByEndPoint");
			menuItemCalculateCoordinatesSharedByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByEndPoint_Click);

			menuItemCalculateCoordinatesProjectByStartPoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesProjectByStartPoint.Name = "menuItemProjectByStartPoint";
			menuItemCalculateCoordinatesProjectByStartPoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesProjectByStartPoint.Text = Localization.GetString("menuItemProjectByStartPoint");
			menuItemCalculateCoordinatesProjectByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByStartPoint_Click);

			menuItemCalculateCoordinatesProjectByMiddlePoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesProjectByMiddlePoint.Name = "menuItemProjectByMiddlePoint";
			menuItemCalculateCoordinatesProjectByMiddlePoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesProjectByMiddlePoint.Text = Localization.GetString("menuItemProjectByMiddlePoint");
			menuItemCalculateCoordinatesProjectByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByMiddlePoint_Click);

			menuItemCalculateCoordinatesProjectByEndPoint = new ToolStripMenuItem();
			menuItemCalculateCoordinatesProjectByEndPoint.Name = "menuItemProjectByEndPoint";
			menuItemCalculateCoordinatesProjectByEndPoint.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinatesProjectByEndPoint.Text = Localization.GetString("menuItemProjectByEndPoint");
			menuItemCalculateCoordinatesProjectByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByEndPoint_Click);

			menuItemCalculateCoordinates = new ToolStripMenuItem();
			menuItemCalculateCoordinates.DropDownItems.AddRange(new ToolStripItem[] {
				this.menuItemCalculateCoordinatesSharedByStartPoint,
				this.menuItemCalculateCoordinatesSharedByMiddlePoint,
				this.menuItemCalculateCoordinatesSharedByEndPoint,
				this.menuItemCalculateCoordinatesProjectByStartPoint,
				this.menuItemCalculateCoordinatesProjectByMiddlePoint,
				this.menuItemCalculateCoordinatesProjectByEndPoint});
			menuItemCalculateCoordinates.Name = "menuItemCalculateCoordinates";
			menuItemCalculateCoordinates.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateCoordinates.Text = Localization.GetString("menuItemCalculateCoordinates");

			// index must lie within the menu's current item range for the insert to succeed.
			this.GridContextMenu.Items.Insert(index, menuItemCalculateCoordinates);
		}
		#endregion

		/// <summary>
		/// These hold the elevations submenu items; like the coordinate items, they must be created
		/// before SetCalculateElevationsMenu is called.
		/// </summary>
		protected ToolStripMenuItem menuItemCalculateElevationsProjectTop;
		protected ToolStripMenuItem menuItemCalculateElevationsProjectBottom;
		protected ToolStripMenuItem menuItemCalculateElevationsSharedTop;
		protected ToolStripMenuItem menuItemCalculateElevationsSharedBottom;
		protected ToolStripMenuItem menuItemCalculateElevations;

		/// <summary>
		/// Creates the four elevation leaf items in Project-then-Shared order, but the dropdown
		/// lists the Shared items first. The parent goes into GridContextMenu at index.
		/// </summary>
		public void InitalizeCalculateElevationsMenuItem(int index)
		{
			menuItemCalculateElevationsProjectTop = new ToolStripMenuItem();
			menuItemCalculateElevationsProjectTop.Name = "menuItemCalculateElevationsProjectTop";
			menuItemCalculateElevationsProjectTop.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateElevationsProjectTop.Text = Localization.GetString("menuItemCalculateElevationsProjectTop");
			menuItemCalculateElevationsProjectTop.Click += new EventHandler(menuItemCalculateElevationsProjectTop_Click);

			menuItemCalculateElevationsProjectBottom = new ToolStripMenuItem();
			menuItemCalculateElevationsProjectBottom.Name = "menuItemCalculateElevationsProjectBottom";
			menuItemCalculateElevationsProjectBottom.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateElevationsProjectBottom.Text = Localization.GetString("menuItemCalculateElevationsProjectBottom");
			menuItemCalculateElevationsProjectBottom.Click += new EventHandler(menuItemCalculateElevationsProjectBottom_Click);

			menuItemCalculateElevationsSharedTop = new ToolStripMenuItem();
			menuItemCalculateElevationsSharedTop.Name = "menuItemCalculateElevationsSharedTop";
			menuItemCalculateElevationsSharedTop.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateElevationsSharedTop.Text = Localization.GetString("menuItemCalculateElevationsSharedTop");
			menuItemCalculateElevationsSharedTop.Click += new EventHandler(menuItemCalculateElevationsSharedTop_Click);

			menuItemCalculateElevationsSharedBottom = new ToolStripMenuItem();
			menuItemCalculateElevationsSharedBottom.Name = "menuItemCalculateElevationsSharedBottom";
			menuItemCalculateElevationsSharedBottom.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateElevationsSharedBottom.Text = Localization.GetString("menuItemCalculateElevationsSharedBottom");
			menuItemCalculateElevationsSharedBottom.Click += new EventHandler(menuItemCalculateElevationsSharedBottom_Click);

			menuItemCalculateElevations = new ToolStripMenuItem();
			menuItemCalculateElevations.DropDownItems.AddRange(new ToolStripItem[] {
				this.menuItemCalculateElevationsSharedTop,
				this.menuItemCalculateElevationsSharedBottom,
				this.menuItemCalculateElevationsProjectTop,
				this.menuItemCalculateElevationsProjectBottom});
			menuItemCalculateElevations.Name = "menuItemCalculateElevations";
			menuItemCalculateElevations.Size = new System.Drawing.Size(203, 22);
			menuItemCalculateElevations.Text = Localization.GetString("menuItemCalculateElevations");

			this.GridContextMenu.Items.Insert(index, menuItemCalculateElevations);
		}

		
		// Show/Hide
		private void SetRecalculateSharedCoordinatesMenu(bool visible)
		{
			this.menuItemCalculateCoordinates.Visible = visible;
			this.menuItemCalculateCoordinatesSharedByStartPoint.Visible = visible;
			this.menuItemCalculateCoordinatesSharedByMiddlePoint.Visible = visible;
			this.menuItemCalculateCoordinatesSharedByEndPoint.Visible = visible;
			this.menuItemCalculateCoordinatesProjectByStartPoint.Visible = visible;
			this.menuItemCalculateCoordinatesProjectByMiddlePoint.Visible = visible;
			this.menuItemCalculateCoordinatesProjectByEndPoint.Visible = visible;
		}
		/// <summary>
		/// Sets the same visibility on the parent and on the four elevation children, with the same
		/// need for prior initialization.
		/// </summary>
		private void SetCalculateElevationsMenu(bool visible)
		{
			this.menuItemCalculateElevations.Visible = visible;
			this.menuItemCalculateElevationsProjectTop.Visible = visible;
			this.menuItemCalculateElevationsProjectBottom.Visible = visible;

			this.menuItemCalculateElevationsSharedTop.Visible = visible;
			this.menuItemCalculateElevationsSharedBottom.Visible = visible;
		}
		
		// ProjectTop
		private void menuItemCalculateElevationsProjectTop_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsProjectTop_ClickTask(sender, e));
		}
		private void menuItemCalculateElevationsProjectTop_ClickTask(object sender, EventArgs e)
		{
			// This ProjectTop entry passes the code "PT" to RecalculateElevations.
			RecalculateElevations("PT");
		}
						
		
		private void ReplaceFamilyType()
		{
			// A local transaction is opened only when the hosting form is modeless. In a modal
			// form, or if finding the form throws, it stays null, and the type changes are made
			// without a transaction of this method's own.
			Transaction transaction = null;
			try
			{
				try
				{
					Form editForm;
					try
					{
						editForm = _elementBrowser.FindForm();
						if (!editForm.Modal)
						{
							transaction = TransactionUtilities.Start(_document, editForm.Text);
						}
					}
					catch { /* Hide transaction if not */ }

					List<Element> elems = this._elementBrowser.GetSelectedElements();
					List<string> selectedColumnsNames = this._elementBrowser.GetSelectedColumnsNames();

					// Stops with no dialog when nothing is selected or when
					// CheckIfChangeTypeIsAvailable rejects the selection.
					if (elems.Count == 0) return;
					if (!CheckIfChangeTypeIsAvailable(elems)) return;

					Extentions.Forms.CategoryBrowserForm cbf = new Extentions.Forms.CategoryBrowserForm(null);
					cbf.ShowKeepOldDimensionsCheckBox(false);
					cbf.buttonEditFamilySetVisible(false);
					cbf.buttonCloseVisible(true);
					cbf.buttonOkVisible(true);
					// The type picker is set up from the first selected element's category, and
					// the whole selection is passed in with it.
					cbf.InitializeForTypeChange(this._commandData, elems[0].Category.Id, elems);
					cbf.Text = Localization.GetString("menuItemReplaceElement");

					// Work proceeds only if the user confirms with OK and the picker holds a
					// selected type id.
					if (cbf.ShowDialog() == DialogResult.OK && cbf.SelectedElementId != null)
					{

						List<ParameterInformation> parameters = null;
						bool changed = false;
						foreach (Element element in elems)
						{
							// The progress window opens on the first loop pass and is hidden again
							// after the loop.
							if (!Progress.IsShown) Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);

							// Dont do any thing if new element type ID is the same
							if (element.IsValidType(cbf.SelectedElementId)
								&& (element as DB.FamilyInstance).Symbol.Id != cbf.SelectedElementId)
							{
								// The values of the browser's selected columns are snapshotted
								// before ChangeTypeId and written back after it. For example, a
								// Mark column keeps its value across the type swap.
								parameters = SaveParameters(element as DB.FamilyInstance, selectedColumnsNames);
								element.ChangeTypeId(cbf.SelectedElementId);
								RestoreParameters(element as DB.FamilyInstance, parameters);
								changed = true;
							}
						}

						if (Progress.IsShown) Progress.Hide();
						if (changed)
						{
							// The commit happens only when at least one element changed. Otherwise
							// the transaction is still Started, and the finally block below rolls
							// it back.
							if (transaction != null) TransactionUtilities.Commit(transaction);
							_elementBrowser.RefreshDataLIGHT("", null, true, false);
							if (Progress.IsShown) Progress.Hide();
						}
						else
						{
							if (Progress.IsShown) Progress.Hide();
						}
					}
				}
				catch (Exception ex)
				{
					DebugUtilities.WriteLine(" ReplaceFamilyType()  ", ex);
				}
			}
			finally
			{
				// The rollback also covers exceptions thrown part-way through, which undoes any
				// type changes already made in this transaction.
				if (transaction != null && TransactionUtilities.GetStatus(transaction) == TransactionStatus.Started)
				{
					TransactionUtilities.RollBack(transaction);
				}
			}
		}

		/// <summary>
		/// Looks each column name up on the instance and keeps only the parameters that exist and
		/// are writable. The snapshot list follows the order of the column names, and an empty name
		/// list gives an empty result.
		/// </summary>
		private List<ParameterInformation> SaveParameters(FamilyInstance fi, List<string> neededParameters)
		{
			List<ParameterInformation> parameters = new List<ParameterInformation>();
			Parameter param = null;
			ParameterInformation pi = null;
			foreach (string paramName in neededParameters)
			{
				param = fi.get_Parameter(paramName);
				if (param != null && !param.IsReadOnly)
				{
					pi = new ParameterInformation(param);
					parameters.Add(pi);
				}
			}

			return parameters;
		}

		/// <summary>
		/// Writes each saved value back by parameter name. A failure on one parameter is ignored,
		/// so the rest are still restored.
		/// </summary>
		public void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
		{
			foreach (ParameterInformation pi in parameters)
			{
				try
				{
					pi.RestoreParameterByName(fi);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Filters the browser's selection down to Wall elements and returns an empty list when
		/// there are none.
		/// </summary>
		public List<Wall> GetSelectwedWalls()
		{
			List<Element> selectedElements = this._elementBrowser.GetSelectedElements();
			List<Wall> walls = new List<Wall>();
			foreach (Element element2 in selectedElements)
			{
				if (element2 is Wall)
				{
					Wall element = element2 as Wall;
					if (element != null)
					{
						walls.Add(element);
					}
				}
			}
			return walls;
		}

		public void menuItemAllowWallJoinsAtEnd_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemAllowWallJoinsAtEnd_ClickTask(sender, e));
		}
		/// <summary>
		/// For each selected wall, joins are allowed at both ends (end indices 0 and 1); elements
		/// that are not walls are skipped.
		/// </summary>
		public void menuItemAllowWallJoinsAtEnd_ClickTask(object sender, System.EventArgs e)
		{
			List<Element> selectedElements = this._elementBrowser.GetSelectedElements();
			foreach (Element element2 in selectedElements)
			{
				if (element2 is Wall)
				{
					WallUtils.AllowWallJoinAtEnd(element2 as Wall, 0);
					WallUtils.AllowWallJoinAtEnd(element2 as Wall, 1);
				}
			}
		}

		public void menuItemDisallowWallJoinsAtEnd_Click(object sender, System.EventArgs e)
		{
			TaskExecutor.ExecuteTaskModalOrModless(() => menuItemDisallowWallJoinsAtEnd_ClickTask(sender, e));
		}

		/// <summary>
		/// For each selected wall, joins are disallowed at both ends (end indices 0 and 1);
		/// elements that are not walls are skipped.
		/// </summary>
		public void menuItemDisallowWallJoinsAtEnd_ClickTask(object sender, System.EventArgs e)
		{
			List<Element> selectedElements = this._elementBrowser.GetSelectedElements();
			foreach (Element element2 in selectedElements)
			{
				if (element2 is Wall)
				{
					WallUtils.DisallowWallJoinAtEnd(element2 as Wall, 0);
					WallUtils.DisallowWallJoinAtEnd(element2 as Wall, 1);
				}
			}
		}

	}
}
