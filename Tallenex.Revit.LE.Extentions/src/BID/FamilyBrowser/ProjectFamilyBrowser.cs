/*
 * Opens the category browser for the project's families, with the categories of the current
 * selection passed in as the preselection, and shows it again after each drag-and-drop placement.
 * As long as the dialog closes with exit code "DragDrop" and a chosen symbol, the caller's
 * transaction is committed if started, Revit prompts the user to place that symbol, and a
 * transaction left committed is started again, also when placement throws. Any other way of
 * closing ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.BID.FamilyBrowser
{
    using Common;
    using Tallenex.Mui;
    using Extentions.Forms;

    public class ProjectFamilyBrowser
    {
		public static void ShowProjectFamilyBrowser(ExternalCommandData commandData, Transaction currentTransaction)
		{
			CategoryBrowserForm form = new CategoryBrowserForm(currentTransaction);
			form.EnableDragDropWithSymbolPlace = true;
			form.ShowKeepOldDimensionsCheckBox(false);
			form.buttonEditFamilySetVisible(true);
			form.buttonCloseVisible(true);
			form.buttonOkVisible(false);
			// The progress window covers category collection and form initialization and is hidden
			// before the dialog opens.
			Gui.Forms.Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
			Gui.Forms.Progress.SetComment(Localization.GetString("globalCaptionProceedingData"));
			HashSet<ElementId> categoriesId = new HashSet<ElementId>();

			// Stays null when nothing is selected, and is passed on to FillCategories in that
			// form.
			HashSet<BuiltInCategory> elementsCategories = null;
			if (commandData != null)
			{
				if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
				{
					elementsCategories = new HashSet<BuiltInCategory>(); 
					foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
					{
						if (element != null)
						{
							if (element.Category != null)
							{
								if (element.Category.Id != null)
								{
									// An exception at this step is swallowed, and the element is
									// then left out of the preselection.
									try
									{
										BuiltInCategory catId = (BuiltInCategory)element.Category.Id.IntegerValue;
										if (!elementsCategories.Contains(catId))
										{
											elementsCategories.Add(catId);
										}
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

			CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref categoriesId, elementsCategories, null);
			form.Initialize(commandData, categoriesId);
			Gui.Forms.Progress.Hide();
			form.Text = Localization.GetString("formProjectFamilyBrowser");
			while (true)
			{
				form.ShowDialog();
				// Closing without a drag-drop request, or without a chosen symbol, ends the
				// browser.
				if (String.IsNullOrEmpty(form.exitCode) || !form.exitCode.Equals("DragDrop") || form.selectedFamilySymbolForDrag == null)
				{
					break;
				}
				try
				{
					if (currentTransaction != null)
					{
						// Family placement runs outside the caller's transaction, so one that is
						// still open is committed first.
						if (currentTransaction.GetStatus() == TransactionStatus.Started)
						{
							currentTransaction.Commit();
						}
					}
					commandData.Application.ActiveUIDocument.PromptForFamilyInstancePlacement(form.selectedFamilySymbolForDrag);
					// The caller's transaction is reopened so that the caller still holds a
					// started transaction when the browser finally closes.
					if (currentTransaction.GetStatus() == TransactionStatus.Committed)
					{
						currentTransaction.Start();
					}
				}
				catch
				{
					// If placement throws, the transaction is restarted here so that it is not
					// left committed.
					if (currentTransaction != null && currentTransaction.GetStatus() == TransactionStatus.Committed)
					{
						currentTransaction.Start();
					}
				}
			}
		}
	}

}
