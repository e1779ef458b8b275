/*
 * Extends the view settings with the title block and sheet number of an assembly sheet. The title
 * block is stored three ways, as unique id, integer id and name. GetTitleBlockId resolves it
 * against the document's title blocks, by id first and name second, and updates the stored id.
 * Calls that read the document use _doc, which is set by the constructor, SetDoc or
 * GetTitleBlockId.
 */
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
  public class AssemblyViewSheetConfigItem : AssemblyViewConfigItem
  {
    private AssemblyViewSheetNumberType _sheetNumberType;
    private string _titleBlockUID = "";
    /// <summary>
    /// -1 is the integer value of ElementId.InvalidElementId, so an unset item resolves to an
    /// invalid id.
    /// </summary>
    private int _titleBlockID = -1;
    private string _titleBlockName = "";

    public AssemblyViewSheetNumberType SheetNumberType
    {
      get
      {
        return this._sheetNumberType;
      }
      set
      {
        this._sheetNumberType = value;
      }
    }

    public string TitleBlockUID
    {
      get
      {
        return this._titleBlockUID;
      }
      set
      {
        this._titleBlockUID = value;
      }
    }

    public int TitleBlockID
    {
      get
      {
        return this._titleBlockID;
      }
      set
      {
        this._titleBlockID = value;
      }
    }

    [XmlIgnore]
    public ElementId TitleBlockId
    {
      get
      {
        // Built from the integer on each read; XmlIgnore keeps the Revit type out of the XML while
        // TitleBlockID carries the value.
        return new ElementId(this._titleBlockID);
      }
      set
      {
        if (value != null)
          this.TitleBlockID = value.IntegerValue;
        // Runs even when value is null, refreshing UID and name from _doc for whatever id is
        // stored.
        this.UpdateTypeInfo(this._doc);
      }
    }

    public string TitleBlockName
    {
      get
      {
        return this._titleBlockName;
      }
      set
      {
        this._titleBlockName = value;
      }
    }

    public AssemblyViewSheetConfigItem()
    {
    }

    public AssemblyViewSheetConfigItem(FamilySymbol titleBlock, AssemblyViewType viewType, bool createView, int viewScale, string viewName, Document doc)
      : base(viewType, createView, viewScale, viewName)
    {
      this._doc = doc;
      if (titleBlock == null)
        return;
      this._titleBlockUID = titleBlock.UniqueId;
      this._titleBlockID = titleBlock.Id.IntegerValue;
      this._titleBlockName = titleBlock.Name;
    }

    public void UpdateTypeInfo(Document doc)
    {
      try
      {
        Element element = ElementInfoCS.GetElement(doc, this.TitleBlockId);
        if (element == null)
          return;
        this.TitleBlockUID = element.UniqueId;
        this.TitleBlockName = element.Name;
      }
      catch
      {
      }
    }

    public ElementId GetTitleBlockId(Document doc)
    {
      this._doc = doc;
      try
      {
        FamilySymbolSet titleBlocks = doc.TitleBlocks;

        // look up by id first
        foreach (FamilySymbol familySymbol in titleBlocks)
        {
          if (this.TitleBlockId == familySymbol.Id)
            return familySymbol.Id;
        }

        // then fall back to the name
        foreach (FamilySymbol familySymbol in titleBlocks)
        {
          if (this.TitleBlockName == familySymbol.Name)
          {
            this._titleBlockID = familySymbol.Id.IntegerValue;
            return familySymbol.Id;
          }
        }

        // The stored id becomes invalid when neither lookup matches; an exception leaves it
        // unchanged; both cases return InvalidElementId.
        this._titleBlockID = ElementId.InvalidElementId.IntegerValue;
      }
      catch
      {
      }
      return ElementId.InvalidElementId;
    }

    public void SetSheetNumber(ViewSheet viewSheet, AssemblyInstance assemblyInstance)
    {
      try
      {
        if (assemblyInstance == null || viewSheet == null)
          return;
        string assemblyTypeName = assemblyInstance.AssemblyTypeName;
        // The sheet number changes only when the type name is non-blank and differs from the
        // current sheet number.
        if (!string.IsNullOrWhiteSpace(assemblyTypeName) && viewSheet.SheetNumber != assemblyTypeName)
          viewSheet.SheetNumber = assemblyTypeName;
      }
      catch
      {
      }
    }
  }
}
