/*
 * Builds and reads Revit type catalogs, which are comma-separated text files. The header row lists
 * parameters as Name##Type##Units entries, and each later row starts with a type name.
 * GenerateTypeCatalog reads a family document's types and parameters and keeps only parameters
 * that have a value in at least one type and are not formula-driven. It then turns each type into
 * one pre-joined row, which Export writes with the header to a .txt beside the family file.
 * AddTypeCatalogTypeAndRemoveAllOtherTypes replaces the family's types with a single placeholder
 * type. ExtractParameterNamesAndTypeNamesFromTypeCatalogFile parses an existing file into header
 * entries and type names only, without a document.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities.HelperUtilities;
using Autodesk.Revit.DB;

using System.IO;
using System.Text;

namespace Tallenex.FENNOTOR.ElementUtils.TypeCatalogUtilities
{
    public class TypeCatalogInfo
    {
        /// <summary>
        /// Set only by GenerateTypeCatalog. An instance from the file reader leaves this and
        /// FamilyTypes null, so Export and AddTypeCatalogTypeAndRemoveAllOtherTypes then fail
        /// inside their try blocks and return false.
        /// </summary>
        public Document FamilyDoc { get; set; }
        public List<FamilyType> FamilyTypes { get; set; }
        public List<FamilyParameter> FamilyTypesParameters { get; set; }
        public List<TypeCatalogParameter> CatalogParameters { get; set; }
        public List<string> Types { get; set; }
        /// <summary>
        /// Holds one joined CSV row per type, without the header, with values in the same column
        /// order as CatalogParameters.
        /// </summary>
        public List<string> TypeDescriptionLines { get; set; }
        public TypeCatalogInfo() { }

        /// <summary>
        /// Returns null when the file is missing or empty, when no header entry parses, when no row
        /// has a type name, or on any exception.
        /// </summary>
        public static TypeCatalogInfo ExtractParameterNamesAndTypeNamesFromTypeCatalogFile(string file)
        {
            var typeCatalogInfo = null as TypeCatalogInfo;
            try
            {
                List<TypeCatalogParameter> cfps = new List<TypeCatalogParameter>();
                if (file.FileExists())
                {
                    var lineTxtFile = File.ReadAllLines(file, Encoding.Default).ToList();
                    if (!lineTxtFile.IsNullOrEmptyIList())
                    {
                        // The header starts with an empty cell above the type-name column, and
                        // RemoveEmptyEntries drops it, so every remaining entry is a parameter.
                        // Entries that TypeCatalogParameter.Create rejects are skipped silently.
                        var parameterLine = lineTxtFile[0].Split(new[] { "," },
                                    StringSplitOptions.RemoveEmptyEntries);
                        if (parameterLine != null && parameterLine.Length > 0)
                        {
                            foreach (var par in parameterLine)
                            {
                                var typeCatalogParameter = TypeCatalogParameter.Create(par);
                                if (typeCatalogParameter != null)
                                {
                                    cfps.Add(typeCatalogParameter);
                                }
                            }
                            if (!cfps.IsNullOrEmptyIList())
                            {
                                List<string> types = new List<string>();
                                // Row 0 is the header, so type rows start at index 1. Blank lines
                                // and rows with an empty first cell are skipped, and only the
                                // first cell is kept, so no values are read.
                                for (int i = 1; i < lineTxtFile.Count; i++)
                                {
                                    if (!string.IsNullOrWhiteSpace(lineTxtFile[i]))
                                    {
                                        var line = lineTxtFile[i].Split(',');

                                        if (line != null && line.Length > 0 && !string.IsNullOrWhiteSpace(line[0]))
                                        {
                                            types.Add(line[0]);
                                        }
                                    }
                                }
                                if (!types.IsNullOrEmptyIList())
                                {
                                    typeCatalogInfo = new TypeCatalogInfo
                                    {
                                        CatalogParameters = cfps,
                                        Types = types
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                typeCatalogInfo = null;
            }
            return typeCatalogInfo;
        }

        /// <summary>
        /// Returns null for a null or non-family document, a family with no types, no remaining
        /// parameters, no description rows, or any exception.
        /// </summary>
        public static TypeCatalogInfo GenerateTypeCatalog(Document familyDoc)
        {
            try
            {
                if (familyDoc != null && familyDoc.IsFamilyDocument)
                {
                    var familyTypes = ExtractFamilyTypes(familyDoc);
                    if (!familyTypes.IsNullOrEmptyIList())
                    {
                        var cfps = ExtracFamilyTypesParameters(familyDoc);

                        if (!cfps.IsNullOrEmptyIList())
                        {
                            // Drops parameters whose value is blank in every type. For example, a
                            // parameter empty in all three types is removed, while one filled in
                            // only one of them stays.
                            cfps.RemoveAll(fp => familyTypes.All(ft =>
                                string.IsNullOrWhiteSpace(familyDoc.GetParameterValueAsString(ft, fp, true, false))));
                        }

                        if (!cfps.IsNullOrEmptyIList())
                        {
                            // Parameters that carry a formula, or whose value is determined by
                            // one, are removed as well.
                            cfps.RemoveAll(fp => !string.IsNullOrWhiteSpace(fp.Formula) || fp.IsDeterminedByFormula);
                        }

                        if (!cfps.IsNullOrEmptyIList())
                        {
                            // Header entries and row values are both built from the same filtered
                            // cfps list in its order, which is what lines the columns up.
                            TypeCatalogInfo typeCatalogInfo = new TypeCatalogInfo
                            {
                                FamilyDoc = familyDoc,
                                FamilyTypesParameters = cfps,
                                FamilyTypes = familyTypes,
                                CatalogParameters = TypeCatalogParameter.FormCatalogParameters(cfps),
                                TypeDescriptionLines = CollectFamilyTypeDescriptionLines(familyDoc,
                                                                                         familyTypes,
                                                                                         cfps)
                            };
                            if (!typeCatalogInfo.TypeDescriptionLines.IsNullOrEmptyIList())
                            {
                                return typeCatalogInfo;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds one row per type: the type name, then each parameter's value in list order,
        /// joined by commas. A type with a blank name falls back to the family file name without
        /// its extension, e.g. Door.rfa gives Door. The placeholder LoadFamily_UseCatalogFile type
        /// is left out, so a family that already holds it yields no row for it.
        /// </summary>
        private static List<string> CollectFamilyTypeDescriptionLines(Document familyDoc,
                                                                      List<FamilyType> familyTypes,
                                                                      List<FamilyParameter> familyTypesParameters)
        {
            List<string> familyTypesParametersValues = new List<string>();
            foreach (FamilyType familyType in familyTypes)
            {
                string familyTypeName = string.IsNullOrWhiteSpace(familyType.Name) ?
                                        System.IO.Path.GetFileNameWithoutExtension(familyDoc.PathName) :
                                        familyType.Name;
                if (!string.IsNullOrWhiteSpace(familyTypeName) && familyTypeName != "LoadFamily_UseCatalogFile")
                {
                    List<string> line = new List<string>();
                    line.Add(familyTypeName);
                    foreach (FamilyParameter familyTypeParameter in familyTypesParameters)
                    {
                        string parameterValue = familyDoc.GetParameterValueAsString(familyType,
                                                                                    familyTypeParameter,
                                                                                    true, true);
                        // Wraps values containing a comma in double quotes so they stay in one
                        // column.
                        if (parameterValue.Contains(","))
                        {
                            parameterValue = "\"" + parameterValue + "\"";
                        }
                        line.Add(parameterValue);
                    }
                    familyTypesParametersValues.Add(string.Join(",", line));
                }
            }
            return familyTypesParametersValues;
        }

        /// <summary>
        /// Expects an instance from GenerateTypeCatalog and, because it changes the document, an
        /// open Revit transaction. Any failure returns false.
        /// </summary>
        public bool AddTypeCatalogTypeAndRemoveAllOtherTypes()
        {
            try
            {
                // The placeholder is added before the deletions so the family keeps a type. It is
                // not in FamilyTypes, which holds the types captured earlier, so the loop leaves
                // it alone.
                FamilyDoc.FamilyManager.NewType("LoadFamily_UseCatalogFile");
                foreach (FamilyType currentType in FamilyTypes)
                {
                    // DeleteCurrentType removes only the current type, so each listed type is made
                    // current first.
                    FamilyDoc.FamilyManager.CurrentType = currentType;
                    FamilyDoc.FamilyManager.DeleteCurrentType();
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns every parameter of the family manager unfiltered; GenerateTypeCatalog does the
        /// filtering.
        /// </summary>
        public static List<FamilyParameter> ExtracFamilyTypesParameters(Document familyDoc)
        {
            List<FamilyParameter> familyTypesParameters = new List<FamilyParameter>();
            foreach (FamilyParameter familyParameter in familyDoc.FamilyManager.Parameters)
            {
                familyTypesParameters.Add(familyParameter);
            }
            return familyTypesParameters;
        }

        private static List<FamilyType> ExtractFamilyTypes(Document familyDoc)
        {
            List<FamilyType> currentFamilyTypes = new List<FamilyType>();
            foreach (FamilyType familyType in familyDoc.FamilyManager.Types)
            {
                if (familyType != null)
                {
                    currentFamilyTypes.Add(familyType);
                }
            }
            return currentFamilyTypes;
        }

        /// <summary>
        /// Returns false if the target .txt exists and its read-only attribute cannot be removed,
        /// or on any exception.
        /// </summary>
        public bool Export()
        {
            try
            {
                // The catalog goes next to the family file with the same name; only the
                // extension is changed.
                string outTxtFileName = System.IO.Path.ChangeExtension(FamilyDoc.PathName, ".txt");

                if (outTxtFileName.FileExists() && !outTxtFileName.RemoveReadOnlyAtribute())
                {
                    return false;
                }

                // The false argument overwrites any existing file instead of appending.
                using (StreamWriter outputFile = new StreamWriter(outTxtFileName, false))
                {
                    // The header opens with a comma, leaving the first cell empty above the
                    // type-name column that each description line begins with.
                    string headerLine = ",";
                    var catalogParameterNames = CatalogParameters.Select(x => x.TxtEntry).ToList();

                    headerLine += string.Join(",", catalogParameterNames);
                    outputFile.WriteLine(headerLine);
                    for (int i = 0; i < TypeDescriptionLines.Count; i++)
                    {
                        outputFile.WriteLine(TypeDescriptionLines[i]);
                    }
                }
                return true;
            }
            catch { }
            return false;
        }
    }
}
