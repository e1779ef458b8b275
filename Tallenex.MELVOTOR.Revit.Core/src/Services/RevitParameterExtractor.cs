/*
 * Builds parameter headers for the Revit elements named by unique-id strings. The constructor
 * fills AllParamHeaders with a calculated header for each key of ParametersConstants.All and with
 * the entries from GetTypeParmeterList. ParameterHeaders samples one element per category, reads
 * its type parameters and then its instance parameters, and gathers the headers in a dictionary
 * keyed by UniqueId. Every header receives the document and the executor.
 */
using Autodesk.Revit.DB;
using RaldaLia.Pelvodor.Utilities.Extensions;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.Revit.Core.ParamHeaders;
using RaldaLia.ElementUtils;
using System.Collections;
using RaldaLia.CollectionExtensions;
using RaldaLia.ModelExporter.HardCore.Constants;

namespace RaldaLia.Revit.Core.Services
{

    [Obsolete("Use RevitQuickParameterExtractor")]
    public partial class RevitParameterExtractor : IParameterExtractor
    {
        private readonly Document doc;
        private IAsyncExecutor exe;

        private Dictionary<string, IParamHeader> allParamHeaders;
        public Dictionary<string, IParamHeader> AllParamHeaders
        {
            get => allParamHeaders;
        }
        [Obsolete("Use RevitQuickParameterExtractor")]
        public RevitParameterExtractor(Document doc, IAsyncExecutor exe)
        {
            this.exe = exe;
            this.doc = doc;

            // The 50 is only an initial capacity.
            allParamHeaders = new Dictionary<string, IParamHeader>(50);

            // Dictionary.Add throws on a repeated key, so calculated and type-list headers must
            // not share a UniqueId.
            ListCalculatedParamHeaders().ToList().ForEach(x => allParamHeaders.Add(x.UniqueId, x));
            GetTypeParmeterList().ForEach(x => allParamHeaders.Add(x.UniqueId, x));
        }

        public async Task<IParamHeader[]> AsyncParameterHeaders(string[] guids)
        {
            return await exe.Run(() => ParameterHeaders(guids));
        }

       

        public IParamHeader[] ParameterHeaders(string[] guids)
        {

            // A new dictionary is built on each call, so no headers are kept between calls.
            Dictionary<string, IParamHeader> cash = new Dictionary<string, IParamHeader>(100);


            // Keeps only the first element per category, so a parameter present only on later
            // elements of the same category is never read. A guid that resolves to no element,
            // or an element without a category, is skipped.
            var elements = guids.Select(guid => doc.GetElement(guid)).
                Where(x => x?.Category != null).
                DistinctByExt(x => x.Category.Id.IntOrLong());

            foreach (var element in elements)
            {
                // The type is read before the instance, so type-level headers enter the dictionary
                // first. An element whose type id resolves to nothing contributes instance headers
                // only.
                var elementType = doc.GetElement(element.GetTypeId());
                if (elementType != null)
                    ExtractParamHeaders(elementType, ParamLocation.Type, cash);
                ExtractParamHeaders(element, ParamLocation.Instance, cash);
            }

            return cash.Values.ToArray();
        }

        private void ExtractParamHeaders(Element element, ParamLocation location, Dictionary<string, IParamHeader> cash)
        {
            foreach (Parameter parameter in element.Parameters)
            {
                // The cast has meaning only for built-in parameters. GetName uses it only when the
                // definition reports a valid BuiltInParameter.
                var id = (BuiltInParameter)parameter.Id.IntOrLong();
                var groupName = LabelUtils.GetLabelForGroup(parameter.Definition.GetGroupTypeId());
                var name = GetName(parameter, id);

                IParamHeader header;

                // Shared parameters are identified by GUID and other parameters by built-in id.
                // Both are treated as read-only when Revit marks them read-only or not
                // user-modifiable.
                if (parameter.IsShared)
                {                  
                    header = new RevitSharedParamHeader(doc, exe, location, groupName, name,
                        parameter.GUID, parameter.IsReadOnly || !parameter.UserModifiable,
                        parameter.Definition.GetParameterTypeForgeId().TypeId,
                        parameter.StorageType.ToString());
                }
                else
                {
                    header = new RevitBuiltInParamHeader(doc, exe, location, groupName, name,
                        id, parameter.IsReadOnly || !parameter.UserModifiable,
                        parameter.Definition.GetParameterTypeForgeId().TypeId,
                        parameter.StorageType.ToString());
                }

                // Duplicates are screened by the header types' own equality through a linear scan
                // of the values. Add still needs the UniqueId to be new.
                if (!cash.Values.Contains(header))
                    cash.Add(header.UniqueId, header);
            }
        }

        /// <summary>
        /// An InternalDefinition with a real BuiltInParameter takes Revit's localized label.
        /// INVALID, as on project parameters, falls back to the definition name, and so do
        /// non-internal definitions.
        /// </summary>
        private string GetName(Parameter p, BuiltInParameter id)
        {
            string name = string.Empty;

            if (p.Definition is InternalDefinition def)
            {
                if (def.BuiltInParameter == BuiltInParameter.INVALID)
                {
                    name = p.Definition.Name;
                }
                else
                {
                    name = LabelUtils.GetLabelFor(id);
                }
            }
            else
            {
                name = p.Definition.Name;
            }

            return name;
        }

        /// <summary>
        /// Headers are produced lazily, one for each key, when the constructor enumerates this
        /// sequence.
        /// </summary>
        private IEnumerable<IParamHeader> ListCalculatedParamHeaders()
        {
            foreach (var item in ParametersConstants.All.Keys)
            {
                yield return new CalculetedParamHeader(doc, exe, item);
            }
        }

        public Task<IParamHeader[]> GetHeadersByCategory(CategoryModel[] categories)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IParamHeader> ParameterHeaders(string[] guids, List<ParamLocation> parameLocations)
        {
            throw new NotImplementedException();
        }
    }

}
