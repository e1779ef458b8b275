/*
 * Represents one header column of a type catalog, written as Name##Type##Units. Entries are built
 * either from a family parameter for export or by parsing header text when reading. TxtEntry
 * yields the header text in both cases.
 */
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities.HelperUtilities;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.TypeCatalogUtilities
{
    public class TypeCatalogParameter
    {
        public FamilyParameter FP { get; set; }
        /// <summary>
        /// Built lazily from Name, ParameterTypeDesription and UnitsDescription, then cached. A
        /// blank value is rebuilt on the next read, but later changes to the parts do not update a
        /// cached entry. The second ## is always written, so Width, Length and no units give
        /// Width##Length##.
        /// </summary>
        public string TxtEntry
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_txtEntry))
                {
                    _txtEntry = $"{Name}##" +
                                $"{ParameterTypeDesription}##";
                    if (!string.IsNullOrWhiteSpace(UnitsDescription))
                    {
                        _txtEntry += UnitsDescription;
                    }
                }
                return _txtEntry;
            }
            set { _txtEntry = value; }
        }
        public string Name { get; set; }
        public string ParameterTypeDesription { get; set; }
        public string UnitsDescription { get; set; }
        private string _txtEntry;
        public TypeCatalogParameter() { }
        public override string ToString()
        {
            return TxtEntry;
        }

        /// <summary>
        /// Returns null unless the text splits on ## into at least three parts. Units are taken
        /// only when there are exactly three parts: Width##Length##mm gives mm, Note##Text## gives
        /// an empty string, and four or more parts give none. The raw text is kept as TxtEntry, so
        /// it is written back unchanged.
        /// </summary>
        public static TypeCatalogParameter Create(string parameterText)
        {
            TypeCatalogParameter typeCatalogParameter = null;
            try
            {
                if (parameterText.Contains("##"))
                {
                    var split = parameterText.Split(new[] { "##" }, StringSplitOptions.None);
                    if (split != null && split.Length > 2)
                    {
                        typeCatalogParameter = new TypeCatalogParameter();
                        typeCatalogParameter.TxtEntry = parameterText;
                        typeCatalogParameter.Name = split[0];
                        typeCatalogParameter.ParameterTypeDesription = split[1];
                        if (split.Length == 3)
                        {
                            typeCatalogParameter.UnitsDescription = split[2];
                        }
                    }
                }
            }
            catch { }
            return typeCatalogParameter;
        }

        /// <summary>
        /// Parameters whose conversion throws are skipped, so the result can be shorter than the
        /// input.
        /// </summary>
        public static List<TypeCatalogParameter> FormCatalogParameters(List<FamilyParameter> familyParameters)
        {
            List<TypeCatalogParameter> cfps = new List<TypeCatalogParameter>();
            if (familyParameters != null && familyParameters.Count > 0)
            {
                foreach (var familyParameter in familyParameters)
                {
                    var cfp = TypeCatalogParameter.Create(familyParameter);
                    if (cfp != null)
                    {
                        cfps.Add(cfp);
                    }
                }
            }
            return cfps;
        }

        /// <summary>
        /// Units are added only when the parameter's data type has a display unit. Any exception
        /// returns null.
        /// </summary>
        private static TypeCatalogParameter Create(FamilyParameter fP)
        {
            try
            {
                TypeCatalogParameter cfp = new TypeCatalogParameter();
                cfp.FP = fP;
                cfp.Name = fP.Definition.Name;
                cfp.ParameterTypeDesription = fP.Definition.ParameterTypeDescription();

                if (fP.Definition.GetDataType().HasDisplayUnitType())
                {
                    cfp.UnitsDescription = fP.ParameterUnitsDescription();
                }
                return cfp;
            }
            catch { }
            return null;
        }
    }
}
