/*
 * Holds one family's catalogue data for XML serialization and checks a loaded Revit family against
 * it, recording each mismatch on the data objects themselves. CompareWithRevitFamilyForDifference
 * drives the check. It tests the category, flags stored types that match no symbol, then pairs
 * each Revit symbol with a stored oType by name and passes both to the type-parameter and
 * instance-parameter comparisons. Those write FamilyComparisionResult objects onto this family,
 * onto oType objects and onto ParameterData objects, and the true/false answer is read back from
 * them afterwards. Nothing here clears a result, so flags from an earlier comparison stay in place
 * and count again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace LoadFamily.XMLDataClases
{
    /// <summary>
    /// Public properties map to XML elements through their XmlElement names, which often differ
    /// from the property names; for example oPathPng is read from and written to PNGPath, and
    /// oFolderParentName to ParentFolderName.
    /// </summary>
    public class oFamily
    {
        /// <summary>
        /// Defaults to "0.0". XmlSerializer builds the object through the parameterless
        /// constructor, so field initializers run and this value stays when the XMLVersion element
        /// is absent.
        /// </summary>
        private string oXmlVersion = "0.0";

        /// <summary>
        /// Contains information about the family and refresh status.
        /// </summary>
        private FamilyAndTypeInfo familyStatus;

        /// <summary>
        /// Every string field starts as string.Empty, so a property whose element is missing from
        /// the XML reads as empty rather than null.
        /// </summary>
        private string ofamilyName = string.Empty;
        private string omanufacturer = string.Empty;
        private string oadditionalDesc = string.Empty;
        private string oversion = string.Empty;
        private string ocategory = string.Empty;
        private string ohostType = string.Empty;
        private string odateModified = string.Empty;
        private string opath = string.Empty;
        private string omniClassTitle = string.Empty;
        /// <summary>
        /// Starts as a boxed int 0, not a double; see oPrice for how that reads back.
        /// </summary>
        private Object oprice = 0;
        private string opathPng = string.Empty;
        private string opathDWFX = string.Empty;
        private string ofolderName = string.Empty;
        private string ofolderParent = string.Empty;
        private string orootFolder = string.Empty;
        private string ounitType = string.Empty;
        private string userName = string.Empty;
        private string userProfileUrl = string.Empty;
        private string userProductsUrl = string.Empty;
        private string userStatus = string.Empty;
        /// <summary>
        /// As public fields, these are serialized by XmlSerializer as elements named after the
        /// fields themselves.
        /// </summary>
        public bool fromWeb;
        public string WEBID;

        /// <summary>
        /// Null until assigned. The comparison entry point checks it before use, but
        /// AssignSameStatusForAllFamilyTypes iterates Types without a null check.
        /// </summary>
        private List<oType> otypes;
        private List<string> dwfxFiles;

        /// <summary>
        /// Contains information about the result set of comparison result if a family has changed from an originally downloaded family
        /// </summary>
        public FamilyComparisionResult comparisionResult;

        [XmlElement(ElementName = "XMLVersion")]
        public string XMLVersion
        {
            get
            {
                return oXmlVersion;
            }

            set
            {
                oXmlVersion = value;
            }
        }

        [XmlElement(ElementName = "FolderName")]
        public string oFolderName
        {
            get
            {
                return ofolderName;
            }

            set
            {
                ofolderName = value;
            }
        }

        [XmlElement(ElementName = "ParentFolderName")]
        public string oFolderParentName
        {
            get
            {
                return ofolderParent;
            }

            set
            {
                ofolderParent = value;
            }
        }

        [XmlElement(ElementName = "RootFolder")]
        public string oRootFolder
        {
            get
            {
                return orootFolder;
            }

            set
            {
                orootFolder = value;
            }
        }

        [XmlElement(ElementName = "UnitType")]
        public string oUnitType
        {
            get { return ounitType; }
            set
            {
                ounitType = value;
            }
        }

        [XmlElement(ElementName = "FamilyName")]
        public string oFamilyName
        {
            get
            {
                return ofamilyName;
            }

            set
            {
                ofamilyName = value;
            }
        }

        [XmlElement(ElementName = "Manufacturer")]
        public string oManufacturer
        {
            get
            {
                return omanufacturer;
            }

            set
            {
                omanufacturer = value;
            }
        }

        [XmlElement(ElementName = "OmniclassTitle")]
        public string OmniClassTitle
        {
            get
            {
                return omniClassTitle;
            }

            set
            {
                omniClassTitle = value;
            }
        }

        /// <summary>
        /// Serialized as a nested FamilyStatus element. It stays null unless the XML or a caller
        /// supplies one.
        /// </summary>
        [XmlElement(ElementName = "FamilyStatus")]
        public FamilyAndTypeInfo FamilyStatus
        {
            get
            {
                return familyStatus;
            }

            set
            {
                familyStatus = value;
            }
        }

        [XmlElement(ElementName = "AdditionalDesc")]
        public string oAdditionalDesc
        {
            get
            {
                return oadditionalDesc;
            }

            set
            {
                oadditionalDesc = value;
            }
        }

        [XmlElement(ElementName = "Version")]
        public string oVersion
        {
            get
            {
                return oversion;
            }

            set
            {
                oversion = value;
            }
        }

        /// <summary>
        /// CompareFamilyCategory tests this value against the Revit category name exactly, case
        /// included.
        /// </summary>
        [XmlElement(ElementName = "Category")]
        public string oCategory
        {
            get
            {
                return ocategory;
            }

            set
            {
                ocategory = value;
            }
        }

        [XmlElement(ElementName = "HostType")]
        public string oHostType
        {
            get
            {
                return ohostType;
            }

            set
            {
                ohostType = value;
            }
        }

        [XmlElement(ElementName = "DateModified")]
        public string oDateModified
        {
            get
            {
                return odateModified;
            }

            set
            {
                odateModified = value;
            }
        }

        [XmlElement(ElementName = "Path")]
        public string oPath
        {
            get
            {
                return opath;
            }

            set
            {
                opath = value;
            }
        }

        /// <summary>
        /// Typed as object, so any boxed value can be stored, but the getter gives it back only
        /// when it is a boxed double.
        /// </summary>
        [XmlElement(ElementName = "Price", IsNullable = true)]
        public object oPrice
        {
            get
            {
                if (oprice != null)
                {
                    try
                    {
                        // Unboxing succeeds only when oprice holds a boxed double. A boxed int
                        // such as the initial 0, a decimal or a string like "12.5" throws here,
                        // and the catch reads it as 0. On success the stored object is returned,
                        // not the local number.
                        double number = (double)oprice;
                        return oprice;
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                try
                {
                    // A null value is routed back through this setter as 0, so the field never
                    // holds null and the getter's null branch is only a guard.
                    if (value != null)
                        oprice = value; 
                    else
                        oPrice = 0; 

                }
                catch
                {
                    oPrice = 0;
                }
            }
        }

        [XmlElement(ElementName = "UserName")]
        public string oUserName
        {
            get
            {
                return userName;
            }

            set
            {
                userName = value;
            }
        }

        [XmlElement(ElementName = "UserProfileUrl")]
        public string oUserProfileUrl
        {
            get
            {
                return userProfileUrl;
            }

            set
            {
                userProfileUrl = value;
            }
        }

        [XmlElement(ElementName = "UserProductsUrl")]
        public string oUserProductsUrl
        {
            get
            {
                return userProductsUrl;
            }

            set
            {
                userProductsUrl = value;
            }
        }

        [XmlElement(ElementName = "UserStatus")]
        public string oUserStatus
        {
            get
            {
                return userStatus;
            }

            set
            {
                userStatus = value;
            }
        }

        [XmlElement(ElementName = "PNGPath")]
        public string oPathPng
        {
            get
            {
                return opathPng;
            }

            set
            {
                opathPng = value;
            }
        }

        [XmlElement(ElementName = "DWFXPath")]
        public string oPathDWFX
        {
            get
            {
                return opathDWFX;
            }

            set
            {
                opathDWFX = value;
            }
        }

        /// <summary>
        /// Serialized under the property name Types. The comparison methods mark the oType objects
        /// in this list in place. Copy shares this same list object with the original, so narrowing
        /// a copy's types must assign a new list rather than remove items from this one.
        /// </summary>
        public List<oType> Types
        {
            get 
            { 
                return otypes; 
            }
            
            set 
            {
                otypes = value;
            }
        }

        /// <summary>
        /// Serialized under the property name DWFXFiles. Like Types, this list is shared with any
        /// Copy of the object.
        /// </summary>
        public List<string> DWFXFiles
        {
            get
            {
                return dwfxFiles;
            }

            set
            {
                dwfxFiles = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object before it
        /// fills the properties from XML.
        /// </summary>
        public oFamily()
        {

        }

        /// <summary>A copy with the same values (a search narrows a copy's types).</summary>
        public oFamily Copy() => (oFamily)MemberwiseClone();

        /// <summary>
        /// Compares a Revit family (and it's symbols) to the parameter values in the user interface
        /// </summary>
        /// <param name="family">Family to be compared to the parameter values in the user interface</param>
        /// <param name="document">Revit project document within which comparing is being done</param>
        /// <param name="compareInstanceParameters">Should instance parameters be compared beside the type parameters contained in the user interface</param>
        /// <returns>An indicator if family was found to have changed from the downloaded state</returns>
        public bool CompareWithRevitFamilyForDifference(Family family, Document document, bool compareInstanceParameters)
        {
            // Only the category check sets this flag. Type, parameter and not-found differences
            // are read from the result objects after the try block.
            bool differenceFound = false;

            // Any exception from the Revit API or from null data ends the comparison at that
            // point. Results already written to the family, its types and its parameters stay and
            // still decide the return value.
            try
            {
                if (family != null)
                {
                    // A category mismatch gets an empty FamilyComparisionResult. No flag is set on
                    // it here, so only its presence marks the difference.
                    if (CompareFamilyCategory(family))
                    {
                        differenceFound = true;

                        if (comparisionResult == null)
                        {
                            comparisionResult = new FamilyComparisionResult();
                        }
                    }

                    // Types are compared only when both sides have a collection. With no stored
                    // types, only the category can produce a difference.
                    if (family.Symbols != null && otypes != null)
                    {
                        FamilyInstance instance = null;

                        // The instance is looked up once and reused for every symbol below. It
                        // stays null when instance comparison is off or when no symbol of the
                        // family is placed, and stored instance parameters are then not checked at
                        // all.
                        if ((compareInstanceParameters) && (instance == null))
                        {
                            instance = GetInstanceOfFamily(family, document);
                        }

                        // Runs before the per-symbol loop and flags stored types that match no
                        // symbol. A symbol with no stored type is not flagged anywhere.
                        CompareTypesWithFamilySymbols(family);

                        foreach (FamilySymbol symbol in family.Symbols)
                        {
                            IEnumerable<oType> types;
                            {
                                string symbolName = symbol.Name;

                                // A symbol with a blank name is matched under the family name.
                                // CompareTypesWithFamilySymbols uses the same fallback, so both
                                // passes pair types the same way.
                                if (string.IsNullOrWhiteSpace(symbolName))
                                {
                                    symbolName = family.Name;
                                }

                                // The exact match is tried first, and the case-insensitive match
                                // only when it finds nothing. For example, a symbol "600X600"
                                // still pairs with a stored type "600x600". A null TypeName makes
                                // ToLower throw, which ends the comparison through the outer
                                // catch.
                                types = otypes.Where(t => t.TypeName == symbolName);

                                if (types == null || (types != null && types.Count() == 0))
                                {
                                    types = otypes.Where(t => t.TypeName.ToLower() == symbolName.ToLower());
                                }
                            }

                            if (types != null && types.Count() > 0)
                            {
                                // When several stored types share the name, only the first is
                                // compared, and the others keep whatever results they already
                                // have.
                                oType type = types.First();

                                if (symbol.Parameters != null && type.Parameters != null)
                                {
                                    // CompareTypeParameters must run before
                                    // CompareInstanceParameters. The latter reads the
                                    // differentIsInstance flag set by the former so that it does
                                    // not also mark that parameter as not found.
                                    CompareTypeParameters(document, symbol, type);

                                    CompareInstanceParameters(family, compareInstanceParameters, instance, symbol, type);
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            // The answer is read from recorded results in order: the family's own result, then any
            // oType result, then any ParameterData result. Results are not reset here, so a result
            // left by an earlier call also makes this return true.
            if (comparisionResult != null)
            {
                return true;
            }
            else
            {
                if (!differenceFound)
                {
                    // Any oType result counts, such as typeNotFound from
                    // CompareTypesWithFamilySymbols, even when every parameter matched.
                    if (otypes != null)
                    {
                        foreach (oType type in otypes)
                        {
                            if (type != null)
                            {
                                if (type.comparisionResult != null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                // Parameter results cover both type and instance comparisons, since both write to
                // the same ParameterData objects.
                if (!differenceFound)
                {
                    if (otypes != null)
                    {
                        foreach (oType type in otypes)
                        {
                            if (type != null)
                            {
                                if (type.Parameters != null)
                                {
                                    foreach (ParameterData parameter in type.Parameters)
                                    {
                                        if (parameter != null)
                                        {
                                            if (parameter.comparisionResult != null)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only when no result object was found. differenceFound is set only beside the
            // family's result object, so here it is false unless creating that object failed.
            return differenceFound;
        }

        /// <summary>
        /// Compares the instance parameters of a Revit family to the parameter values of a file in the user interface
        /// </summary>
        /// <param name="family">Revit family being compared</param>
        /// <param name="compareInstanceParameters">Should instance parameters be compared</param>
        /// <param name="instance">Revit family instance being compared to the parameter values of the input file</param>
        /// <param name="symbol">Revit family symbol</param>
        /// <param name="type">Parameter values of an input file</param>
        private void CompareInstanceParameters(Family family, bool compareInstanceParameters, FamilyInstance instance, FamilySymbol symbol, oType type)
        {
            // Stored type parameters (ParameterIsInstance false) are only checked for existence,
            // in the symbol first and then among the family's own parameters; their values are
            // compared elsewhere. Stored instance parameters are looked up on the placed instance.
            // A null entry in type.Parameters throws here and ends the caller's comparison.
            foreach (ParameterData parameter in type.Parameters)
            {
                if (!parameter.ParameterIsInstance)
                {
                    bool parameterFoundInFamilySymbol = false;

                    // Names are compared exactly, case included, so a stored "Width" does not
                    // match a Revit "width".
                    foreach (Parameter p in symbol.Parameters)
                    {
                        // Check parameter existence in symbol
                        if (p.Definition.Name == parameter.ParameterName)
                        {
                            parameterFoundInFamilySymbol = true;
                            break;
                        }
                    }

                    if (!parameterFoundInFamilySymbol)
                    {
                        // Family-level parameters count as present, so a type parameter that Revit
                        // holds on the family itself is not reported as missing.
                        if (family.Parameters != null && family.Parameters.Size > 0)
                        {
                            foreach (Parameter p in family.Parameters)
                            {
                                // Check parameter existence in family
                                if (p.Definition.Name == parameter.ParameterName)
                                {
                                    parameterFoundInFamilySymbol = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!parameterFoundInFamilySymbol)
                    {
                        // Type parameter was found neither in the family type nor in the family
                        try
                        {
                            // A stored type parameter that is absent from both the symbol and the
                            // family gets differentParameterNotFound here. CompareTypeParameters
                            // leaves that case alone.
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentParameterNotFound = true;
                        }
                        catch { }
                    }
                }
                else if (compareInstanceParameters)
                {
                    // With no placed instance, stored instance parameters are skipped and cannot
                    // produce a difference.
                    if (instance != null)
                    {
                        if (instance.Parameters != null && instance.Parameters.Size > 0)
                        {
                            // Iterate actual Revit instance parameters
                            bool parameterFoundInProject = false;

                            // Only the first instance parameter with this name is compared,
                            // because the search stops there.
                            foreach (Parameter p in instance.Parameters)
                            {
                                // Check parameter existence in instance
                                if (p.Definition.Name == parameter.ParameterName)
                                {
                                    parameterFoundInProject = true;

                                    // omitInstanceCheck is true because a parameter found on an
                                    // instance is expected to be an instance parameter, so that
                                    // fact is not a mismatch. Only metadata is compared; the
                                    // instance value is not read.
                                    ComparaParameterToParameterData(p, parameter, omitInstanceCheck: true);
                                    break;
                                }
                            }

                            if (!parameterFoundInProject)
                            {
                                try
                                {
                                    if (parameter.comparisionResult == null)
                                    {
                                        parameter.comparisionResult = new FamilyComparisionResult();
                                    }

                                    // CompareTypeParameters set differentIsInstance when the name
                                    // exists on the symbol as a type parameter. Such a parameter
                                    // is reported as the wrong kind rather than as missing.
                                    if (!parameter.comparisionResult.differentIsInstance)
                                    {
                                        parameter.comparisionResult.differentParameterNotFound = true;
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the type parameters of a Revit family symbol to the parameter values of a file in the user interface
        /// </summary>
        /// <param name="document">Revit project document within which comparing is being done</param>
        /// <param name="symbol">The Revit family symbol</param>
        /// <param name="type">A file type containted in the user interface</param>
        private void CompareTypeParameters(Document document, FamilySymbol symbol, oType type)
        {
            // Symbol parameters are indexed by definition name. When two share a name, only the
            // first one enumerated is kept and compared. Every stored parameter, instance ones
            // included, is looked up here, so an instance parameter found on the symbol gets
            // differentIsInstance.
            Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();

            foreach (Parameter p in symbol.Parameters)
            {
                if (!parameters.ContainsKey(p.Definition.Name))
                {
                    parameters.Add(p.Definition.Name, p);
                }
            }

            // Null entries are skipped here, unlike in CompareInstanceParameters.
            foreach (ParameterData parameter in type.Parameters)
            {
                if (parameter != null)
                {
                    // A stored type parameter that is missing from the symbol is reported as not
                    // found by CompareInstanceParameters, which also searches the family's
                    // parameters.
                    if (parameters.ContainsKey(parameter.ParameterName))
                    {
                        // Metadata is compared first because its outcome decides whether the value
                        // is compared at all.
                        ComparaParameterToParameterData(parameters[parameter.ParameterName], parameter);

                        try
                        {
                            // The value is skipped for a parameter stored as instance but found on
                            // the type, and when the storage types differ, since the value read in
                            // CompareTypeParameterValue is chosen by the Revit storage type. A
                            // storage-type mismatch is not flagged by itself.
                            if (parameter.comparisionResult == null || (parameter.comparisionResult != null && !parameter.comparisionResult.differentIsInstance))
                            {
                                if (parameters[parameter.ParameterName].StorageType == parameter.BuiltInStorageType)
                                {
                                    CompareTypeParameterValue(document, parameters[parameter.ParameterName], parameter);
                                }
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            if ((parameters[parameter.ParameterName].Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.REF_TABLE_FOR_TREE_NODES_DRAW_ORDER &&
                                (parameters[parameter.ParameterName].Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.FAMILY_SHARED &&
                                (parameters[parameter.ParameterName].Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.IFC_GUID &&
                                (parameters[parameter.ParameterName].Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.ASSEMBLY_ISO_FOR_COMPONENTS &&
                                (parameters[parameter.ParameterName].Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.ALL_MODEL_FAMILY_NAME)
                            {
                                if (parameter.comparisionResult == null)
                                {
                                    parameter.comparisionResult = new FamilyComparisionResult();
                                }

                                parameter.comparisionResult.differentParameterNotFound = true;
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Marks each stored oType that no Revit symbol matches with typeNotFound. It uses the same
        /// blank-name fallback and the same exact-or-case-insensitive name test as the per-symbol
        /// lookup. Flags are only added, so a type that matches keeps any earlier result. Example:
        /// stored types "A" and "B" against symbols "a" and "C" leave "A" matched and mark "B".
        /// </summary>
        private void CompareTypesWithFamilySymbols(Family family)
        {
            // Iterate family symbols (types)
            foreach (oType type in otypes)
            {
                // Comparision of family symbol (type)
                bool found = false;

                foreach (FamilySymbol symbol in family.Symbols)
                {
                    string symbolName = symbol.Name;

                    if (string.IsNullOrWhiteSpace(symbolName))
                    {
                        symbolName = family.Name;
                    }

                    // The exact test comes first, so a null TypeName throws only after it fails,
                    // in ToLower, and the caller's catch ends the comparison.
                    if (symbolName == type.TypeName || symbolName.ToLower() == type.TypeName.ToLower())
                    {
                        found = true;

                        break;
                    }
                }

                if (!found)
                {
                    if (type.comparisionResult == null)
                    {
                        type.comparisionResult = new FamilyComparisionResult();
                    }

                    type.comparisionResult.typeNotFound = true;
                }
            }
        }

        /// <summary>
        /// Gets an instance of a Revit family
        /// </summary>
        /// <param name="family">Revit family being compared to </param>
        /// <param name="document">Revit project document within which comparing is being done</param>
        /// <returns>An instance of the Revit family</returns>
        private static FamilyInstance GetInstanceOfFamily(Family family, Document document)
        {
            // Symbols are tried in enumeration order, and the first placed instance found is
            // returned. That instance may therefore belong to any symbol, yet the caller reuses it
            // for all of them. The method returns null when no symbol has a placed instance.
            foreach (FamilySymbol symbol in family.Symbols)
            {
                if (symbol != null)
                {
                    if (symbol.Id != null)
                    {
                        // The collector walks the whole document, and this filter passes only
                        // instances of the one symbol.
                        FamilyInstanceFilter familyInstanceFilter = new FamilyInstanceFilter(document, symbol.Id);

                        FilteredElementCollector collector = new FilteredElementCollector(document);

                        ICollection<Autodesk.Revit.DB.Element> collection = collector
                            .WherePasses(familyInstanceFilter)
                            .ToElements();

                        if (collection != null && collection.Count > 0)
                        {
                            foreach (Autodesk.Revit.DB.Element el in collection)
                            {
                                FamilyInstance instance = el as FamilyInstance;

                                // The symbol and family of the match are re-checked by their
                                // integer ids before the instance is returned.
                                if (instance != null && instance.Symbol.Id.IntegerValue == symbol.Id.IntegerValue && instance.Symbol.Family.Id.IntegerValue == symbol.Family.Id.IntegerValue)
                                {
                                    return instance;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Compares the family category of a Revit family to the category from the user interface file
        /// </summary>
        /// <param name="family">Revit family being compared</param>
        private bool CompareFamilyCategory(Family family)
        {
            // Returns true only when Revit has a non-blank category name that differs from
            // ocategory, case included, such as "Doors" against "doors". A missing or blank Revit
            // category never counts as a difference, even when ocategory is set.
            if (family != null)
            {
                if (family.FamilyCategory != null)
                {
                    if (!string.IsNullOrWhiteSpace(family.FamilyCategory.Name))
                    {
                        if (family.FamilyCategory.Name != ocategory)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the current value of a symbol parameter with the stored value, choosing the
        /// method by the Revit storage type, and marks differentTypeParameterValue on a mismatch.
        /// The caller reaches it only when the storage types agree, and it ignores the returned
        /// bool; the rest of the class reads the flag. Storage types outside the four cases, such
        /// as None, never differ.
        /// </summary>
        private bool CompareTypeParameterValue(Document doc, Parameter p, ParameterData parameter)
        {
            // Compare type properties for actual differences but avoid storage type comparisons which would already have detected a
            // significant enough difference
            bool differentFound = false;

            try
            {
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        {
                            double valDouble = p.AsDouble();

                            // Absolute values are compared with a 0.0001 tolerance, so the sign is
                            // ignored and -2.5 equals 2.5. Also 1.00005 equals 1.0, because the
                            // gap of 0.00005 is under the tolerance, while 1.0002 differs.
                            if (Math.Abs(Math.Abs(valDouble) - Math.Abs(parameter.ParameterApiValue)) > 0.0001)
                            {
                                differentFound = true;

                                break;
                            }
                            break;
                        }
                    case StorageType.ElementId:
                        {
                            ElementId elementId = p.AsElementId();

                            // ElementId values are compared by the referenced element's name with
                            // every space removed, so "Door Frame" equals "DoorFrame". A null
                            // element or a null stored value throws into the catch below.
                            Autodesk.Revit.DB.Element element = ElementInfoCS.GetElement(doc, elementId);

                            if (element.Name.Trim().Replace(" ", "") != parameter.ParameterValue.Trim().Replace(" ", ""))
                            {
                                differentFound = true;

                                break;
                            }
                            break;
                        }
                    case StorageType.Integer:
                        {
                            int val = p.AsInteger();

                            // Yes/No values are compared against the text of a bool. A value of 1
                            // maps to "true" and any other value to "false", matched
                            // case-insensitively, so a stored "True" equals 1 but a stored "1"
                            // does not.
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                            {
                                if (val == 1)
                                {
                                    if (System.Convert.ToString(true).Trim().ToLower() != parameter.ParameterValue.Trim().ToLower())
                                    {
                                        differentFound = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (System.Convert.ToString(false).Trim().ToLower() != parameter.ParameterValue.Trim().ToLower())
                                    {
                                        differentFound = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Other integers compare as decimal text after trimming, so a
                                // stored " 3 " equals 3 but "03" does not.
                                if (val.ToString().Trim() != parameter.ParameterValue.Trim())
                                {
                                    differentFound = true;
                                    break;
                                }
                            }
                            break;
                        }
                    case StorageType.String:
                        {
                            // Strings compare after trimming, with case included. A null from
                            // AsString throws into the catch below.
                            string val = p.AsString();

                            if (val.Trim() != parameter.ParameterValue.Trim())
                            {
                                differentFound = true;
                                break;
                            }
                            break;
                        }
                }
            }
            catch
            {
                // After any throw, a difference counts only when a value is stored but the Revit
                // parameter has none. Every other failure counts as equal.
                if (!string.IsNullOrEmpty(parameter.ParameterValue) && !p.HasValue)
                {
                    differentFound = true;
                }
            }

            // The flag is only added and never cleared, so an equal value does not undo an earlier
            // mismatch.
            if (differentFound)
            {
                if (parameter.comparisionResult == null)
                {
                    parameter.comparisionResult = new FamilyComparisionResult();
                }

                parameter.comparisionResult.differentTypeParameterValue = true;
            }

            return differentFound;
        }

        /// <summary>
        /// Assigns found differences to all family types of a family
        /// </summary>
        /// <param name="parameterName">Name of the parameter to which the different results are assigned to</param>
        /// <param name="differenceParameterGroup">Have a difference in parameter group</param>
        /// <param name="differenceBuiltInParam">Have a difference in built in parameter</param>
        /// <param name="differenceParameterType">Have a difference in parameter type</param>
        /// <param name="differenceParameterInstance">Have a difference in parameter instance</param>
        /// <param name="differenceParameterIsShared">Have a difference in parameter is shared setting</param>
        /// <param name="differenceParameterNotFound">Have a difference in parameter that was not found</param>
        private void AssignSameStatusForAllFamilyTypes(
            string parameterName,
            bool differenceParameterGroup,
            bool differenceBuiltInParam,
            bool differenceParameterType,
            bool differenceParameterInstance,
            bool differenceParameterIsShared,
            bool differenceParameterNotFound = false)
        {
            // Types must be non-null, since it is iterated without a check. For each type, only
            // the first stored parameter with the given name is changed, and its flags are only
            // ever set to true.
            foreach (oType type in Types)
            {
                if (type != null)
                {
                    if (type.Parameters != null)
                    {
                        // A null entry in type.Parameters throws when Count makes Where evaluate
                        // it.
                        IEnumerable<ParameterData> parameters = type.Parameters.Where(p => p.ParameterName == parameterName);

                        if (parameters != null)
                        {
                            if (parameters.Count() > 0)
                            {
                                ParameterData parameter = parameters.First();

                                if (parameter != null)
                                {
                                    if (parameter.comparisionResult == null)
                                    {
                                        parameter.comparisionResult = new FamilyComparisionResult();
                                    }

                                    if (differenceBuiltInParam)
                                    {
                                        parameter.comparisionResult.differentBuiltInParameter = true;
                                    }

                                    if (differenceParameterType)
                                    {
                                        parameter.comparisionResult.differentParameterType = true;
                                    }

                                    if (differenceParameterGroup)
                                    {
                                        parameter.comparisionResult.differentParameterGroup = true;
                                    }

                                    if (differenceParameterIsShared)
                                    {
                                        parameter.comparisionResult.differentIsShared = true;
                                    }

                                    if (differenceParameterInstance)
                                    {
                                        parameter.comparisionResult.differentIsInstance = true;
                                    }

                                    if (differenceParameterNotFound)
                                    {
                                        parameter.comparisionResult.differentParameterNotFound = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares a parameter with parameter data
        /// </summary>
        /// <param name="differenceParameterGroup">Reference variable indicating a difference was found in parameter group</param>
        /// <param name="differenceBuiltInParam">Reference variable indicating a difference was found in built in parameter</param>
        /// <param name="differenceParameterType">Reference variable indicating a difference was found in parameter type</param>
        /// <param name="differenceParameterInstance">Reference variable indicating a difference was found instance</param>
        /// <param name="p">Parameter to be compared</param>
        /// <param name="parameter">The parameter data whereby the parameter in question is compared to</param>
        private static void ComparaParameterToParameterData(
            ref bool differenceParameterGroup,
            ref bool differenceBuiltInParam,
            ref bool differenceParameterType,
            ref bool differenceParameterInstance,
            ref bool differenceParameterIsShared,
            Parameter p,
            ParameterData parameter,
            bool omitInstanceCheck = false)
        {
            // Parameter comparison piping
            if (parameter != null)
            {
                // Each of the five checks has its own try, so a failure in one skips only that
                // check; for example, a Definition that is not an InternalDefinition gives null
                // from the as cast. The ref flags are only ever set to true. The caller must
                // therefore start them as false, and afterwards they tell whether any call found
                // that kind of difference.
                if (p != null)
                {
                    try
                    {
                        if (parameter.BuiltInParam != (p.Definition as InternalDefinition).BuiltInParameter)
                        {
                            differenceBuiltInParam = true;

                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            if (differenceBuiltInParam)
                            {
                                parameter.comparisionResult.differentBuiltInParameter = true;
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        if (parameter.BuiltInParameterType != p.Definition.ParameterType)
                        {
                            differenceParameterType = true;

                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            if (differenceParameterType)
                            {
                                parameter.comparisionResult.differentParameterType = true;
                            }
                        }
                    }
                    catch { }
                    try
                    {
                        if (parameter.BuiltInParamGroup != p.Definition.ParameterGroup)
                        {
                            differenceParameterGroup = true;

                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            if (differenceParameterGroup)
                            {
                                parameter.comparisionResult.differentParameterGroup = true;
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        if (p.IsShared != parameter.isShared)
                        {
                            differenceParameterIsShared = true;

                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            if (differenceParameterIsShared)
                            {
                                parameter.comparisionResult.differentIsShared = true;
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // This check reads only the stored data, not p. With omitInstanceCheck
                        // false, any stored instance parameter is marked differentIsInstance,
                        // which fits when p was read from a symbol.
                        if (!omitInstanceCheck && parameter.ParameterIsInstance)
                        {
                            differenceParameterInstance = true;

                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            if (differenceParameterInstance)
                            {
                                parameter.comparisionResult.differentIsInstance = true;
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Runs the same five checks as the ref overload, each in its own try, but writes results
        /// only to parameter.comparisionResult. CompareTypeParameters and CompareInstanceParameters
        /// both use this overload. A result object is created only when some check differs, so
        /// matching metadata leaves comparisionResult untouched.
        /// </summary>
        private static void ComparaParameterToParameterData(
            Parameter p,
            ParameterData parameter,
            bool omitInstanceCheck = false)
        {
            // Parameter comparison piping
            if (parameter != null)
            {
                if (p != null)
                {
                    try
                    {
                        // When the Definition is not an InternalDefinition, the cast gives null
                        // and the catch skips only this check.
                        if (parameter.BuiltInParam != (p.Definition as InternalDefinition).BuiltInParameter)
                        {
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentBuiltInParameter = true;
                        }
                    }
                    catch { }

                    try
                    {
                        if (parameter.BuiltInParameterType != p.Definition.ParameterType)
                        {
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentParameterType = true;
                        }
                    }
                    catch { }
                    try
                    {
                        if (parameter.BuiltInParamGroup != p.Definition.ParameterGroup)
                        {
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentParameterGroup = true;
                        }
                    }
                    catch { }

                    try
                    {
                        if (p.IsShared != parameter.isShared)
                        {
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentIsShared = true;
                        }
                    }
                    catch { }

                    try
                    {
                        // With omitInstanceCheck false, any stored instance parameter is marked
                        // without looking at p. That is correct for CompareTypeParameters, which
                        // passes a parameter read from a symbol.
                        if (!omitInstanceCheck && parameter.ParameterIsInstance)
                        {
                            if (parameter.comparisionResult == null)
                            {
                                parameter.comparisionResult = new FamilyComparisionResult();
                            }

                            parameter.comparisionResult.differentIsInstance = true;
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
