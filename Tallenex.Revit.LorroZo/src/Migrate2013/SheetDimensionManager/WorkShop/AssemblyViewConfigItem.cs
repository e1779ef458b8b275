/*
 * Holds settings for assembly views and their sheets in a form that XmlSerializer can store, with
 * the document, the created view and the ElementId wrapper excluded. AssemblyViewConfigItem holds
 * a view type, a create flag, a name, a scale and a template, and SetViewByConfig applies them to
 * a created view through the static parameter helpers. AssemblyViewSheetConfigItem adds a title
 * block recorded by integer id, unique id and name, and resolves it against the document's title
 * blocks. Nearly every member catches and discards exceptions, so a failed step leaves the view or
 * item partly updated with no report.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Assembly;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class AssemblyViewConfigItem
    {
        /// <summary>
        /// Not serialized, so after deserialization SetDoc or GetTitleBlockId must supply the
        /// document before the TitleBlockId setter can refresh the title block info.
        /// </summary>
        [XmlIgnore]
        public Document _doc;
        [DisplayName("View")]
        public string AssemblieViewTypeName
        {
            // Getter only, so XmlSerializer skips it; it shows the enum's description to the user.
            get { return AssemblieViewType.GetDescription(); }
        }
        /// <summary>
        /// A public field so XmlSerializer stores it; the parameterless constructor leaves it at
        /// the enum's default.
        /// </summary>
        public AssemblyViewType AssemblieViewType;
        [DisplayName("Create View")]
        public bool CreateView
        {
            get { return _createView; }
            set { _createView = value; }
        }
        private bool _createView = true;
        [DisplayName("View Name")]
        public string ViewName
        {
            // A blank or whitespace name is replaced by the view type description on first read
            // and kept, so SetViewByConfig never receives an empty name from here.
            get
            {
                if (string.IsNullOrWhiteSpace(_viewName))
                {
                    _viewName = AssemblieViewType.GetDescription();
                }
                return _viewName;
            }
            set { _viewName = value; }
        }
        private string _viewName = "";
        [DisplayName("View Scale 1:")]
        public int ViewScale
        {
            get { return _viewScale; }
            set { _viewScale = value; }
        }
        private int _viewScale = 20;
        [XmlIgnore]
        public View CreatedView;
        private ViewTemplateConfigItem _viewTemplate;
        [DisplayName("View Template")]
        public ViewTemplateConfigItem ViewTemplate
        {
            get { return _viewTemplate; }
            set { _viewTemplate = value; }
        }
        /// <summary>
        /// Needed by XmlSerializer; it leaves ViewTemplate null, which makes SetViewByConfig skip
        /// applying a template.
        /// </summary>
        public AssemblyViewConfigItem()
        {
        }

        public AssemblyViewConfigItem(AssemblyViewType viewType, bool createView, int viewScale, string viewName)
        {
            AssemblieViewType = viewType;

            _createView = createView;
            _viewScale = viewScale;
            _viewName = viewName;
            // Each item starts with its own template settings tied to the same view type.
            _viewTemplate = new ViewTemplateConfigItem(viewType, null, false);

        }
        public void SetDoc(Autodesk.Revit.DB.Document doc)
        {
            _doc = doc;
        }
        /// <summary>
        /// The steps share one try block, so an exception from one skips all later steps; the
        /// template is applied after scale, name, detail level and category visibility have been
        /// set.
        /// </summary>
        public void SetViewByConfig(View view)
        {
            try
            {
                ViewUtilities.SetViewScale(view, ViewScale);
                SetViewName(view, this.ViewName);
                SetViewDetail(view, ViewDetailLevel.Fine);
                FillAssemblyViewTypeParameter(view);
                HideCategoriesInView(view);
                if (ViewTemplate != null)
                {
                    this.ViewTemplate.ApplyTo(view);
                }
            }
            catch
            {

            }
        }
        private void HideCategoriesInView(View view)
        {
            try
            {
                if (view != null)
                {
                    // Only front and back elevations hide walls and constraints; every other view
                    // type keeps its category visibility.
                    if ((this.AssemblieViewType == AssemblyViewType.ElevationFront) ||
                        (this.AssemblieViewType == AssemblyViewType.ElevationBack))
                    {
                        Category walls = view.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
                        // A category is switched off only while it is visible, so categories
                        // already hidden are left alone.
                        if (view.getVisibility(walls))
                        {
                            view.setVisibility(walls, false);
                        }
                        Category constraints = view.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Constraints);
                        if (view.getVisibility(constraints))
                        {
                            view.setVisibility(constraints, false);
                        }
                    }
                }
            }
            catch
            { }
        }

        private void FillAssemblyViewTypeParameter(View view)
        {
            try
            {
                if (view != null)
                {
                    AssemblyViewTypeInfo.SetAssemblyViewType(view, AssemblieViewType);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Returns Invalid for a null view or when reading the stored type fails.
        /// </summary>
        public static AssemblyViewType GetViewType(View view)
        {
            AssemblyViewType type = AssemblyViewType.Invalid;
            try
            {
                if (view != null)
                {
                    type = AssemblyViewTypeInfo.GetAssemblyViewType(view);
                }
            }
            catch
            { }
            return type;
        }
        /// <summary>
        /// Target view first, source second; nothing happens unless both are non-null.
        /// </summary>
        public static void CopyDetailLevel(View viewCopyTo, View viewCopyFrom)
        {
            try
            {
                if ((viewCopyFrom != null) && (viewCopyTo != null))
                {
                    ElementInfoCS.SetParameterValue(viewCopyTo,
                                                    BuiltInParameter.VIEW_DETAIL_LEVEL,
                                                    ElementInfoCS.GetParameterValueAsInteger(viewCopyFrom, BuiltInParameter.VIEW_DETAIL_LEVEL, 3));
                }
            }
            catch
            { }
        }
        public static void SetViewDetail(View view, ViewDetailLevel detailLevels)
        {
            try
            {
                if (view != null)
                {
                    // The enum value is cast to int and written straight into the
                    // VIEW_DETAIL_LEVEL parameter.
                    ElementInfoCS.SetParameterValue(view, BuiltInParameter.VIEW_DETAIL_LEVEL, (int)detailLevels);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Blank names are ignored; if Revit rejects the name, for example because another view
        /// already uses it, the exception is caught and the view keeps its old name.
        /// </summary>
        public static void SetViewName(View view, string name)
        {
            try
            {
                if ((view != null) && (!string.IsNullOrWhiteSpace(name)))
                {
                    view.ViewName = name;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Hides whatever ViewUtilities reports as views belonging to this view, inside the view
        /// itself.
        /// </summary>
        public static void HideViewsOnView(View view)
        {
            try
            {
                if (view != null)
                {
                    List<Element> viewList = ViewUtilities.GetViewsBelongingToView(view);
                    VisibilityUtilities.HideElements(view, viewList);
                }
            }
            catch
            { }
        }

        internal void HideViewsInView(List<Element> list, View view)
        {
            try
            {
                VisibilityUtilities.HideElements(view, list);
            }
            catch
            { }
        }

        /// <summary>
        /// Copies the detail number text from templateView onto neededView.
        /// </summary>
        internal static void CopyDetailNumber(View neededView, View templateView)
        {
            try
            {
                ElementInfoCS.SetParameterValue(neededView,
                                                BuiltInParameter.VIEWER_DETAIL_NUMBER,
                                                ElementInfoCS.GetParameterValueString(templateView, BuiltInParameter.VIEWER_DETAIL_NUMBER));
            }
            catch
            { }
        }

    }

    public class AssemblyViewSheetConfigItem : AssemblyViewConfigItem
    {
        private AssemblyViewSheetNumberType _sheetNumberType;

        public AssemblyViewSheetNumberType SheetNumberType
        {
            get { return this._sheetNumberType; }
            set { this._sheetNumberType = value; }
        }
        public string TitleBlockUID
        {
            get { return this._titleBlockUID; }
            set { this._titleBlockUID = value; }
        }
        /// <summary>
        /// The integer id is what serializes; the ElementId wrapper below is XmlIgnore and rebuilt
        /// from it on each read.
        /// </summary>
        public int TitleBlockID
        {
            get { return this._titleBlockID; }
            set { this._titleBlockID = value; }
        }
        private string _titleBlockUID = "";
        /// <summary>
        /// -1 is the integer value of ElementId.InvalidElementId, so an item with no title block
        /// resolves to an invalid id.
        /// </summary>
        private int _titleBlockID = -1;
        [XmlIgnore]
        public ElementId TitleBlockId
        {
            get { return new ElementId(this._titleBlockID); }
            // A null value leaves the stored id unchanged but still triggers a refresh from _doc;
            // if that lookup fails or finds nothing, UniqueId and name stay as they were.
            set
            {
                if (value != null)
                {
                    TitleBlockID = value.IntegerValue;
                }
                UpdateTypeInfo(this._doc);
            }
        }
        public string TitleBlockName
        {
            get { return this._titleBlockName; }
            set { this._titleBlockName = value; }
        }
        private string _titleBlockName = "";
        public AssemblyViewSheetConfigItem()
            : base()
        {

        }

        public AssemblyViewSheetConfigItem(FamilySymbol titleBlock, AssemblyViewType viewType, bool createView, int viewScale, string viewName, Document doc)
            : base(viewType, createView, viewScale, viewName)
        {
            _doc = doc;
            if (titleBlock != null)
            {
                this._titleBlockUID = titleBlock.UniqueId;
                this._titleBlockID = titleBlock.Id.IntegerValue;
                this._titleBlockName = titleBlock.Name;
            }
        }
        /// <summary>
        /// Refreshes the unique id and name from the element at the current id; they are left
        /// unchanged when no element is found.
        /// </summary>
        public void UpdateTypeInfo(Document doc)
        {
            try
            {
                Element titleBlockElement = ElementInfoCS.GetElement(doc, TitleBlockId);
                if (titleBlockElement != null)
                {
                    TitleBlockUID = titleBlockElement.UniqueId;
                    TitleBlockName = titleBlockElement.Name;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Looks for a title block first by stored id, then by stored name, and also records doc
        /// for later use. A name match rewrites the stored id, so later calls match by id; for
        /// example, a stored id missing from this document with a name matching a type whose id is
        /// 678 returns 678 and stores 678. With no match the stored id becomes invalid and
        /// InvalidElementId is returned.
        /// </summary>
        public ElementId GetTitleBlockId(Document doc)
        {
            _doc = doc;
            try
            {
                FamilySymbolSet titleBlockTypes = doc.TitleBlocks;
                if (titleBlockTypes.Size != 0)
                {
                    foreach (FamilySymbol fs in titleBlockTypes)
                    {
                        if (TitleBlockId == fs.Id)
                        {
                            return fs.Id;
                        }
                    }
                }
                if (titleBlockTypes.Size != 0)
                {
                    foreach (FamilySymbol fs in titleBlockTypes)
                    {
                        if (TitleBlockName == fs.Name)
                        {
                            _titleBlockID = fs.Id.IntegerValue;
                            return fs.Id;
                        }
                    }
                }
                // Reached only when neither id nor name matched, or when the document has no title
                // blocks.
                _titleBlockID = ElementId.InvalidElementId.IntegerValue;


            }
            catch
            {
            }
            return ElementId.InvalidElementId;

        }
        /// <summary>
        /// The sheet number becomes the assembly's type name when that name is not blank and
        /// differs; if Revit rejects it, the sheet keeps its old number.
        /// </summary>
        public void SetSheetNumber(ViewSheet viewSheet, Autodesk.Revit.DB.AssemblyInstance assemblyInstance)
        {
            try
            {
                if ((assemblyInstance != null) && (viewSheet != null))
                {
                    string sheetNumber = assemblyInstance.AssemblyTypeName;
                    if ((!string.IsNullOrWhiteSpace(sheetNumber)) && (viewSheet.SheetNumber != sheetNumber))
                    {

                        viewSheet.SheetNumber = sheetNumber;
                    }
                }
            }
            catch
            { }
        }

    }
}
