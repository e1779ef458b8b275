/*
 * Holds one Revit built-in parameter together with a parameter name and a parameter value as a
 * plain settable record. The three properties read and write the backing fields directly.
 * setParameters assigns all three at once and also hands back the name and the value.
 */
namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
	public class CORvtSelectedGroupParameters
	{
		private Autodesk.Revit.DB.BuiltInParameter builtInParameter;

		private string parameterName = string.Empty;

		private string parameterValue = string.Empty;

		public Autodesk.Revit.DB.BuiltInParameter oBuiltInParameter
		{
			get
			{
				return this.builtInParameter;
			}
			set
			{
				this.builtInParameter = value;
			}
		}

		public string ParameterName
		{
			get
			{
				return this.parameterName;
			}
			set
			{
				this.parameterName = value;
			}
		}

		public string ParameterValue
		{
			get
			{
				return this.parameterValue;
			}
			set
			{
				this.parameterValue = value;
			}
		}

		/// <summary>
		/// Overwrites all three fields, then returns a new list with the name at index 0 and the
		/// value at index 1; for example ("Mark", "A1", p) yields ["Mark", "A1"].
		/// </summary>
		public System.Collections.Generic.List<string> setParameters(string parameterName, string parameterValue, Autodesk.Revit.DB.BuiltInParameter builtInParameter)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			this.builtInParameter = builtInParameter;
			this.parameterName = parameterName;
			this.parameterValue = parameterValue;
			list.Add(parameterName);
			list.Add(parameterValue);
			return list;
		}
	}
}
