/*
 * Inserts radiators under windows for one family symbol and fills their flow and pressure values.
 * Init must be called first; it stores the symbol, its document and the related window instances
 * that Execute works on. Execute runs only for imperial projects with accessible project
 * information. It collects the windows, asks RadiatorParameters for one entry per placement under
 * the layout chosen in the rule configuration, and places new instances for wall-hosted symbols.
 * It then writes the hydraulic values onto those instances and finally saves the record of
 * inserted radiators.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex;


using Tallenex.Revit.LE.Extentions.Calculate.Heating;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.Interfaces;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.Rules
{
  public class UnderWindowsPower : IRule
  {
    private ElementInfoCS _elementInfo4Symbol;
    private FamilySymbol _familySymbol;
    private Document _document;
    private List<ElementInfoCS> _relatedElements;

    /// <summary>
    /// Returns this on success and null on any exception. If the element is not a FamilySymbol, the
    /// cast gives null, reading its Document throws, the catch logs the error, and the method
    /// returns null.
    /// </summary>
    public IRule Init(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements)
    {
      try
      {
        _elementInfo4Symbol = elementInfo4Symbol;
        elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName);
        _familySymbol = elementInfo4Symbol.Element as FamilySymbol;
        _document = _familySymbol.Document;
        _relatedElements = relatedElements;

        return this;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }

      return null;

    }

    public bool Execute()
    {
      // Two guards run before any work: inaccessible project information stops the rule, and so
      // does any display unit system other than imperial, so the rule returns false for every
      // metric project.
      if (!DocumentManager.IsProjectInformationAccesibile(_familySymbol.Document, true))
      {
        return false;
      }
      if (_familySymbol.Document.DisplayUnitSystem != DisplayUnit.IMPERIAL)
      {
        return false;
      }
      FamilyHostingBehavior hostType = ElementInfoCS.GetFamilyHostingBehavior(_familySymbol);

      List<Element> foundWindows = new List<Element>();
      foreach (ElementInfoCS elementInfo in _relatedElements)
      {
        FamilyInstance fi = elementInfo.Element as FamilyInstance;
        // A related instance whose document is not reported as the active one stops the rule only
        // when the symbol is hosted; for a non-hosted symbol that window is still collected.
        if (!DocumentManager.IsActiveUIDocument(_familySymbol.Document, fi.Document))
        {
          if (hostType != FamilyHostingBehavior.None)
            return false;
        }
        RadiatorParameters.AddWindow(ref foundWindows, fi);
      }

      // This object gathers the placement data and the record of inserted radiators, and that
      // record is saved at the end of Execute.
      RadiatorParameters radiatorParameters = new RadiatorParameters(_document);
      var linkedDocumentInformation = DocumentManager.GetLinkedDocumentsInformation(_familySymbol.Document);
      radiatorParameters.LinkedDocumentInformationData = linkedDocumentInformation;
      radiatorParameters.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(_document, linkedDocumentInformation,true);

      List<RadiatorParameters.InserRadiatorData> radiatorsInfo = null;


      RulesConfigurationItem rulesConfigurationItem = _elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName) as RulesConfigurationItem;
      RuleParameterSet ruleParameters = rulesConfigurationItem.RuleParameters;
      // Any value other than the four handled below, including a null result, falls through to the
      // single-radiator branch, because string == with null is just false.
      string layoutRuleValue = ruleParameters.GetValueString("LayoutRuleValue");
      if (layoutRuleValue == "2") // double radiator no connector offset full width
      {
        radiatorParameters.MinimalRadiatorWidthPercent = 0.75;
        radiatorsInfo = radiatorParameters.GetData(_familySymbol, foundWindows, true);
      }
      else if (layoutRuleValue == "5")// double radiator connector offset 65% width
      {
        radiatorParameters.MinimalRadiatorWidthPercent = 0.65;
        radiatorsInfo = radiatorParameters.GetData(_familySymbol, foundWindows, true);
      }
      else if (layoutRuleValue == "3") // double radiator with connector offset full width
      {
        radiatorParameters.MinimalRadiatorWidthPercent = 0.75;

        radiatorsInfo = radiatorParameters.GetData(_familySymbol, foundWindows, true, true);
      }
      else if (layoutRuleValue == "4")// double radiator with connector offset 65% width
      {
        radiatorParameters.MinimalRadiatorWidthPercent = 0.65;

        radiatorsInfo = radiatorParameters.GetData(_familySymbol, foundWindows, true, true);
      }
      else // single radiator
      {
        radiatorsInfo = radiatorParameters.GetData(_familySymbol, foundWindows);
      }

      foreach (var radiatorInfo in radiatorsInfo)
      {
        FamilyInstance newFamilyInstance = null;
        // A new instance is placed only when the entry has no found radiator and the symbol is
        // wall-hosted; otherwise newFamilyInstance stays null for the steps below.
        if (string.IsNullOrEmpty(radiatorInfo.FoundRadiatorUid))
        {
          if (hostType == FamilyHostingBehavior.Wall)
          {
            RulesMain.InsetUnderWindow2SpatialElement(radiatorInfo.FamilySymbol as FamilySymbol, radiatorInfo.RelatedElement as FamilyInstance, ruleParameters, ref newFamilyInstance);
          }
        }

        // Any exception while handling one entry is caught here, so the loop goes on with the next
        // entry.
        try
        {
          RadiatorParameters radiatorParameters2 = new RadiatorParameters(newFamilyInstance,true);


          // The insertion is recorded on the outer RadiatorParameters, the one whose persisted
          // data is saved after the loop.
          radiatorParameters.AddInsertedRadiatorData(newFamilyInstance,radiatorInfo.RelatedElement,null);

          // The flow is computed by a RadiatorParameters built from the new instance, using the
          // power recalculated for this entry.
          double l_AllAnzNutzenNEU = radiatorParameters2.GetFlow(radiatorInfo.RecalculatedPower);

          try
          {
            // A failure writing the factor is ignored on its own, so the flow is still written.
            ElementInfoCS.SetParameterValue(newFamilyInstance, RadiatorParameters.FactorTC_ParameterName, radiatorInfo.FactorTC);
          }
          catch (Exception ex)
          {
          }
          ElementInfoCS.SetParameterValue(newFamilyInstance, RadiatorParameters.Flow_ParameterName, l_AllAnzNutzenNEU);

          // Regeneration sits between writing the flow and computing both pressure drops from that
          // same flow value; each drop has its own catch, so one failing does not stop the other.
          DocumentManager.RegenerateDocument(_document);
          try
          {

            double l_AllAnzDP1NEU = radiatorParameters2.GetPressureDropR(l_AllAnzNutzenNEU);
            ElementInfoCS.SetParameterValue(newFamilyInstance, RadiatorParameters.PressureDropR_ParameterName, l_AllAnzDP1NEU);
          }
          catch (Exception ex)
          {
          }
          try
          {

            double l_AllAnzDP2NEU = radiatorParameters2.GetPressureDropV(l_AllAnzNutzenNEU);
            ElementInfoCS.SetParameterValue(newFamilyInstance, RadiatorParameters.PressureDropV_ParameterName, l_AllAnzDP2NEU);
          }
          catch (Exception ex)
          {
          }

          DocumentManager.RegenerateDocument(_document);
        }
        catch (Exception ex)
        {
        }

      }

      // Saves the insertion records gathered during the loop, after all entries have been handled.
      radiatorParameters.InsertedRadiatorDataPersistenceData.Serialize(false);
      return true;
    }
  }
}
