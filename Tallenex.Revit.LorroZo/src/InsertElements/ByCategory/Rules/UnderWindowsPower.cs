using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.InsertElements.ByCategory.Interfaces;
using Tallenex.Revit.LorroZo.InsertElements.ByCategory.RulesConfiguration;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Calculate.Heating;

namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory.Rules
{
  public class UnderWindowsPower : IRule
  {
    Tallenex.Revit.LorroZo.Common.ElementInfoCS _elementInfo4Symbol;
    FamilySymbol _familySymbol;
    Document _document; // could be Family document in case of Family Symbol

    List<ElementInfoCS> _relatedElements;//user selected elements

    /// <summary>
    /// Returns null instead of throwing when setup fails, so callers must check the result before
    /// calling Execute.
    /// </summary>
    public IRule Init(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements) // by relatedElements one can get ElementIds, ElementTypes and in case of FamilyInstances FamilyHosts and rooms in which elements are located
    {
      try
      {
        _elementInfo4Symbol = elementInfo4Symbol;
        object dummyObj = elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName);
        _familySymbol = elementInfo4Symbol.Element as FamilySymbol; // This can not be null, previous validation
        _document = _familySymbol.Document;
        _relatedElements = relatedElements;
        return this;
      }
      catch(Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
      return null;
    }

    /// <summary>
    /// Returns false without inserting anything when project information cannot be reached, when
    /// display units are not imperial, or when a hosted family would be placed from a document
    /// other than the active one.
    /// </summary>
    public bool Execute() // call the main function that will do the work
    {
      if(!DocumentManager.IsProjectInformationAccesibile(_familySymbol.Document, true))
      {
        return false;
      }
      if(_familySymbol.Document.DisplayUnitSystem != DisplayUnit.IMPERIAL)
      {
        return false;
      }

      FamilyHostingBehavior fth = ElementInfoCS.GetFamilyHostingBehavior(_familySymbol);
      List<Element> elementsList = new List<Element>();
      foreach(ElementInfoCS eis in _relatedElements)
      {
        // Each related element is cast to a family instance with no null check, so a selected
        // element that is not one throws here.
        FamilyInstance fi = eis.Element as FamilyInstance;
        if(DocumentManager.IsActiveUIDocument(_familySymbol.Document,fi.Document) == false && fth != FamilyHostingBehavior.None)
        {
          return false;
        }
        RadiatorParameters.AddWindow(ref elementsList, fi);
      }

      //change radidator parameters on the family Document of the selected radiator family
      RadiatorParameters rp = new RadiatorParameters(_document);
      List<LinkedDocumentInformation> ldi = DocumentManager.GetLinkedDocumentsInformation(_familySymbol.Document);
      rp.LinkedDocumentInformationData = ldi;
      rp.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(_document, ldi, true);

      List<RadiatorParameters.InserRadiatorData> insertedItems = null; //the result
      
      // Layout rules 2 and 5 size the radiator to at least 75% and 65% of window width; 3 and 4 do
      // the same but limit placement to the outside heating plain; any other value turns both
      // options off.
      RulesConfigurationItem rulesConfigurationItem = _elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName) as RulesConfigurationItem;
      var ruleSet = rulesConfigurationItem.RuleParameters;
      string layoutRuleValue = ruleSet.GetValueString("LayoutRuleValue");
      if(layoutRuleValue == "2")//Under window with HEATING ON, 75% of window width
      {
        rp.MinimalRadiatorWidthPercent = 0.75;
        insertedItems = rp.GetData(_familySymbol, elementsList, true, false);
      }
      else if (layoutRuleValue == "5") //Under window with HEATING ON, 65%of window width
      {
        rp.MinimalRadiatorWidthPercent = 0.65;
        insertedItems = rp.GetData(_familySymbol, elementsList, true, false);
      }
      else if (layoutRuleValue == "3") //Under window with HEATING ON, 75% of window width, only outside heating plain
      {
        rp.MinimalRadiatorWidthPercent = 0.75;
        insertedItems = rp.GetData(_familySymbol, elementsList, true, true);
      }
      else if (layoutRuleValue == "4") //Under window with HEATING ON, 65% of window width, only outside heating plain
      {
        rp.MinimalRadiatorWidthPercent = 0.65;
        insertedItems = rp.GetData(_familySymbol, elementsList, true, true);
      }
      else
      {
        insertedItems = rp.GetData(_familySymbol, elementsList, false, false);
      }

      // Each item either reuses a radiator already recorded in the persisted data or inserts a new
      // one.
      foreach (RadiatorParameters.InserRadiatorData o in insertedItems)
      {
        FamilyInstance fi = null;
        if (string.IsNullOrEmpty(o.FoundRadiatorUid))
        {
          //InserRadiatorData has not been read from XML, so it has to be inserted
          switch (fth)
          {
            // New radiators are placed only for wall-hosted families; for any other hosting
            // behaviour fi stays null and the calculation below fails inside the outer try.
            case FamilyHostingBehavior.Wall: RulesMain.InsetUnderWindow2SpatialElement(o.FamilySymbol as FamilySymbol, o.RelatedElement as FamilyInstance, ruleSet, ref fi); break;
          }
        }
        try
        {
          RadiatorParameters frp = new RadiatorParameters(fi, true);

          //If existing Inserted radiator data has not been fount then add inserted radiator to InsertedRadiatorDataPersistence
          rp.AddInsertedRadiatorData(fi, o.RelatedElement, null);

          //write to parameters and do the calculations
          double flow = frp.GetFlow(o.RecalculatedPower);//recalculated power is in W witch iscompatible with received tempretarure difences
          try 
          {
            ElementInfoCS.SetParameterValue(fi, RadiatorParameters.FactorTC_ParameterName, o.FactorTC);          
          }
          catch(Exception ex)
          { 
            //if it is the no other type then one is selected
          }
          ElementInfoCS.SetParameterValue(fi, RadiatorParameters.Flow_ParameterName, flow);
          // Regenerating makes the written flow show up in the model before the next parameter is
          // set.
          DocumentManager.RegenerateDocument(_document);

          // Each pressure drop is set on its own, so when one cannot be calculated or written the
          // other is still recorded.
          try
          {
            double pressureDropR = frp.GetPressureDropR(flow);
            ElementInfoCS.SetParameterValue(fi, RadiatorParameters.PressureDropR_ParameterName, pressureDropR);
          }
          catch(Exception ex)
          {}
          try
          {
            double pressureDropV = frp.GetPressureDropV(flow);
            ElementInfoCS.SetParameterValue(fi, RadiatorParameters.PressureDropV_ParameterName, pressureDropV);
          }
          catch (Exception ex)
          { }
          // A failure anywhere for one radiator skips the rest of its calculations, and the loop
          // goes on to the next radiator.
          DocumentManager.RegenerateDocument(_document);
        }
        catch (Exception ex)
        {

        }
      }
      //Save the information about inserted radiators
      rp.InsertedRadiatorDataPersistenceData.Serialize(false); //it is not required to serialize here it; can be done also later

      return true;
    }
  }
}
