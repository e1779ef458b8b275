/*
 * Builds the list of parameters a sort-mark configuration can offer for a set of Revit elements.
 * GetElementsWithUniqueObjectTypes first narrows the input to representative elements, one per
 * object type with extra entries for distinct rebar shapes. CollectParameters then gathers
 * instance and type parameters from each representative. It resolves the config's predefined and
 * Sort Mark parameters against the representative's instance, type, family, host or space, and
 * marks the room parameters as present. The predefined SMParameter objects live in
 * config.PredefinedParameters and are mutated in place: Exists and DisplayName are written there.
 * Those changes therefore outlive the call.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    class SMParameterAnalizer
    {
        /// <summary>
        /// Keeps the first element seen of each object type, but treats rebar per shape as well.
        /// For R1(type T, shape S1), R2(T, S1), R3(T, S2) and R4(T2, S1), it keeps R1, R3 and R4
        /// and drops R2. Input order is preserved.
        /// </summary>
        public static List<Element> GetElementsWithUniqueObjectTypes(List<Element> elements)
        {
            var elementsUniqueObjectTypes = new List<Element>();          
            // Object types seen so far; rebar and non-rebar elements share this set, so a type
            // first met on either kind counts as seen for both.
            var existingObjectTypeIds = new ElementSet();   // Tworzymy zbior identyfikatorow Element Type       
            // Rebar shapes seen so far across all rebar types, not per type.
            var existingRebarShapesIds = new ElementSet();  // Tworzymy zbior identyfikatorow Rebar Shape  

            foreach (var element in elements)
            {
                var objectType = element.GetObjectTypeAsElement();
                if (objectType != null)
                {
                    if (element is Rebar)
                    {
                        // W wypadku zbrojenia uwzględniane są odmianny kształtu kabla zbrojeniowego 
                        // Dzięi temu dopuszczone jest aby Rebar Type properties przez Rebars o tym samym 
                        // kształcie i innym typie użyty był tylko raz
                        // Zatem na różnie ukształtowane Rebars z tym samym Type nie są ustawione parametry z Rebar Type new Rebars                  
                        // Dzieki temu Rebars o wspólnych własnościach mogą też mieć różne wartości WeigthPerLength

                        var rebar = element as Rebar;
                        // A rebar whose shape cannot be resolved skips both sets and is always
                        // kept.
                        var shape = ElementInfoCS.GetRebarShape(rebar);
                        if (shape != null)
                        {
                            // A new type always keeps the rebar, and its shape is recorded too, so
                            // a later rebar of the same type and shape is dropped.
                            if (!existingObjectTypeIds.Contains(objectType))
                            {
                                elementsUniqueObjectTypes.Add(element);
                                existingObjectTypeIds.Insert(objectType);
                                if (!existingRebarShapesIds.Contains(shape))
                                {
                                    existingRebarShapesIds.Insert(shape);
                                }
                            }
                            else if (!existingRebarShapesIds.Contains(shape))
                            {
                                // The type was already seen, but this shape is new, so the rebar
                                // is kept as another representative.
                                elementsUniqueObjectTypes.Add(element);
                                existingRebarShapesIds.Insert(shape);
                            }
                        }
                        else
                        {
                            elementsUniqueObjectTypes.Add(element);
                        }
                    }
                    else
                    {
                        // Non-rebar elements are deduplicated by object type alone.
                        if (!existingObjectTypeIds.Contains(objectType))
                        {
                            elementsUniqueObjectTypes.Add(element);
                            existingObjectTypeIds.Insert(objectType);             // Dodajemy identyfikator nazwy Element Type do Element Set
                        }
                    }
                }
                else
                {
                    // Elements without an object type cannot be grouped and are each kept.
                    elementsUniqueObjectTypes.Add(element);
                }
            }            
            return elementsUniqueObjectTypes;
        }

        /// <summary>
        /// Prefix strings are localized once and passed down, so every display name built below has
        /// the form "Prefix: Name", e.g. "Type: Width".
        /// </summary>
        public static SMParameters CollectParameters(SMConfig config, List<Element> elements)
        {
            string prefixInstance = Localization.GetString("SortMark_ParameterPrefix_Instance", "Instance");
            string prefixType = Localization.GetString("SortMark_ParameterPrefix_Type", "Type");
            string prefixFamily = Localization.GetString("SortMark_ParameterPrefix_Family", "Family");
            string prefixHost = Localization.GetString("SortMark_ParameterPrefix_Host", "Host");
            string prefixSpace = Localization.GetString("SortMark_ParameterPrefix_Space", "Space");
            // Only representatives are scanned, which avoids reading the parameters of every
            // element of an already seen type.
            var elementsUniqueObjectTypes = GetElementsWithUniqueObjectTypes(elements);
            var buildInParameters = config.GetBuildInParameters();
            var customMarkPars = new SMParameters();
            // The Sort Mark parameter sits in its own collection so it can be resolved below
            // without being added to the returned list.
            customMarkPars.Add(config.PredefinedParameters.ParameterSortMark);
            var parameters = new SMParameters();
            // Built-in parameters from the config go in first, so they precede the element
            // parameters in the result.
            parameters.AddRangeIfNotContains(buildInParameters);
            foreach (var element in elementsUniqueObjectTypes)
            {                
                // Instance parameters come from the element itself, type parameters from its
                // object type. AddRangeIfNotContains merges repeats found on several
                // representatives.
                parameters.AddRangeIfNotContains(CollectElementPublicParameters(config, element, SMParameter.ParameterSource.Instance, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));
                var objectType = element.GetObjectTypeAsElement();
                if (objectType != null)
                {
                    parameters.AddRangeIfNotContains(CollectElementPublicParameters(config, objectType, SMParameter.ParameterSource.Type, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));
                }
                // Odnalezienie w Element predefiniowanych paramatrów i ustawienie dla nich odpowiednich nazw
                CollectCheckPredefinedParams(element, buildInParameters, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);
                // Odnalezienie parametru Sort Mark i ustawienie dla niego odpowiedniej nazwy
                CollectCheckPredefinedParams(element, customMarkPars, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);
                // Wszystkie parametry maja do tego odpowiednie właściwości
                config.PredefinedParameters.ParameterRoomNumber.Exists = true;
                // The room number and name are flagged as existing and added once any element is
                // processed. An empty element list therefore never adds them.
                parameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);
                config.PredefinedParameters.ParameterRoomName.Exists = true;
                parameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);

                // From/To room parameters are offered only when at least one representative is a
                // FamilyInstance.
                if (element is FamilyInstance)
                {
                    // Ustawiamy predefiniowane parametry
                    config.PredefinedParameters.ParameterFromRoomNumber.Exists = true;
                    parameters.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomNumber);
                    config.PredefinedParameters.ParameterFromRoomName.Exists = true;
                    parameters.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomName);
                    config.PredefinedParameters.ParameterToRoomNumber.Exists = true;
                    parameters.AddIfNotContains(config.PredefinedParameters.ParameterToRoomNumber);
                    config.PredefinedParameters.ParameterToRoomName.Exists = true;
                    parameters.AddIfNotContains(config.PredefinedParameters.ParameterToRoomName);
                }
            }
            
            // Runs after the loop, once every Exists flag set above and in
            // CollectCheckPredefinedParams is settled.
            parameters.RemoveNotExisting();
            return parameters;
        }

        /// <summary>
        /// Turns each readable parameter of one element into an SMParameter tagged with the given
        /// source and already flagged as existing.
        /// </summary>
        private static SMParameters CollectElementPublicParameters(SMConfig config, Element element,
            SMParameter.ParameterSource source, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
        {
            var parameters = new SMParameters();            
            foreach (Parameter par in element.Parameters)
            {
                // Only parameters with a value storage type qualify, which excludes
                // StorageType.None. A parameter named exactly "Level" is skipped.
                if ((par.StorageType == StorageType.Double
                    || par.StorageType == StorageType.Integer
                    || par.StorageType == StorageType.String
                    || par.StorageType == StorageType.ElementId)
                    && par.Definition.Name != "Level")
                {
                    var newParameter = new SMParameter();
                    newParameter.Type = SMParameter.ParameterType.Parameter;
                    // InternalName keeps the bare definition name, which
                    // CollectCheckPredefinedParams later uses for lookup by name. The prefix goes
                    // only into DisplayName.
                    newParameter.InternalName = par.Definition.Name;
                    
                    // Nader parametrom ZAWSZA znakdują się właściwe zrodła, 
                    // ale takie same paramatry mogą mieć różne znaczenia 
                    // dlatego nazywamy je inaczej
                    newParameter.Source = source;
                    switch (newParameter.Source)
                    {
                        // Instance parameters are labelled like "Instance: Mark" and type
                        // parameters like "Type: Mark", so equal names from instance and type stay
                        // distinguishable.
                        case SMParameter.ParameterSource.Instance: { newParameter.DisplayName = prefixInstance + ": " + par.Definition.Name; break; }
                        case SMParameter.ParameterSource.Type: { newParameter.DisplayName = prefixType + ": " + par.Definition.Name; break; }
                        case SMParameter.ParameterSource.Family: { newParameter.DisplayName = prefixFamily + ": " + par.Definition.Name; break; }
                        case SMParameter.ParameterSource.Host: { newParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + par.Definition.Name; break; }
                        case SMParameter.ParameterSource.HostType: { newParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + par.Definition.Name; break; }
                        case SMParameter.ParameterSource.Space: { newParameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + par.Definition.Name; break; }
                        default: { break; }
                    }

                    // Wykonujemy dodatkowe testy - ustaumy typ Storage i sprawdzmy czy istnieje
                    // dla parametru
                    newParameter.StorageType = (SMParameter.ParameterStorageType)(int)par.StorageType;
                    // ElementId values are displayed as strings, while StorageType keeps the Revit
                    // kind. Both casts go through the underlying integer, as does the comparison
                    // in CollectCheckPredefinedParams.
                    newParameter.DisplayType = (par.StorageType == StorageType.ElementId) ? 
                        SMParameter.ParameterStorageType.String : 
                        (SMParameter.ParameterStorageType)((int)par.StorageType);
                    // Ponieważ parametr został odnaleziony w Element Parameters
                    // no nie ma potrzeby dalszego sprawdzania czy istnieje
                    newParameter.Exists = true;                          
                    parameters.Add(newParameter);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Resolves each given parameter on the element its Source points to and, if found with a
        /// matching storage type, rewrites its DisplayName and sets Exists. It only ever sets
        /// Exists to true, so a parameter found on any one element stays flagged.
        /// </summary>
        private static void CollectCheckPredefinedParams(Element element, SMParameters parametersToCheck, string prefixInstance, string prefixType, string prefixFamily, 
            string prefixHost, string prefixSpace)
        {
            // Sprawdzanie predefiniowanych parametrów
            // Jeżeli nie występują w Instance (Element) mogą być w Type
            foreach (var parameter in parametersToCheck)
            {
                // If no target element can be resolved, for example Family on a
                // non-FamilyInstance, the parameter is left unchanged.
                Element parameterElement = null;
                switch (parameter.Source)
                {
                    case SMParameter.ParameterSource.Instance: { parameterElement = element; break; }
                    case SMParameter.ParameterSource.Type: { parameterElement = element.GetObjectTypeAsElement(); break; }
                    case SMParameter.ParameterSource.Family:
                        {
                            if (element is FamilyInstance)
                            {
                                var el = element as FamilyInstance;
                                if (el.Symbol != null)
                                {
                                    // Family parameters come from the family of the instance's
                                    // symbol; a null Symbol leaves the target unresolved.
                                    parameterElement = el.Symbol.Family;
                                }
                            }
                            break;
                        }
                    case SMParameter.ParameterSource.Host:
                        {
                            var elementInfo = ElementInfoCS.GetHostData(element);
                            parameterElement = elementInfo.HostElement;
                            break;
                        }
                    case SMParameter.ParameterSource.HostType:
                        {
                            var elementInfo = ElementInfoCS.GetHostData(element);
                            if (elementInfo.HostElement != null)
                            {
                                parameterElement = elementInfo.HostElement.GetObjectTypeAsElement();
                            }
                            break;
                        }
                    case SMParameter.ParameterSource.Space:
                        {
                            // Space lookup builds a full ElementInfoCS; the second argument is
                            // passed as true here.
                            var elementInfo = new ElementInfoCS(element, true);
                            parameterElement = elementInfo.Space;
                            break;
                        }

                }

                if (parameterElement != null)
                {
                    Parameter par = null;
                    switch (parameter.Type)
                    {
                        case SMParameter.ParameterType.Parameter:
                            {
                                // Plain parameters are looked up by their definition name, as
                                // stored in InternalName.
                                par = parameterElement.get_Parameter(parameter.InternalName);
                                break;
                            }
                        case SMParameter.ParameterType.BuildInParameter:
                            {
                                // Built-in parameters store the BuiltInParameter member name as
                                // InternalName. Enum.Parse throws if that text is not a member of
                                // the enum.
                                var builtInParameter = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), parameter.InternalName);
                                par = parameterElement.get_Parameter(builtInParameter);
                                break;
                            }
                    }
                    if (par != null)
                    {
                        // A parameter found under the same name but with a different storage type
                        // is not accepted, so its DisplayName and Exists stay as they were.
                        if ((int)par.StorageType == (int)parameter.StorageType)
                        {

                            switch (parameter.Source)
                            {
                                // The display name is rebuilt from the found definition's name.
                                // When several elements match, the last one processed wins.
                                case SMParameter.ParameterSource.Instance: { parameter.DisplayName = prefixInstance + ": " + par.Definition.Name; break; }
                                case SMParameter.ParameterSource.Type: { parameter.DisplayName = prefixType + ": " + par.Definition.Name; break; }
                                case SMParameter.ParameterSource.Family: { parameter.DisplayName = prefixFamily + ": " + par.Definition.Name; break; }
                                case SMParameter.ParameterSource.Host: { parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + par.Definition.Name; break; }
                                case SMParameter.ParameterSource.HostType: { parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + par.Definition.Name; break; }
                                case SMParameter.ParameterSource.Space: { parameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + par.Definition.Name; break; }
                                default: { break; }
                            }                            
                            parameter.Exists = true;
                        }
                    }
                }
            }
        }
    }
}
