/*
 * Maps parameter ids to sets of enum values. When the config enables enums, it adds entries for
 * the predefined structural material type and structural usage parameters, keyed by their ids;
 * otherwise the map starts empty.
 */
using System;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
	#region SMEnums class 
	[Serializable]
	public class SMEnums : SerializableDictionary< SMParameterId, SMEnum>
	{
		public SMEnums()
		{}
		
		/// <summary>
		/// default enums
		/// </summary>
		public SMEnums( SMConfig config) : this()
		{
			if( config.EnableEnums)
			{
				this[ config.PredefinedParameters.ParameterStructuralMaterialType.ID()] = new SMEnumStructuralMaterialType();
				this[ config.PredefinedParameters.ParameterStructuralUsage.ID()] = new SMEnumStructuralUsage();
			}
		}
	}
	#endregion
}
