/*
 * Builds the parameter-column headers available for a set of Revit elements. For each element it
 * resolves related elements by location (the instance, its type, GetHost's result and that
 * element's type) and turns every parameter on them into a shared or built-in header. It then
 * appends fixed identity columns and one calculated header per ParametersConstants.All key, and
 * collapses duplicates by UniqueId. The three-argument constructor does this up front for the
 * provider's categories and caches the result in AllParamHeaders, which AsyncParameterHeaders
 * later returns.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.MELVOTOR.ElementUtils;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Tallenex.MELVOTOR.Revit.Core.ParamHeaders;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MUI = Tallenex.Mui;


namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitQuickParameterExtractor
		: IParameterExtractor
	{
		private readonly Document doc;
		private IAsyncExecutor exe;
		private IEnumerable<CategoryModel> selectedCategories;
		private readonly IFilteredCategoryProvider categoryProvider;

		public Dictionary<string, IParamHeader> AllParamHeaders => allParamHeaders;
		/// <summary>
		/// Keyed by UniqueId; stays empty when the two-argument constructor is used.
		/// </summary>
		private Dictionary<string, IParamHeader> allParamHeaders = new Dictionary<string, IParamHeader>(50);

		public RevitQuickParameterExtractor(Document doc, IAsyncExecutor exe, IFilteredCategoryProvider categoryProvider)
		{
			this.exe = exe;
			this.doc = doc;
			this.categoryProvider = categoryProvider;
			// GetAllParams collapses duplicate UniqueIds before this point, which matters because
			// Add throws on an existing key.
			GetAllParams(categoryProvider.GetFilterCategories()).ToList().ForEach(x => allParamHeaders.Add(x.UniqueId, x));

		}

		public RevitQuickParameterExtractor(Document doc, IAsyncExecutor exe)
		{
			this.exe = exe;
			this.doc = doc;
		}

		/// <summary>
		/// The guids argument is not read. The cached headers are returned as they stand, which is
		/// an empty array after the two-argument constructor.
		/// </summary>
		public async Task<IParamHeader[]> AsyncParameterHeaders(string[] guids)
		{

			return await Task.Run(() =>
			{
				return allParamHeaders.Values.ToArray();
			});
		}

		public IParamHeader[] ParameterHeaders(string[] guids)

		{
			// The comparer makes the set keep one header per UniqueId, whichever arrives first.
			var allParams = new HashSet<IParamHeader>(new ParamHeaderComparer());
			// Elements are thinned to one per category, so parameters present only on other
			// elements of that category are not listed.
			foreach (var element in guids.Select(x => doc.GetElement(x)).DistinctByExt(x => x.Category))
			{
				foreach (var item in GetAllParams(element))
				{
					allParams.Add(item);
				}
			}

			foreach (var item in ListCalculatedParamHeaders())
			{
				allParams.Add(item);
			}
			return allParams.ToArray();
		}

		public IEnumerable<IParamHeader> ParameterHeaders(string[] guids, List<ParamLocation> parameLocations)
		{
			return CollectParamHeadersByLocations(guids, parameLocations).DistinctByExt(x => x, new ParamHeaderComparer());
		}

		private IEnumerable<IParamHeader> CollectParamHeadersByLocations(string[] guids, List<ParamLocation> parameLocations)
		{
			// Null or empty guids and a null or empty location list all yield nothing; ids that
			// resolve to no element are skipped.
			if (guids != null && guids.Length > 0 && parameLocations != null)
			{
				if (parameLocations.Count == 0) yield break;

				// Headers come out location first, then element, so all Instance headers precede
				// the ElementType ones when both locations are requested.
				foreach (var loc in parameLocations)
				{
					foreach (var item in guids)
					{
						var element = doc.GetElement(item);
						if (element is not null)
							foreach (var par in GetParamsByLocation(element, loc))
							{
								yield return par;
							}
					}
				}
			}

		}

		public async Task<IParamHeader[]> GetHeadersByCategory(CategoryModel[] categories)
		{
			return await exe.Run(() => GetAllParams(categories));
		}

		private IParamHeader[] GetAllParams(CategoryModel[] categories)
		{
			var collector = new List<IParamHeader>(300);
			// Calculated headers go first. Each category then contributes only its first element
			// id; a category with no ids gives a null from FirstOrDefault, which the string
			// overload turns into nothing.
			collector.AddRange(ListCalculatedParamHeaders());
			foreach (var cGroup in categories)
				collector.AddRange(GetAllParams(cGroup.ElementGuids.FirstOrDefault()));
			return collector.DistinctByExt(x => x.UniqueId).ToArray();
		}

		private IEnumerable<IParamHeader> GetAllParams(string guid)
		{
			if (string.IsNullOrWhiteSpace(guid))
				return new IParamHeader[] { };
			var instElement = doc.GetElement(guid);
			return GetAllParams(instElement);
		}

		private IEnumerable<IParamHeader> GetAllParams(Element instElement)
		{
			if (instElement is null)
				return new IParamHeader[] { };

			// These identity columns are rebuilt on every call, but their UniqueIds are fixed (for
			// example "Element Id_Instance_Identity"), so de-duplication keeps one of each.
			var elementId = new DynamiclyCalulatedHeader("Element Id", ParamLocation.Instance, "Identity",
				s => new ConstantParameterModel(doc.GetElement(s).Id.ToString()));

			var uniqueId = new DynamiclyCalulatedHeader("UniqueId", ParamLocation.Instance, "Identity",
				s => new ConstantParameterModel(doc.GetElement(s).UniqueId));

			var exportId = new DynamiclyCalulatedHeader("RevitExportId", ParamLocation.Instance, "Identity",
				s => new ConstantParameterModel(ExportUtils.GetExportId(doc, doc.GetElement(s).Id).ToString()));

			var res = new List<IParamHeader>() { elementId, exportId, uniqueId };
			var instanceParams = GetParamsByLocation(instElement, ParamLocation.Instance);
			var typeParams = GetParamsByLocation(instElement, ParamLocation.ElementType);
			var hostParams = GetParamsByLocation(instElement, ParamLocation.Host);
			var hostTypeParams = GetParamsByLocation(instElement, ParamLocation.HostType);

			// Element parameters come first in location order and the identity columns last. The
			// Assembly location is not collected here.
			return instanceParams
				.Concat(typeParams)
				.Concat(hostParams)
				.Concat(hostTypeParams)
				.Concat(res);
		}

		private Element GetElementByLocation(Element Instance, ParamLocation location)
		{
			switch (location)
			{
				case ParamLocation.Instance:
					return Instance;
				case ParamLocation.ElementType:
					var typeId = Instance.GetTypeId();

					if (typeId is null)

						return null;

					return doc.GetElement(typeId);
				case ParamLocation.Host:
					return CalculatedParams.GetHost(Instance);
				case ParamLocation.HostType:
					var host = CalculatedParams.GetHost(Instance);
					if (host is null) return null;
					return doc.GetElement(host.GetTypeId());
				case ParamLocation.Assembly:
					return CalculatedParams.GetAssembly(Instance);
				default:
					// Any location not handled above, such as Calculated, throws here;
					// GetParamsByLocation logs the error and rethrows it.
					throw new System.NotSupportedException(string.Format(MUI.Localization.GetString("messageNotSupportedElementLocation", "Not supported Element Location {0}"), location));
			}
		}

		private IEnumerable<IParamHeader> GetParamsByLocation(Element instance, ParamLocation location)
		{
			try
			{
				// This call runs as soon as the method is called, so an unsupported location
				// throws inside the try. A missing type or host gives an empty list.
				var be = GetElementByLocation(instance, location);
				if (be == null) return new List<IParamHeader>(0);
				return BuildParamHeaders(be.Parameters, location);
			}
			catch (System.NotSupportedException ex)
			{
				Trace.TraceError(ex.Message);
				throw;
			}
		}

		private IEnumerable<IParamHeader> BuildParamHeaders(ParameterSet set, ParamLocation location)
		{
			foreach (Parameter par in set)

			{
				// The parameter's element id is cast straight to BuiltInParameter; built-in
				// parameters carry the negative ids that match members of that enum.
				var id = (BuiltInParameter)par.Id.IntOrLong();
				var group = LabelUtils.GetLabelForGroup(par.Definition.GetGroupTypeId());
				var name = Name(par, id);
				IParamHeader header;
				var units = string.Empty;
				// Only Double parameters get a unit spec id; other storage types keep an empty
				// string.
				if (par.StorageType == StorageType.Double)
					units = ParameterUtilsAc.GetParameterTypeForgeId(par.Definition).TypeId;
				var readOnly = par.IsReadOnly;
				// Element-id parameters are marked read-only regardless of what Revit reports.
				if (par.StorageType == StorageType.ElementId)
					readOnly = true;
				// Shared parameters are identified by their GUID, and all others by the built-in
				// id.
				if (par.IsShared)
					header = new RevitSharedParamHeader(doc, exe, location, group, name, par.GUID, readOnly, units, par.StorageType.ToString());
				else
					header = new RevitBuiltInParamHeader(doc, exe, location, group, name, id, readOnly, units, par.StorageType.ToString());

				yield return header;
			}
		}

		private IEnumerable<IParamHeader> ListCalculatedParamHeaders()
		{
			foreach (var item in ParametersConstants.All.Keys)
			{
				yield return new CalculetedParamHeader(doc, exe, item);
			}
		}

		/// <summary>
		/// Built-in parameters are named by their localized Revit label, and all others by their
		/// definition name.
		/// </summary>
		private string Name(Parameter p, BuiltInParameter id)
		{
			string dName=string.Empty;
			var internalDef = p.Definition as InternalDefinition;
			if (internalDef != null && internalDef.BuiltInParameter != BuiltInParameter.INVALID)
			{
				// Get Label from internal parameters
				dName = LabelUtils.GetLabelFor(id);
			}
			else
			{
				//internal as name
				dName = p.Definition.Name;
			}
			return dName;
		}
	}
}
