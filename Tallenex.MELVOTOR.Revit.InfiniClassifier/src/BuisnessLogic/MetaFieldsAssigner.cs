/*
 * Writes table metafield values into Revit element parameters. For each entry mapped to a
 * parameter, the chosen GUID is looked up in the instance headers and the value is set on every
 * listed element. Coupling entries write the selected map's full code to the main property and its
 * title to the additional one. Link entries write the URL text, and all other types write the
 * plain value. Exceptions are swallowed per entry and per element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tallenex.PELVOLOR.Pelvodor.Models.Enums;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.Revit.Core.Models;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.BuisnessLogic;

public class MetaFieldsAssigner
{
	private DocumentContainer _docH;

	public MetaFieldsAssigner(DocumentContainer docH)
	{
		_docH = docH;
	}

	public void Assign(List<MetafieldEntryViewModel> metafieldsItems, List<string> elementGuids, IEnumerable<IParamHeader> instanceParameters)
	{
		try
		{
			if (!metafieldsItems.IsNullOrEmptyIList())
			{
				foreach (MetafieldEntryViewModel entry in metafieldsItems)
				{
					try
					{
						if (entry.Metafield.MetafieldType == TableMetafieldType.Coupling)
						{
							foreach (string elementGuid in elementGuids)
							{
								try
								{
									// A property whose source is NotDefined counts as unmapped and
									// is skipped; the two sides are checked on their own, so
									// either one can be written alone.
									if (entry.SelectedProperty != null && entry.SelectedProperty.PropertySource != PropertySourceType.NotDefined)
									{
										IParamHeader paramHeader = instanceParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.SelectedProperty.Guid);

										if (paramHeader != null)
										{
											paramHeader[elementGuid].Value = entry.MetafieldSelectedMap.full_code;
										}
									}

									if (entry.SelectedPropertyAdditional != null && entry.SelectedPropertyAdditional.PropertySource != PropertySourceType.NotDefined)
									{
										IParamHeader paramHeader2 = instanceParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.SelectedPropertyAdditional.Guid);

										if (paramHeader2 != null)
										{
											paramHeader2[elementGuid].Value = entry.MetafieldSelectedMap.title;
										}
									}
								}
								catch
								{
								}
							}

							// Without this, the plain-value branch below would also run for
							// coupling entries and overwrite the full code with MetafieldValue.
							continue;
						}

						if (entry.SelectedProperty != null && entry.SelectedProperty.PropertySource != PropertySourceType.NotDefined)
						{
							IParamHeader paramHeader3 = instanceParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.SelectedProperty.Guid);

							// Unlike the coupling case, the header is looked up once per entry
							// rather than once per element, and a missing header skips every
							// element.
							if (paramHeader3 != null)
							{
								foreach (string elementGuid2 in elementGuids)
								{
									try
									{
										if (entry.Metafield.MetafieldType == TableMetafieldType.Link)
										{
											paramHeader3[elementGuid2].Value = entry.MetafieldUrl.OriginalString;
										}
										else
										{
											paramHeader3[elementGuid2].Value = entry.MetafieldValue;
										}
									}
									catch
									{
									}
								}
							}
						}
					}
					catch
					{
					}
				}
			}
		}
		catch
		{
		}
	}
}
