/*
 * Holds names shared by the system walker: localized captions for the tree root and the supply and
 * return labels, parameter names (some localized, some fixed), and a data file name. They are
 * public static fields that are not readonly, set once when the class is first used, so a later
 * language change does not refresh them and any code may reassign them.
 * SetDesignParameterForElement writes an integer into the parameter found by
 * DesignPoint_ParameterName.
 */
namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    using Autodesk.Revit.DB;
	using Tallenex.Mui;

	public class SystemGlobalParameters
	{
		public static string treeParentNodeName = Localization.GetString( "globalCaptionBalancing" );
		public static string supplyDirection     = Localization.GetString( "globalCaptionSupply" );
		public static string returnDirection     = Localization.GetString( "globalCaptionReturn" );
		public static string AGAElementHid_ParameterName = "AGAElementHid";
		public static string AGAElementHIDParameters_ParameterName = "AGAElementHIDParameters";
		public static string Mark_ParameterName = Localization.GetString( "globalCaptionMark" );
		public static string SelectedParametersRadiatorsDataFile = "SM_SP.xml";
		public static string Balanced_ParameterName = Localization.GetString( "globalCaptionBalanced" );
		public static string PressureDropB_ParameterName = Localization.GetString( "parameterNamePressureDropB" );
		public static string PressureDropR_ParameterName = Localization.GetString( "parameterNamePressureDropR" );
		public static string PressureDropV_ParameterName = Localization.GetString( "parameterNamePressureDropV" );
		public static string PressureDrop_ParameterName = Localization.GetString( "parameterNamePressureDrop" );
		public static string CenterRadius_ParameterName = Localization.GetString( "parameterNameCenterRadius" );
		public static string NominalDiameter_ParameterName = Localization.GetString( "parameterNameNominalDiameter" );
		public static string DesignPoint_ParameterName = Localization.GetString( "DesignPoint_ParameterName" );
		public static string ParameterName_RangePipe = "Range Pipe";
		public static string ParameterName_RangeConnectionType = "Range Connection Type";
		public static string ParameterName_RangeSprinklersCount = "Range Sprinklers Count";
		public static string ParameterName_NPF = "NPF";
		public static string ParameterName_RangeNumber = "Range Number";
		/// <summary>
		/// Returns true only when the parameter exists, is integer-typed and writable and Set was
		/// called; any other case or any exception, including a null element, returns false.
		/// </summary>
		public static bool SetDesignParameterForElement( Element e, int value )
		{
			try
			{
				// The parameter is found by its name, so the localized string must match the
				// parameter name used in the project.
				var parameterDesignPoint = e.get_Parameter( DesignPoint_ParameterName );
				if( parameterDesignPoint != null && parameterDesignPoint.Definition.ParameterType == ParameterType.Integer && !parameterDesignPoint.IsReadOnly )
				{
					parameterDesignPoint.Set( value );
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
	}
}
