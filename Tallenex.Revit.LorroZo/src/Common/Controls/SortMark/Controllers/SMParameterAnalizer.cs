/*
 * Gathers the parameters a user can pick for sort marking from a list of Revit elements.
 * CollectParameters first reduces the list to one representative per object type, with rebars also
 * split by shape. It then merges the config's built-in list, each representative's instance and
 * type parameters, and the predefined room entries. CollectCheckPredefinedParams finds the related
 * element for each predefined entry (instance, type, family, host, host type or space) and marks
 * the entry existing when a parameter of matching storage type is found there. Flags and display
 * names are written into SMParameter objects owned by the config, and non-existing entries are
 * dropped only after every representative is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;
using Tallenex.Revit.LorroZo.RevitSpecific;
using Tallenex.Revit.UnitUtilitiesLD.Groups.GroupInfo;
using Tallenex.Mui;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Controllers
{
  /// <summary>
  /// Holds no state; every member is static and works only on its arguments and the config passed
  /// in.
  /// </summary>
  class SMParameterAnalizer
  {
    /// <summary>
    /// Check element list and return elements only with unique
    /// Object Types.
    /// </summary>
    /// <param name="elements">Source elements list.</param>
    /// <returns>Result list.</returns>
    public static List<Element> GetElementsWithUniqueObjectTypes(
      List<Element> elements)
    {
      // Result order follows the input order, and each kept element is the first one that
      // introduced its type or rebar shape.
      List<Element> result = new List<Element>();
      // Two ElementSets serve as seen-sets, checked with Contains: one for object types and one
      // for rebar shapes.
      ElementSet checkTypes = new ElementSet();
      ElementSet checkRebarShapes = new ElementSet();
      foreach (Element element in elements)
      {
        Element type = ElementInfoCS.GetObjectTypeAsElement(element);
        // Elements with no object type are always kept, so duplicates among them are not removed.
        if (type != null)
        {
          // A rebar is kept when its type is new or its shape is new. Example: A(type T, shape
          // S1), B(T, S1), C(T, S2). A is kept and records T and S1, B is skipped, and C is kept
          // because S2 is new.
          if (element is Rebar)
          {
            Rebar rebar = element as Rebar;
            if (rebar.RebarShape != null)
            {
              if (! checkTypes.Contains(type))
              {
                result.Add(element);
                checkTypes.Insert(type);
                // The shape is recorded even when the rebar was kept for its type, so a later
                // rebar with the same type and shape is skipped.
                if (! checkRebarShapes.Contains(rebar.RebarShape))
                {
                  checkRebarShapes.Insert(rebar.RebarShape);
                }
              }
              else
              {
                if (! checkRebarShapes.Contains(rebar.RebarShape))
                {
                  result.Add(element);
                  checkRebarShapes.Insert(rebar.RebarShape);
                }
              }
            }
            else
            {
              // A rebar without a shape is always kept.
              result.Add(element);
            }
          }
          else
          {
            // Any other element is kept only if it is the first with its type.
            if (! checkTypes.Contains(type))
            {
              result.Add(element);
              checkTypes.Insert(type);
            }
          }
        }
        else
        {
          result.Add(element);
        }
      }
      return result;
    }

    /// <summary>
    /// Collect all available parameters.
    /// </summary>
    /// <param name="config">Current configuration.</param>
    /// <param name="elements">Elements to collect parameters from.</param>
    /// <returns>List of parameters.</returns>
    public static SMParameters CollectParameters(SMConfig config,
      List<Element> elements)
    {
      // Prefixes are localized once here and passed down, so every display name built below uses
      // the same words.
      string prefixInstance = Localization.GetString("SortMark_ParameterPrefix_Instance",
        "Instance");
      string prefixType = Localization.GetString("SortMark_ParameterPrefix_Type",
        "Type");
      string prefixFamily = Localization.GetString("SortMark_ParameterPrefix_Family",
        "Family");
      string prefixHost = Localization.GetString("SortMark_ParameterPrefix_Host",
        "Host");
      string prefixSpace = Localization.GetString("SortMark_ParameterPrefix_Space",
        "Space");

      // Reducing to unique types keeps parameter collection to one pass per distinct type rather
      // than per element.
      List<Element> uniqueElements =
        GetElementsWithUniqueObjectTypes(elements);
      SMParameters buildInParameters = config.GetBuildInParameters();
      // Wraps the single result-parameter entry so it can go through the same existence check as
      // the built-ins. It is checked here but never added to the result.
      SMParameters sortMarkParameters = new SMParameters();
      sortMarkParameters.Add(config.PredefinedParameters.ParameterSortMark);

      SMParameters result = new SMParameters();
      // Built-ins go into the result first, before they are checked inside the loop.
      result.AddRangeIfNotContains(buildInParameters);

      foreach (Element element in uniqueElements)
      {
        // Instance parameters are collected from the element and type parameters from its object
        // type. AddRangeIfNotContains keeps entries that repeat across representatives from being
        // added twice.
        result.AddRangeIfNotContains(CollectElementPublicParameters(config,
          element, SMParameter.ParameterSource.Instance, prefixInstance, prefixType,
          prefixFamily, prefixHost, prefixSpace));
        Element type = ElementInfoCS.GetObjectTypeAsElement(element);
        if (type != null)
        {
          result.AddRangeIfNotContains(CollectElementPublicParameters(config, type,
            SMParameter.ParameterSource.Type, prefixInstance, prefixType, prefixFamily,
            prefixHost, prefixSpace));
        }

        CollectCheckPredefinedParams(element, buildInParameters, prefixInstance,
          prefixType, prefixFamily, prefixHost, prefixSpace);

        CollectCheckPredefinedParams(element, sortMarkParameters, prefixInstance,
          prefixType, prefixFamily, prefixHost, prefixSpace);

        // The room entries are flagged existing for every representative, without looking at the
        // element.
        config.PredefinedParameters.ParameterRoomNumber.Exists = true;
        result.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);
        config.PredefinedParameters.ParameterRoomName.Exists = true;
        result.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);

        // From/To room entries are offered only when at least one representative is a
        // FamilyInstance.
        if (element is FamilyInstance)
        {
          config.PredefinedParameters.ParameterFromRoomNumber.Exists = true;
          result.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomNumber);
          config.PredefinedParameters.ParameterFromRoomName.Exists = true;
          result.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomName);
          config.PredefinedParameters.ParameterToRoomNumber.Exists = true;
          result.AddIfNotContains(config.PredefinedParameters.ParameterToRoomNumber);
          config.PredefinedParameters.ParameterToRoomName.Exists = true;
          result.AddIfNotContains(config.PredefinedParameters.ParameterToRoomName);
        }
      }

      // Filtering runs only after the loop, so the Exists flags from every representative are in
      // place before it. With an empty input list, only the built-in entries reach this filter.
      result.RemoveNotExisting();
      return result;
    }

    /// <summary>
    /// Collects all parameters for applicate element.
    /// </summary>
    /// <param name="config">Current configuration.</param>
    /// <param name="element">Element to collect parameters from.</param>
    /// <param name="source">Parameter source level.</param>
    /// <param name="prefixInstance">Prefix for instance parameters.</param>
    /// <param name="prefixType">Prefix for type parameters.</param>
    /// <param name="prefixFamily">Prefix for family parameters.</param>
    /// <param name="prefixHost">Prefix for host parameters.</param>
    /// <param name="prefixSpace">Prefix for space parameters.</param>
    /// <returns>Parameters for element.</returns>
    private static SMParameters CollectElementPublicParameters(SMConfig config,
      Element element, SMParameter.ParameterSource source, string prefixInstance,
      string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
    {
      SMParameters result = new SMParameters();

      // Every parameter of the element is visited; no filter by visibility or group is applied
      // here.
      foreach (Parameter parameter in element.Parameters)
      {
        // Parameters with any other storage type are skipped, as is any parameter whose definition
        // name is exactly "Level".
        if ((parameter.StorageType == StorageType.Double ||
          parameter.StorageType == StorageType.Integer ||
          parameter.StorageType == StorageType.String ||
          parameter.StorageType == StorageType.ElementId) &&
          parameter.Definition.Name != "Level")
        {
          // The internal name is the definition name, so later lookups for ParameterType.Parameter
          // entries go by name.
          SMParameter currentParameter = new SMParameter();
          currentParameter.Type = SMParameter.ParameterType.Parameter;
          currentParameter.InternalName = parameter.Definition.Name;
          currentParameter.Source = source;

          // This method is called only with the Instance and Type sources here. For example,
          // Instance with the definition "Comments" gives "Instance: Comments". Host and HostType
          // would both give "Instance: Host - " plus the name.
          switch (currentParameter.Source)
          {
            case SMParameter.ParameterSource.Instance:
              currentParameter.DisplayName = prefixInstance + ": " +
                parameter.Definition.Name;
              break;
            case SMParameter.ParameterSource.Type:
              currentParameter.DisplayName = prefixType + ": " +
                parameter.Definition.Name;
              break;
            case SMParameter.ParameterSource.Family:
              currentParameter.DisplayName = prefixFamily + ": " +
                parameter.Definition.Name;
              break;
            case SMParameter.ParameterSource.Host:
              currentParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " +
                parameter.Definition.Name;
              break;
            case SMParameter.ParameterSource.HostType:
              currentParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " +
                parameter.Definition.Name;
              break;
            case SMParameter.ParameterSource.Space:
              currentParameter.DisplayName = prefixInstance + ": " + prefixSpace +
                " - " + parameter.Definition.Name;
              break;
          }

          currentParameter.StorageType = parameter.StorageType;
          // ElementId is mapped to a fixed display value. Every other storage type is cast by its
          // integer value, so ParameterStorageType must keep the same numeric values as Revit's
          // StorageType for those members.
          currentParameter.DisplayType = (SMParameter.ParameterStorageType)
            (parameter.StorageType == StorageType.ElementId
              ?
              3
              :
              (int)parameter.StorageType);

          // Entries are marked existing right away because they were read directly from the
          // element.
          currentParameter.Exists = true;

          result.Add(currentParameter);
        }
      }
      return result;
    }

    /// <summary>
    /// Check parameters to exists and refresh the info.
    /// </summary>
    /// <param name="element">Current element.</param>
    /// <param name="parametersToCheck">Parameters for check.</param>
    /// <param name="prefixInstance">Prefix for instance parameters.</param>
    /// <param name="prefixType">Prefix for type parameters.</param>
    /// <param name="prefixFamily">Prefix for family parameters.</param>
    /// <param name="prefixHost">Prefix for host parameters.</param>
    /// <param name="prefixSpace">Prefix for space parameters.</param>
    private static void CollectCheckPredefinedParams(Element element,
      SMParameters parametersToCheck,
      string prefixInstance, string prefixType, string prefixFamily, string prefixHost,
      string prefixSpace)
    {
      // Updates each entry in place and returns nothing; callers see the changes through the
      // shared objects.
      foreach (SMParameter currentParameter in parametersToCheck)
      {
        // checkElement stays null when the related element cannot be found, for example with no
        // host, no space, or a non-FamilyInstance for the Family source. The entry is then left
        // unchanged.
        Element checkElement = null;
        switch (currentParameter.Source)
        {
          case SMParameter.ParameterSource.Instance:
            checkElement = element;
            break;
          case SMParameter.ParameterSource.Type:
            checkElement = ElementInfoCS.GetObjectTypeAsElement(element);
            break;
          case SMParameter.ParameterSource.Family:
            // The Family source resolves only for a FamilyInstance whose Symbol and Family are
            // both non-null.
            if (element is FamilyInstance)
            {
              FamilyInstance familyInstance = element as FamilyInstance;
              if (familyInstance.Symbol != null && familyInstance.Symbol.Family != null)
              {
                checkElement = familyInstance.Symbol.Family;
              }
            }
            break;
          case SMParameter.ParameterSource.Host:
            {
              ElementInfoCS instInfo = ElementInfoCS.GetHostData(element);
              checkElement = instInfo.HostElement;
            }
            break;
          case SMParameter.ParameterSource.HostType:
            {
              ElementInfoCS instInfo = ElementInfoCS.GetHostData(element);
              // The host type is looked up only when a host element exists.
              if (instInfo.HostElement != null)
              {
                checkElement = ElementInfoCS.GetObjectTypeAsElement(instInfo.HostElement);
              }
            }
            break;
          case SMParameter.ParameterSource.Space:
            {
              // The second constructor argument is passed as true; only the Space property of the
              // result is used.
              ElementInfoCS spaceInfo = new ElementInfoCS(element, true);
              checkElement = spaceInfo.Space;
            }
            break;
        }
        if (checkElement != null)
        {
          Parameter foundedParameter = null;
          // Calculated entries match no case here, so foundedParameter stays null and they are
          // never marked by this method.
          switch (currentParameter.Type)
          {
            case SMParameter.ParameterType.Parameter:
              foundedParameter = checkElement.get_Parameter(currentParameter.InternalName);
              break;
            case SMParameter.ParameterType.BuildInParameter:
              // Enum.Parse accepts both member names and numeric strings, so internal names built
              // with ToString on an integer cast parse back. A string that is neither throws
              // ArgumentException.
              BuiltInParameter builtInParameter = (BuiltInParameter)Enum.Parse(
                typeof(BuiltInParameter), currentParameter.InternalName);
              foundedParameter = checkElement.get_Parameter(
                builtInParameter);
              break;
          }
          // A match needs equal integer values of the Revit storage type and the entry's
          // StorageType. A parameter with the right name but a different storage type is treated
          // as absent.
          if (foundedParameter != null && (int)foundedParameter.StorageType ==
            (int)currentParameter.StorageType)
          {
            // The display name is rebuilt from the found definition name. This fills the null
            // display names of built-in entries with the Revit name under the same prefix scheme
            // as above.
            switch (currentParameter.Source)
            {
              case SMParameter.ParameterSource.Instance:
                currentParameter.DisplayName = prefixInstance + ": " +
                  foundedParameter.Definition.Name;
                break;
              case SMParameter.ParameterSource.Type:
                currentParameter.DisplayName = prefixType + ": " +
                  foundedParameter.Definition.Name;
                break;
              case SMParameter.ParameterSource.Family:
                currentParameter.DisplayName = prefixFamily + ": " +
                  foundedParameter.Definition.Name;
                break;
              case SMParameter.ParameterSource.Host:
                currentParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " +
                  foundedParameter.Definition.Name;
                break;
              case SMParameter.ParameterSource.HostType:
                currentParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " +
                  foundedParameter.Definition.Name;
                break;
              case SMParameter.ParameterSource.Space:
                currentParameter.DisplayName = prefixInstance + ": " + prefixSpace +
                  " - " + foundedParameter.Definition.Name;
                break;
            }
            // Exists is only ever set to true here. An entry found on any one representative stays
            // marked, even if later elements lack it.
            currentParameter.Exists = true;
          }
        }
      }
    }
  }
}
