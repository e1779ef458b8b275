/*
 * Links an assembly view type to a view template and stores the template's integer id, UniqueId
 * and name so the link survives XML serialization. The ElementId property is excluded from
 * serialization and is derived from the integer id. SetAllViewTemplates supplies the document and
 * the candidate templates and resolves the template through GetViewTemplate, which tries the
 * stored id first and then the name. ApplyTo assigns the resolved id to a view when Revit accepts
 * it as that view's template.
 */
using System.Collections.Generic;

using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class ViewTemplateConfigItem
    {
        bool _readOnly = false;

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

        string _viewTemplateUID = "";

        public string ViewTemplateUID
        {
            get { return _viewTemplateUID; }
            set { _viewTemplateUID = value; }
        }

        /// <summary>
        /// -1 is the unset value until a template is assigned or resolved.
        /// </summary>
        int _viewTemplateID = -1;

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
                if (value != null)
                {
                    ViewTemplateID = value.IntegerValue;
                    UpdateTypeInfo(_doc);
                }
            }
        }

        string _viewTemplateName = "";

        public string ViewTemplateName
        {
            get { return _viewTemplateName; }
            set { _viewTemplateName = value; }
        }

        AssemblyViewType _assViewType = AssemblyViewType.Invalid;

        public ViewTemplateConfigItem() { }

        /// <summary>
        /// A null template stores the invalid element id instead of a template id.
        /// </summary>
        public ViewTemplateConfigItem(AssemblyViewType assemblyViewType, View viewTemplate, bool readOnly = false)
        {
            AssViewType = assemblyViewType;
            _readOnly = readOnly;
            if (viewTemplate != null )
            {
                ViewTemplateId = viewTemplate.Id;
                ViewTemplateUID = viewTemplate.UniqueId;
            }
            else
            {
                ViewTemplateId = ElementId.InvalidElementId ;

            }
        }

        /// <summary>
        /// Three cases: the id resolves to a View, so the UID and name are refreshed; the id is the
        /// invalid id, so both are cleared; or the id is valid but not found, so the stored UID and
        /// name are kept, which lets GetViewTemplate fall back on the name.
        /// </summary>
        public void UpdateTypeInfo(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                View elem = ElementInfoCS.GetElement(doc, ViewTemplateId) as View;
                if (elem != null)
                {
                    ViewTemplateUID = elem.UniqueId;
                    ViewTemplateName = elem.Name;
                }
                else if (ViewTemplateId == ElementId.InvalidElementId)
                {
                    ViewTemplateUID = "";
                    ViewTemplateName = "";
                }
            }
            catch { }
        } 


        [XmlIgnore]
        public List<ElementIdAndName> AllViewTemplates
        {
            get { return _allViewTemplates; }
            set { _allViewTemplates = value; }
        }



        private List<ElementIdAndName> _allViewTemplates;

        /// <summary>
        /// Sets the document and the candidate list, then writes the resolved id straight into the
        /// field without going through the setter, so the UID and name are not refreshed. If the
        /// stored id is missing from the document but the name matches a candidate, the id switches
        /// to that candidate's id.
        /// </summary>
        public void SetAllViewTemplates(Document doc, List<ElementIdAndName> viewTemplates)
        {
            _doc = doc;
            _allViewTemplates = viewTemplates;
            try
            {
                View viewTemplate = GetViewTemplate(_doc);
                if (viewTemplate != null)
                {
                    _viewTemplateID = viewTemplate.Id.IntegerValue;
                }
                else
                {
                    _viewTemplateID = ElementId.InvalidElementId.IntegerValue;
                }
            }
            catch { }
        }

        private Autodesk.Revit.DB.Document _doc;

        /// <summary>
        /// Tries the stored id first and falls back to the first candidate whose name equals
        /// ViewTemplateName; any exception during the fallback, such as a missing candidate list,
        /// results in null.
        /// </summary>
        internal Autodesk.Revit.DB.View GetViewTemplate(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                View viewTemplate = ElementInfoCS.GetElement(doc, ViewTemplateId) as View; 
                if (viewTemplate != null)
                {
                    return viewTemplate;
                }
                else
                {
                    return ElementInfoCS.GetElement(doc,
                        AllViewTemplates.Find(x => x.Name == ViewTemplateName).ElementID) as View;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Assigns the template only when the view accepts it as valid; otherwise the view is left
        /// unchanged, and exceptions are swallowed.
        /// </summary>
        public void ApplyTo(View view)
        {
            try
            {
                if (view != null)
                {
                    if (ViewTemplateId != null )
                    {
                        if (view.IsValidViewTemplate(ViewTemplateId))
                        {
                            view.ViewTemplateId = ViewTemplateId;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

    }


}
