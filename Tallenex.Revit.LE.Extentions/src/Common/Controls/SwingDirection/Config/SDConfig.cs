/*
 * Holds the swing direction settings for one category and parameter: an inversion flag plus left
 * and right marks. They are stored as XML in application data under a file name built from the
 * category and parameter names. Load falls back to a new default instance when reading fails, and
 * Save writes under the current CategoryName and ParameterName.
 */
using System;
using System.Text;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Config
{
	[Serializable]
	public class SDConfig
	{

		#region Fields

		public bool InversedSwingDirection = false;
		public string CategoryName = "Unknown";
		public string ParameterName = "Undefined";

		public string MarkLeft = "Left";
		public string MarkRight = "Right";

		#endregion

		/// <summary>
		/// The localized marks replace the English field defaults.
		/// </summary>
		public SDConfig()
		{
			MarkLeft = Localization.GetString("SwingDirection_MarkLeft");
			MarkRight = Localization.GetString("SwingDirection_MarkRight");
		}

		public SDConfig(string categoryName, string parameterName) : this()
		{
			this.CategoryName = categoryName;
			this.ParameterName = parameterName;
		}

		public static SDConfig Load(string categoryName, string parameterName)
		{
			SDConfig config = null;
			try
			{
				config =
					ApplicationData.DeserializeXml(
						typeof(SDConfig),
						"PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + categoryName + "-" + parameterName + ".xml") as SDConfig;
				// If deserialization yields null, this line throws and the empty catch swallows
				// it, so the fallback below still runs.
				config.ParameterName = parameterName;
			}
			catch (Exception)
			{
			}

			if (config == null)
			{
				config = new SDConfig(categoryName, parameterName);
			}
			return config;
		}

		public void Save()
		{
			ApplicationData.SerializeXml(
				this,
				"PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + CategoryName + "-" + ParameterName + ".xml"
			);
		}

	}
}
