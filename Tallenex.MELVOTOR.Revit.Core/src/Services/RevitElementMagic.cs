/*
 * Hides, unhides, isolates and reports the visibility of elements in the active view, given their
 * UniqueId strings. Each public method hands its work to the IAsyncExecutor. Inside that work,
 * every guid passes through GetElementId, which turns it into a list of element ids and swaps an
 * assembly instance for its lowest-level subcomponents. Guids that do not resolve give null, which
 * the hide and unhide helpers skip and the bulk methods replace with an empty list. Temporary hide
 * and isolate modes set here stay on the view until ResetTempView turns them off.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using System.Collections.Generic;
using System.Linq;

using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitElementMagic : IElementMagic, IDisposable
    {

        private readonly UIDocument uiDoc;
        /// <summary>
        /// Runs every Revit call of this class, and Dispose disposes it only when it is the Revit
        /// idling executor.
        /// </summary>
        private IAsyncExecutor exe;

        //ctor
        public RevitElementMagic(UIDocument uiDocument, IAsyncExecutor exe)
        {
            this.exe = exe;
            uiDoc = uiDocument;
        }

        //API
        public void UnhideElement(string guid)
        {
            // The executor task is not awaited, so this method returns before the element is
            // unhidden, and any exception in the task does not reach the caller.
            exe.Run(() =>
            {
                List<ElementId>? listToUnhide = GetElementId(guid);
                UnhideElements(listToUnhide);
            }).ConfigureAwait(false);
        }

		public async Task ShowElements(string[] guidList)
        {
            await exe.Run(() =>
            {
                // Each guid is resolved and unhidden in its own call, so a guid that fails to
                // resolve does not stop the rest.
                foreach (string g in guidList)
                {
                    List<ElementId>? listToUnhide = GetElementId(g);
                    UnhideElements(listToUnhide);
                }
            }).ConfigureAwait(false);
        }

        private void UnhideElements(List<ElementId>? listToUnhide)
        {
            // Null means the guid did not resolve, and an empty list has nothing to unhide, so
            // both return before the view is touched.
            if(listToUnhide is null || listToUnhide.Count == 0) { return; }
            try
            {
				// Only InvalidOperationException is caught here, so any other exception propagates
				// out of the executor task.
				ElementUtils.ViewUtils.UnHideElements(uiDoc.ActiveView, listToUnhide);
			}
            catch (InvalidOperationException ex)
            {

				Console.WriteLine("Failed to unhide list of elements {0}", ex.Message);
			}
		}

        public async Task HideElements(string[] guidList)
        {
            await exe.Run(() =>
            {
                foreach (string g in guidList)
                {
                    List<ElementId>? listToUnhide = GetElementId(g);
                    HideElements(listToUnhide);
                }
            }).ConfigureAwait(false);
        }

        public async Task IsolateElements(string[] guids)
        {
            await exe.Run(() =>
            {
                // Unresolved guids add nothing: for two guids where one names an assembly of three
                // parts and the other is unknown, only those three ids are isolated.
                ElementId[] elemIds = guids.SelectMany(x => GetElementId(x) ?? new List<ElementId>()).ToArray();
                uiDoc.Document.ActiveView.IsolateElementsTemporary(elemIds);
                // Redraws the view so the isolation shows at once.
                uiDoc.RefreshActiveView();
            }).ConfigureAwait(false);
        }

		private void HideElements(List<ElementId>? listToUnhide)
        {
            try
            {
                if (listToUnhide is null)
                {
                    return;
                }
                if(listToUnhide.Count == 0){
                    return;
                }
				// This is a permanent view hide, unlike HideElementsTemporarel, and every
				// exception is logged and swallowed.
				uiDoc.Document.ActiveView.HideElements(listToUnhide);
			}
            catch (Exception e)
            {

				Console.WriteLine("Failed to hide list of elements", e);
			}

                
		}

		public void UnhideElement(Element element)
        {
            exe.Run(() =>
            {
                try
                {
                    // The ArgumentNullException is caught below, so a null element only logs a
                    // message.
                    if (element is null)
                        throw new ArgumentNullException();

                    List<ElementId>? listToUnhide = GetElementId(element);
                    // Only null is filtered here, and an empty list is passed on to the view call.
                    if (listToUnhide is null)
                    {
                        return;
                    }

                    uiDoc.Document.ActiveView.UnhideElements(listToUnhide);
                }
                catch (Exception ex)
                {

                    Console.WriteLine("Failed to unhide element", ex);
                }

            }).ConfigureAwait(false);
        }
        public async Task HideElement(string guid)
        {
            await exe.Run(() =>
            {
                List<ElementId>? listToUnhide = GetElementId(guid);
                HideElements(listToUnhide);
            }).ConfigureAwait(false);
        }
        //UTILTIES
        private List<ElementId>? GetElementId(string guid)
        {
            // GetElement with a string looks the element up by UniqueId. An unknown guid gives
            // null, which the overload below turns into a logged ArgumentNullException and a null
            // result.
            Element revitElent = uiDoc.Document.GetElement(guid);
            return GetElementId(revitElent);
        }

		private List<ElementId>? GetElementId(Element revitElement)
        {
            try
            {
                if (revitElement is null)
                    throw new ArgumentNullException();

                List<ElementId> result = new List<ElementId>();

                // An assembly instance is replaced by its lowest-level subcomponents, and the
                // assembly's own id is not added. For an assembly of four leaf parts, the result
                // holds those four ids.
                if (revitElement is AssemblyInstance)
                {
					AssemblyInstance instance = uiDoc.Document.GetElement(revitElement.UniqueId) as AssemblyInstance;
					List<Element> subconpomnents = new List<Element>();
					// The helper fills subconpomnents through the ref argument.
					ElementUtils.AssemblyUtils.GetAllLowestLevelSubcomonents(instance, ref subconpomnents);
                    result.AddRange(subconpomnents.Select(element => element.Id));
				}
                else
                {
                    result.Add(revitElement.Id);
                }

                return result;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to Get Element Id", ex);
                return null;
            }

        }

        /// <summary>
        /// Applies the same assembly expansion to each element of a list. An exception on any
        /// element discards the whole result and returns null.
        /// </summary>
        private List<ElementId>? GetElementId(List<Element> listOfRevitElements)
        {
            try
            {
                if (listOfRevitElements is null)
                    throw new ArgumentNullException();

                List<ElementId> result = new List<ElementId>();

                foreach (var revitElement in listOfRevitElements)
                {
					if (revitElement is AssemblyInstance)
					{
						AssemblyInstance instance = uiDoc.Document.GetElement(revitElement.UniqueId) as AssemblyInstance;
						List<Element> subconpomnents = new List<Element>();
						ElementUtils.AssemblyUtils.GetAllLowestLevelSubcomonents(instance, ref subconpomnents);
						result.AddRange(subconpomnents.Select(element => element.Id));
					}
					else
					{
						result.Add(revitElement.Id);
					}
				}

                return result;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to Get Elements Id", ex);
                return null;
            }
        }

		public async Task HideElementsTemporarel(string[] guids)
		{
			await exe.Run(() =>
			{
				ElementId[] elemIds = guids.SelectMany(x => GetElementId(x) ?? new List<ElementId>()).ToArray();
				// Temporary hide, which ResetTempView undoes.
				uiDoc.ActiveView.HideElementsTemporary(elemIds);
			}).ConfigureAwait(false);
		}

		public async Task<Dictionary<string, bool>> GetElementVisibility(string[] guids)
		{
			return await exe.Run(() =>
			{
				// Keys are the UniqueIds of the resolved ids, so an assembly guid yields entries
				// for its subcomponents rather than for itself, and values are IsHidden for the
				// active view. A guid given twice produces the same key twice, which ToDictionary
				// rejects with an exception.
				return guids.SelectMany(x => GetElementId(x) ?? new List<ElementId>()).Select(uiDoc.Document.GetElement).Select(x => new { guid = x.UniqueId, visible = x.IsHidden(uiDoc.ActiveView) }).ToDictionary(x => x.guid, y => y.visible);
			}).ConfigureAwait(false);
		}

		public async Task ResetTempView()
		{
			await exe.Run(() =>
			{
				// Temporary hide/isolate is switched off only when it is active, so calling this
				// on a plain view does nothing.
				if (uiDoc.ActiveView.IsTemporaryHideIsolateActive())
					uiDoc.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
			}).ConfigureAwait(false);

		}


		public void Dispose()
		{
			// Other executor types are left undisposed here.
			if (this.exe is Executors.Executors.RevitIdlingAsyncEventExecutor)
				(this.exe as Executors.Executors.RevitIdlingAsyncEventExecutor).Dispose();
		}
	}
}
