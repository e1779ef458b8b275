/*
 * Builds element models for the UniqueIds or numeric ids it is given, one model per input in input
 * order, each built against the document and the table headers passed to the constructor. The
 * async methods run the same GetItems work through the executor and await it.
 */
using Autodesk.Revit.DB;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitElementModelFactory : IElementModelFactory
	{
		Document doc;
        IAsyncExecutor executor;
        ITableHeaders _headers;

		public RevitElementModelFactory(Document doc, IAsyncExecutor executor, ITableHeaders Params)
		{
            this.executor = executor;
			this.doc = doc;
            this._headers = Params;
		}

		public List<IElementModel> GetItems(string[] elementGuids)
		{
			List<IElementModel> result = new(elementGuids.Length);
			for (int i = 0; i < elementGuids.Length; i++)
			{

				IElementModel m;

                // An unresolved guid becomes a MissingElementModel, so the result has one entry
                // per guid and positions line up with the input.
                if (doc.GetElement(elementGuids[i]) == null)
                {
                    m = new MissingElementModel();
                }
                else
                {
                    m = new RevitElementModel(elementGuids[i], doc,_headers);
                }
                
				result.Add(m);
			}

			return result;
		}

		public List<IElementModel> GetItems(long[] elementIds)
		{
			List<IElementModel> result = new(elementIds.Length);
			for (int i = 0; i < elementIds.Length; i++)
			{
				// This path has no placeholder: each id must resolve, because UniqueId is read
				// straight from the looked-up element.
				RevitElementModel m = new(doc.GetElement(ElementIdWrapper.Create(elementIds[i])).UniqueId, doc, _headers);
				result.Add(m);
			}

			return result;
		}


        public async Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids)
        {
            return await executor.Run(() =>
               {
                   return GetItems(elementGuids);
               });
        }

        public async Task<List<IElementModel>> GetElementModelsAsync(long[] elementIds)
        {
            return await executor.Run(() =>
               {
                   return GetItems(elementIds);
               });
        }
    }
}
