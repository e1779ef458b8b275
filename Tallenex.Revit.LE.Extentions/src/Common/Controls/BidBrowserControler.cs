/*
 * Builds the field list and sort clause for a browser grid from a filter selection that an
 * overridable GetFilter supplies. Fields with no matching column in an optional DataTable are
 * dropped. The pruned selection is saved back only when something was dropped. The remaining
 * fields are returned along with a bracketed, comma-separated sort string.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
	public class BidBrowserControler
	{
		/// <summary>
		/// Virtual, so a derived class can supply stored filter data; this base version yields new
		/// default objects.
		/// </summary>
		public virtual void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
		{
			filter = new ElementFilter();
			filterSelected = new ElementFilterSelected();
		}

		public string[] GetFilterSelectedFields(out string sortString, DataTable dataTable = null)
		{
			sortString = "";
			string[] result;
			try
			{
				ElementFilter elementFilter = null;
				ElementFilterSelected elementFilterSelected = null;
				this.GetFilter(out elementFilter, out elementFilterSelected);
				bool changed = false;
				bool removed;
				// Each pass removes at most one missing field and then leaves the foreach before
				// scanning again, so the collection is never changed during an enumeration that
				// continues.
				do
				{
					removed = false;
					foreach (string field in elementFilterSelected.Fields)
					{
						// With no table passed, no field counts as missing and nothing is removed.
						bool isMissing = dataTable != null && !dataTable.Columns.Contains(field);
						if (isMissing)
						{
							elementFilterSelected.Fields.Remove(field);
							changed = true;
							removed = true;
							break;
						}
					}
				}
				while (removed);
				if (changed)
				{
					elementFilter.SerializeSelected(elementFilterSelected);
				}
				foreach (string field in elementFilterSelected.Fields)
				{
					sortString = sortString + ", [" + field + "]";
				}
				// Drops the leading ", ", so fields A and B give "[A], [B]". With no fields,
				// Substring(2) on an empty string throws and the catch returns null.
				sortString = sortString.Substring(2);
				result = elementFilterSelected.Fields.ToArray();
			}
			catch
			{
				result = null;
			}
			return result;
		}
	}
}
