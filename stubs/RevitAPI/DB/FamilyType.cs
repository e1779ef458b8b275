// Stand-in for the CAD host's API type FamilyType.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>A type of a family document, with its value of each family parameter.</summary>
    public class FamilyType
    {
        internal readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(string name) { Name = name; }

        public string Name { get; internal set; }

        public bool HasValue(FamilyParameter familyParameter) => values.ContainsKey(familyParameter);
        public double? AsDouble(FamilyParameter familyParameter) => values.TryGetValue(familyParameter, out object v) && v is double d ? d : (double?)null;
        public int? AsInteger(FamilyParameter familyParameter) => values.TryGetValue(familyParameter, out object v) && v is int i ? i : (int?)null;
        public string AsString(FamilyParameter familyParameter) => values.TryGetValue(familyParameter, out object v) ? v as string : null;
        public ElementId AsElementId(FamilyParameter familyParameter) => values.TryGetValue(familyParameter, out object v) ? v as ElementId : null;

        /// <summary>The value as text (numbers in internal units, invariant culture).</summary>
        public string AsValueString(FamilyParameter familyParameter) => values.TryGetValue(familyParameter, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
    }
}
