/*
 * Stores the view template for one assembly view type in a form XmlSerializer can write: integer
 * ID, unique ID, name, read-only flag and view type. After loading, call SetAllViewTemplates with
 * the document and its template list. It re-resolves the template by ID, falling back to the name,
 * and stores the resulting ID. Errors in lookups are swallowed and leave earlier values in place.
 */
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using Autodesk.Revit.UI;
using System.Windows;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    public class ViewTemplateConfigItem
    {
	    private string _viewTemplateUID = "";
	    private int _viewTemplateID = ElementId.InvalidElementId.IntegerValue;
	    private string _viewTemplateName = "";
	    private bool _readOnly = false;
	    private AssemblyViewType _assViewType = AssemblyViewType.Invalid;
	    /// <summary>
	    /// Set only by SetAllViewTemplates; until then it is null when the ViewTemplateId setter
	    /// calls UpdateTypeInfo.
	    /// </summary>
	    private Document _doc;
	    private List<ElementIdAndName> _allViewTemplates;

	    #region Public Properties

	    public AssemblyViewType AssViewType
	    {
		    get { return _assViewType; }
		    set { _assViewType = value; }
	    }

	    public bool ReadOnly
	    {
		    get { return _readOnly; }
		    set { _readOnly = value; }
	    }

	    public string ViewTemplateUID
	    {
		    get { return _viewTemplateUID; }
		    set { _viewTemplateUID = value; }
	    }

	    public int ViewTemplateID
	    {
		    get { return _viewTemplateID; }
		    set { _viewTemplateID = value; }
	    }


	    [XmlIgnore]
	    public ElementId ViewTemplateId
	    {
		    get { return new ElementId(ViewTemplateID); }
		    set
		    {
			    // Null is ignored. Any other value also refreshes the unique ID and name through
			    // UpdateTypeInfo.
			    if (value != null)
			    {
				    ViewTemplateID = value.IntegerValue;
				    UpdateTypeInfo(_doc);
			    }
		    }
	    }

	    public string ViewTemplateName
	    {
		    get { return _viewTemplateName; }
		    set { _viewTemplateName = value; }
	    }
	    #endregion Public Properties

	    #region C-tors
	    public ViewTemplateConfigItem()
	    {
	    }

	    public ViewTemplateConfigItem(AssemblyViewType assemblyViewType, View viewTemplate, bool readOnly = false)
	    {
		    AssViewType = assemblyViewType;
		    _readOnly = readOnly;
		    if (viewTemplate != null)
		    {
				    ViewTemplateId = viewTemplate.Id;
				    // Taken straight from the view, so it is filled even if the setter's refresh,
				    // run while _doc is still null, finds nothing. The name has no such fallback.
				    ViewTemplateUID = viewTemplate.UniqueId;
		    }
		    else
		    {
				ViewTemplateId = ElementId.InvalidElementId;
		    }
	    }
	    #endregion C-tors

	    #region Public functions

	    public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
	    {
		    try
		    {
			    View viewTemplate = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, ViewTemplateId) as View;
			    if (viewTemplate != null)
			    {
				    ViewTemplateUID = viewTemplate.UniqueId;
				    ViewTemplateName = viewTemplate.Name;
			    }
			    else if (ViewTemplateId == ElementId.InvalidElementId)
			    {
					ViewTemplateUID = "";
					ViewTemplateName = "";
			    }
		    }
		    catch
		    { }
	    }

	    [XmlIgnore]
	    public List<ElementIdAndName> AllViewTemplates { get { return _allViewTemplates; } set { _allViewTemplates = value; } }

	    public void SetAllViewTemplates(Document doc, List<ElementIdAndName> viewTemplates) 
	    {
		    _doc = doc;
		    _allViewTemplates = viewTemplates;
		    try
		    {
			    View viewTemplate = GetViewTemplate(_doc);

			    if (viewTemplate != null)
			    {
				    // Written to the field, not the property, so UpdateTypeInfo does not run and
				    // the unique ID and name stay as loaded.
				    _viewTemplateID = viewTemplate.Id.IntegerValue;
			    }
			    else
			    {
				    _viewTemplateID = ElementId.InvalidElementId.IntegerValue;
			    }
		    }
		    catch
		    {
		    }
	    }

	    internal View GetViewTemplate(Document doc)
	    {
		    try
		    {
			    View o = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, ViewTemplateId) as View;
			    if (o != null)
			    {
				    return o;
			    }
			    // Name fallback for an ID that does not resolve, such as one stored for another
			    // document. If no name matches, or the list is null, the resulting exception makes
			    // the method return null.
			    return (Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(doc, AllViewTemplates.Find((ElementIdAndName x) => x.Name == ViewTemplateName).ElementID) as View);
		    }
		    catch
		    {
		    }

		    return null;
	    }

	    public void ApplyTo(View view)
	    {
		    try
		    {
			    // Setting the template changes the document, so this needs an open transaction;
			    // otherwise the exception is swallowed and the view is unchanged.
			    if (view != null && ViewTemplateId != null && view.IsValidViewTemplate(ViewTemplateId))
			    {
				    view.ViewTemplateId = ViewTemplateId;
			    }
		    }
		    catch
		    {
		    }
	    }
	    #endregion Public functions
    }

}
