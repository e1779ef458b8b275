/*
 * Turns Revit elements, looked up by UniqueId in the held document, into ElementDto records and
 * bundles them with one CategoryDto per distinct category in a ModelSyncDto. GetImportData reads
 * every given id as a Create while showing a progress window and checking for cancellation between
 * elements; GetSyncData reads a delta map in which each id carries its own action. For Create,
 * GetElementDto gathers parameters from the fixed ParametersConstants.All map plus, for
 * framing-like categories, the shared wood-framing parameters. Values pass through GetValue, which
 * converts length, area and volume doubles to millimetre-based units. GetSyncDataAsync runs
 * GetImportData through the injected executor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Localization = Tallenex.Mui.Localization;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.ElementUtils;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.UserInterface;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;
using Tallenex.MELVOTOR.Revit.Core.Extentions;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using StorageType = Autodesk.Revit.DB.StorageType;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
    public class RevitDtoExtractor:IDtoExtractor
    {
        public event EventHandler<ProgressEventArgs> Progress;
        /// <summary>
        /// Source of every element lookup; ids passed to the read methods must be UniqueIds from
        /// this document.
        /// </summary>
        private Document document;
        /// <summary>
        /// Runs GetImportData on behalf of GetSyncDataAsync.
        /// </summary>
        IAsyncExecutor exe;

        public RevitDtoExtractor(Document document, IAsyncExecutor exe)
        {
            this.document = document;
            this.exe = exe;
        }

        /// <summary>
        /// The element must be non-null, because its UniqueId is read before the action is
        /// examined.
        /// </summary>
        public ElementDto GetElementDto(Element element, SyncAction action)
        {
            ElementDto dto = new ElementDto()
            {
                UniqueId = element.UniqueId,
                Action = action,
            };
            switch (action)
            {
                case SyncAction.Create:
                    // Materialised into a list so the wood-framing entries can be appended after
                    // the fixed-map entries.
                    dto.Parameters = GetParameters(element).ToList();
                    dto.Parameters.AddRange(GetWoodFramingParams(element));
                    // Enum.GetName returns null when the category id matches no BuiltInCategory
                    // member.
                    dto.Category = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong());
                    break;
                case SyncAction.Delete:
                    break;
                default:
                    // Only Create and Delete are supported; any other action stops the whole read.
                    throw new InvalidOperationException("Wtf Action");
            }

            return dto;
        }

        private IEnumerable<ParameterSyncDto> GetWoodFramingParams(Element element)
        {
            // Only these five categories get wood-framing parameters; all other elements add
            // nothing here.
            if (element.IsElementOfCategory(BuiltInCategory.OST_StructuralFraming)||
                element.IsElementOfCategory(BuiltInCategory.OST_Assemblies)||
                element.IsElementOfCategory(BuiltInCategory.OST_Parts)||
                element.IsElementOfCategory(BuiltInCategory.OST_StructConnections)||
                element.IsElementOfCategory( BuiltInCategory.OST_StructuralTruss))
            { 
                // Keeps shared parameters that hold a value and whose definition name is a
                // WoodFaraming key, and renames each one to the mapped value. The sequence is lazy
                // and runs when AddRange enumerates it.
                return element.GetInstanceAndTypeParameters()
                    .Where(x => x.IsShared && x.HasValue && ParametersConstants.WoodFaraming.Keys.Contains(x.Definition.Name))
                    .Select(x => new ParameterSyncDto()
                    {
                        Name = ParametersConstants.WoodFaraming[x.Definition.Name],
                        Value = GetValue(x)
                    });
            }

            return Enumerable.Empty<ParameterSyncDto>();
        }
        
        /// <summary>
        /// Produces one entry per key of ParametersConstants.All, named by the mapped value, and
        /// drops the entries whose value is null. An empty string from GetValue is kept.
        /// </summary>
        private IEnumerable<ParameterSyncDto> GetParameters( Element e)
        {
            return ParametersConstants.All.Keys
                .Select(parameter => new ParameterSyncDto()
                {
                    Name = ParametersConstants.All[parameter],
                    Value = GetParameterValue(e, parameter)
                }).Where(x => x.Value != null);
        }

        private object GetParameterValue(Element element, string parameterName)
        {
            // The instance or type parameter takes priority, and the calculated lookup runs only
            // when that returns null.
            object parameter = element.GetParameter_InstanceOrType(parameterName);
            if (parameter == null)
            {
                parameter  = element.GetCalculatedParameter(parameterName, false);
            }

            // An element result is reported by its Name rather than as a parameter value.
            if (parameter is Element)
            {
                return ((Element)parameter).Name;
            }

            if (parameter is Parameter)
            {
                return GetValue(parameter as Parameter);
            }

            // Anything that is neither an Element nor a Parameter, including null, yields null,
            // which GetParameters filters out.
            return null;
        }

        /// <summary>
        /// The result is a string for integer, string and other storage types, and a double for
        /// double storage. For example, an integer 3 becomes "3", and an ElementId parameter
        /// without a value becomes "".
        /// </summary>
        private object GetValue(Parameter parameter)
        {
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return parameter.AsInteger().ToString();
                case StorageType.Double:
                    return GetValueConvertedToMilimeters(parameter);
                case StorageType.String:
                    // AsString can return null here, and in that case GetParameters drops the
                    // entry.
                    return parameter.AsString();
                default:
                    if (parameter.HasValue)
                    {
                        return parameter.AsValueString();
                    }
                    else
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Chooses the target unit from the parameter's spec id. Length-like specs become
        /// millimetres, area specs become square millimetres, and volume-like specs become cubic
        /// millimetres. Any other spec, such as an angle, returns the raw API double unchanged.
        /// SectionProperty is in the length group and SectionModulus is in the volume group.
        /// </summary>
        private double GetValueConvertedToMilimeters(Parameter parameter)
        {
            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Length||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.CrackWidth||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.WireDiameter||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.CableTraySize||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ConduitSize||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctSize||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipingRoughness||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeSize||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeDimension||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipeInsulationThickness||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionDimension||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.BarDiameter||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DecimalSheetLength||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementLength||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.HvacRoughness||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctInsulationThickness||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.DuctLiningThickness||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionProperty)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.Millimeters, parameter.AsDouble());
            }

            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Area||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementArea||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionArea)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.SquareMillimeters, parameter.AsDouble());
            }

            if (parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.Volume||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.PipingVolume||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.ReinforcementVolume||
                parameter.Definition.GetParameterTypeForgeId() == SpecTypeId.SectionModulus)
            {
                return MyUnit.CovertFromAPI(UnitTypeId.CubicMillimeters, parameter.AsDouble());
            }

            return parameter.AsDouble();
        }

        /// <summary>
        /// ConfigureAwait(false) lets the continuation after the executor finishes run off the
        /// caller's context. The same token source reaches the progress view model.
        /// </summary>
        public async Task<ModelSyncDto> GetSyncDataAsync( IEnumerable<string> guids, CancellationTokenSource token)
        {
            return await exe.Run(() => GetImportData(guids,token)).ConfigureAwait(false) ;
        }

        /// <summary>
        /// Creates and shows a WPF window on the calling thread, so that thread must be able to
        /// host WPF windows. The result is either complete or, on cancellation, an
        /// OperationCanceledException.
        /// </summary>
        public ModelSyncDto GetImportData( IEnumerable<string> guids, CancellationTokenSource tokenSource)
        {
            var progressViewModel =
                new ProgressViewModel(tokenSource);
            var cancellationToken = tokenSource.Token;
            var p = new ProgressView();
            p.DataContext = progressViewModel;
            p.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            p.SizeToContent = SizeToContent.Height;
            p.ResizeMode = ResizeMode.NoResize;
           
            p.Show();

            var modelSyncDto = new ModelSyncDto();
            List<CategoryDto> categories = new List<CategoryDto>();
            // Enumerated once so the array length and the progress denominator agree.
            var allGuids = guids.ToArray();
            ElementDto[] elements = new ElementDto[allGuids.Length];

            try
            {
                for (int i = 0; i < allGuids.Length; i++)
                {

                    // Checked before each element, so a cancellation throws away everything read
                    // so far.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each id must resolve to an element, because the next step reads its
                    // properties.
                    var element = document.GetElement(allGuids[i]);

                    elements[i] = GetElementDto(element, SyncAction.Create);

                    // A linear scan adds each category the first time it is seen, in encounter
                    // order, giving one CategoryDto per category id.
                    if (categories.All(x => x.CategoryId != element.Category.Id.IntOrLong()))
                    {
                        categories.Add(GetCategory(element));
                    }

                    // Copied into a local so the dispatched lambda uses this iteration's value.
                    int count = i + 1;
                    // Invoke waits until the dispatcher has run the update at Background priority.
                    p.Dispatcher.Invoke(() =>
                    {
                        // For example, element 3 of 8 gives 3 * 100.0 / 8 = 37.5, which truncates
                        // to 37. The last element always gives 100.
                        progressViewModel.Progress = (int)(count * 100.0 / allGuids.Length);
                        // In the format string, {0} is the category name, {1} the running count
                        // and {2} the total.
                        progressViewModel.Message =  string.Format(Localization.GetString("messageReadingElementsFrom", "Reading Elements... {1}/{2} from {0}"), element.Category.Name, count, allGuids.Length);
                    }, DispatcherPriority.Background);
                }
                
                modelSyncDto.Categories = categories.ToArray();
                modelSyncDto.Elements = elements;
                p.Close();
                return modelSyncDto;
            }
            catch (OperationCanceledException)
            {
                // Closes the window before rethrowing so the caller still sees the cancellation.
                p.Close();
                throw;
            }

        }

        /// <summary>
        /// Fills the same three fields that GetSyncData builds inline, keyed by the category id
        /// that CategoryComparer uses.
        /// </summary>
        public CategoryDto GetCategory(Element element)
        {
            return new CategoryDto()
            {
                Name = element.Category.Name,
                BuildInName = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong()),
                CategoryId = element.Category.Id.IntOrLong()
            };
        }

        /// <summary>
        /// Same as GetImportData but without progress or cancellation, and each element uses its
        /// own action from the delta. A Delete entry whose element no longer exists gets a record
        /// with only its UniqueId and action, and adds no category.
        /// </summary>
        public ModelSyncDto GetSyncData(Dictionary<string, SyncAction> delta)
        {
            ModelSyncDto modelSyncDto = new ModelSyncDto();
            List<CategoryDto> categories = new List<CategoryDto>();
            // The key order fixes the order of the output, so elements[i] always corresponds to
            // keys[i].
            var keys = delta.Keys.ToArray();
            ElementDto[] elements = new ElementDto[keys.Length];
           
            for (int i = 0; i < keys.Length; i++)
            {
                var element = document.GetElement(keys[i]);
                var action = delta[keys[i]];
                // A missing element is allowed only for Delete. Any other action with a missing
                // element reaches GetElementDto with null.
                if (element == null && action == SyncAction.Delete)
                {
                    elements[i] = new ElementDto() { UniqueId = keys[i], Action = action };
                    continue;
                }
                elements[i] = GetElementDto(element, action);
                
                
                // Uses the same first-seen deduplication as GetImportData, so deleted elements
                // that still exist also contribute their category.
                if (categories.All(x => x.CategoryId != element.Category.Id.IntOrLong()))
                {
                    categories.Add(new CategoryDto()
                    {
                        Name = element.Category.Name,
                        BuildInName = Enum.GetName(typeof(BuiltInCategory), element.Category.Id.IntOrLong()),
                        CategoryId = element.Category.Id.IntOrLong()
                    });
                }
            }
            modelSyncDto.Categories = categories.ToArray();
            modelSyncDto.Elements = elements;
            return modelSyncDto;
        }

    }
}
