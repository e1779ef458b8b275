/*
 * Reads and drives the Revit selection by element UniqueId, running each change through the
 * IAsyncExecutor. It keeps its own list, selectedElements, which SelectOneMore, UnselectElement,
 * SelectMany and ClearSelection change and then push to Revit as a whole. While SelectionSuspended
 * is true, the select and unselect methods do nothing; ClearSelection and PickElements do not
 * check it. GetSelected reads Revit's current selection rather than the tracked list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.Revit.Core.Extentions;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitElementSelector : IElementSelector, ISimpleSelector
	{
		UIDocument activeDoc;
		/// <summary>
		/// Holds the ids last pushed to Revit by the tracked-list methods; SelectOne does not
		/// update it.
		/// </summary>
		List<ElementId> selectedElements;
        IAsyncExecutor executor;

        public bool SelectionSuspended { get; set; }
	

		public RevitElementSelector(UIDocument activeDoc, IAsyncExecutor executor)
        {
            this.executor = executor;
            this.activeDoc = activeDoc;
			selectedElements = new List<ElementId>();

		}

		//api
		public void ClearSelection()
		{
			executor.Run(() =>
			{
				// The tracked list is cleared, then pushed to Revit, so nothing stays selected.
				selectedElements.Clear();
				activeDoc.Selection.SetElementIds(selectedElements);
			});
		}

        public async Task<string[]> GetSelectedAsync()
        {
            return await executor.Run(() => 
            {
                return GetSelected();           
            });
        }

        public string[] GetSelected()
        {
            ICollection<ElementId> selectedIds = activeDoc.Selection.GetElementIds();
            List<Element> elements = new(selectedIds.Count);
            foreach (var id in selectedIds)
            {
                elements.Add(activeDoc.Document.GetElement(id));
            }

            return elements.Select(x => x.UniqueId).ToArray();
        }

        public void SelectOneMore(string guid)
		{
			if (!SelectionSuspended)
			{
				executor.Run(() =>
				{
					Element e = activeDoc.Document.GetElement(guid);
					// Appends to the tracked list and pushes the whole list, so earlier additions
					// stay selected.
					selectedElements.Add(e.Id);
					activeDoc.Selection.SetElementIds(selectedElements);
				});
			}
		}

        public void SelectMany(IEnumerable<string> guids)
        {
            if (!SelectionSuspended)
            {
                executor.Run(() =>
                {

                    // Distinct drops repeated guids before lookup, and the tracked list is
                    // replaced, not extended.
                    selectedElements = activeDoc.Document.GetElementIds(guids.Distinct()).ToList();
                    activeDoc.Selection.SetElementIds(selectedElements);
                });
            }
        }

        public void SelectOne(string guid)
		{
			if (!SelectionSuspended)
			{
				executor.Run(() =>
				{
					Element e = activeDoc.Document.GetElement(guid);
					// Selects only this element in Revit but leaves selectedElements as it was, so
					// a later SelectOneMore adds to the older tracked list.
					activeDoc.Selection.SetElementIds(new List<ElementId>() { e.Id });
				});
			}
		}

		public void UnselectElement(string guid)
		{
			if (!SelectionSuspended)
			{
				executor.Run(() =>
				{
					Element e = activeDoc.Document.GetElement(guid);
					selectedElements.Remove(e.Id);
					activeDoc.Selection.SetElementIds(selectedElements);
				});
			}
		}

        public async Task<string[]> PickElements()
        {
            return await executor.Run(() =>
            {
                return CustomPicker();
            });
        }

        private string[] RevitPicker()
        {
            return activeDoc.Selection.PickObjects(ObjectType.Element)
                    .Select(x => activeDoc.Document.GetElement(x.ElementId).UniqueId)
                    .ToArray();
        }

        private string[] CustomPicker()
        {
            List<string> result = new List<string>(5);

            try
            {
                // Picks one element per pass and hides it temporarily so it leaves the view. The
                // loop ends only when the user cancels, which Revit signals with
                // OperationCanceledException.
                while (true)
                {
                    //hide element temp

                    //get guid
                    Reference r = activeDoc.Selection.PickObject(ObjectType.Element);
                    Element e = activeDoc.Document.GetElement(r.ElementId);
                    activeDoc.ActiveView.HideElementTemporary(r.ElementId);
                    result.Add(e.UniqueId);

                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Turning off temporary hide/isolate brings back the picked elements, and also any
                // temporary hide that was active before picking.
                activeDoc.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                return result.ToArray();
            }

        }

        public Task Select(string[] guids)
        {
            return executor.Run(() =>
            {
                // SelectMany queues its own executor run and checks SelectionSuspended itself.
                SelectMany(guids);
            });
        }
    }
}
