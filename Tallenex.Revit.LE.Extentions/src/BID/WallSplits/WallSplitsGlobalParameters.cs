/*
 * Name and GUID of the extensible-storage schema for wall splits: reads and deletes find it by the
 * name, writes by the GUID.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.BID.WallSplits
{
	using Tallenex.Mui;
	using Common;
	using Common.Controls.Modify2MenuCommands;
	using Utilities;
	using WallJoins.Enums;

	public static class WallSplitsGlobalParameters
	{
		public const String SchemaField = "WallSplitsInformation";
		public const String SchemaName = "evbeVik_WallSplitsSchema";
		public static String SchemaGuid = "50FD6FBB-B490-4D92-A9FA-AEA91372C018";
	
		
	}
}
