/*
 * Turns parameter headers into property view models marked as instance properties. Each is named
 * by the parameter name plus its localized location in brackets, e.g. a type parameter Width shows
 * as "Width [Type]" under the default text. Results are produced lazily, and a null or empty input
 * yields nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Tallenex.Mui;
using Tallenex.PELVOLOR.Pelvodor.Models.Enums;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.BuisnessLogic;

public class ParameterHeadersToPropertyViewModelsProvider
{
	public IEnumerable<PropertyViewModel> Provide(IEnumerable<IParamHeader> parameters)
	{
		if (parameters == null || !parameters.Any())
		{
			yield break;
		}

		foreach (IParamHeader parameter in parameters)
		{
			yield return new PropertyViewModel
			{
				PropertySource = PropertySourceType.Instance,
				Name = parameter.Name + " [" + SourceName(parameter.Location) + "]",
				Guid = parameter.GUID
			};
		}
	}

	/// <summary>
	/// Each location maps to a localization key with English text passed alongside it; any location
	/// not listed falls back to the Unknown label.
	/// </summary>
	private string SourceName(ParamLocation loc)
	{
		return loc switch
		{
			ParamLocation.Instance => Localization.GetString("labelInstance", "Instance"),
			ParamLocation.Type => Localization.GetString("labelType", "Type"),
			ParamLocation.Host => Localization.GetString("labelHost", "Host"),
			ParamLocation.HostInstance => Localization.GetString("labelHostInstance", "Host Instance"),
			ParamLocation.HostType => Localization.GetString("labelHostType", "Host Type"),
			ParamLocation.Assembly => Localization.GetString("labelAssembly", "Assmebly"),
			ParamLocation.InfiniCloud => Localization.GetString("labelInfiniCloud", "InfiniCloud"),
			ParamLocation.Calculated => Localization.GetString("labelCalculated", "Calculated"),
			_ => Localization.GetString("labelUnknown", "Unknown"),
		};
	}
}
