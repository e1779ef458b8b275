/*
 * Describes how one assembly view should be set up and applies that description to a Revit view.
 * SetViewByConfig runs its steps in a fixed order: scale, name, Fine detail level, the assembly
 * view type parameter, category hiding, then the optional view template. The static helpers check
 * their views for null and swallow any exception, so a failed step leaves the view partly
 * configured without reporting it. The document and created view are marked XmlIgnore, so only the
 * settings travel through XML.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using CsAc = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    public class AssemblyViewConfigItem
	{
        private ViewTemplateConfigItem _viewTemplate;
        /// <summary>
        /// Drives the default view name, which categories are hidden and the type value written
        /// into the view.
        /// </summary>
        public AssemblyViewType AssemblieViewType;
        [XmlIgnore]
        public View CreatedView;
        [XmlIgnore]
        public Document _doc;
        [DisplayName("View")]
        public string AssemblieViewTypeName { get { return AssemblieViewType.GetDescription(); } }

        [DisplayName("Create View")]
        public bool CreateView { get { return _createView; } set { _createView = value; } }
		private bool _createView = true;

        [DisplayName("View Name")]
        public string ViewName
        {
            // A blank stored name is replaced by the view type's description and kept, so later
            // reads return that text until a non-blank name is set.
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
        public int ViewScale { get { return _viewScale; } set { _viewScale = value; } }
        private int _viewScale = 20;

        [DisplayName("View Template")]
        public ViewTemplateConfigItem ViewTemplate { get { return _viewTemplate; } set { _viewTemplate = value; } }
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; fields keep their initializers
        /// (create view on, scale 20, empty name) and no view template is set.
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
            // A new item starts with a template entry for the same view type.
            _viewTemplate = new ViewTemplateConfigItem(viewType, null, false);
        }

		public void SetDoc(Document doc)
		{
			_doc = doc;
		}

		public void SetViewByConfig(View view)
		{
			// If ViewUtilities.SetViewScale or ViewTemplate.ApplyTo throws, this single catch
			// silently ends the sequence; the other steps catch their own exceptions.
			try
			{
				// set view scale
                ViewUtilities.SetViewScale( view, ViewScale );

                // view name
                SetViewName(view, ViewName);

                // detail level
                SetViewDetail(view, ViewDetailLevel.Fine);

                FillAssemblyViewTypeParameter(view);

                // hide categories
                HideCategoriesInView( view );
                // The template is applied last, after all the direct settings.
                if (ViewTemplate != null)
                {
                    ViewTemplate.ApplyTo(view);
                }
			}
			catch
			{
			}
		}


        #region Private Methods
        private void HideCategoriesInView(View view)
		{
			try
			{
				if (view != null)
				{
					// elevation_front
					// elevation_back
					if (this.AssemblieViewType == AssemblyViewType.ElevationFront || this.AssemblieViewType == AssemblyViewType.ElevationBack)
					{
						Category catWalls = view.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
						if (view.getVisibility(catWalls))
						{
							view.setVisibility(catWalls, false);
						}

						Category catParts = view.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Parts);
						if (view.getVisibility(catParts))
						{
							view.setVisibility(catParts, false);
						}
					}
				}
			}
			catch
			{
			}
		}

        private void FillAssemblyViewTypeParameter(View view)
		{
			try
			{
				if (view != null)
				{
					AssemblyViewTypeInfo.SetAssemblyViewType(view, this.AssemblieViewType);
				}
			}
			catch
			{
			}
		}

		public static AssemblyViewType GetViewType(View view)
		{
			// Invalid is returned for a null view or when reading the parameter throws.
			AssemblyViewType result = AssemblyViewType.Invalid;

			try
			{
				if (view != null)
				{
					result = AssemblyViewTypeInfo.GetAssemblyViewType(view);
				}
			}
			catch
			{
			}

			return result;
		}

		public static void CopyDetailLevel(View viewCopyTo, View viewCopyFrom)
		{
			try
			{
				if (viewCopyFrom != null && viewCopyTo != null)
				{
					// Fine is passed as the fallback value to the integer reader of the source
					// view's detail level.
					CsAc.SetParameterValue(viewCopyTo, BuiltInParameter.VIEW_DETAIL_LEVEL, CsAc.GetParameterValueAsInteger(viewCopyFrom, BuiltInParameter.VIEW_DETAIL_LEVEL, (int)ViewDetailLevel.Fine));
				}
			}
			catch
			{
			}
		}

        public static void SetViewDetail(View view, ViewDetailLevel detailLevels)
        {
            try
            {
                if (view != null)
                {
                    CsAc.SetParameterValue(view, BuiltInParameter.VIEW_DETAIL_LEVEL, (int)detailLevels);
                }
            }
            catch
            {
            }
        }

        public static void SetViewName(View view, string name)
        {
            try
            {
                // A blank name is skipped, so the view keeps its current name.
                if (view != null && !string.IsNullOrWhiteSpace(name))
                {
                    view.ViewName = name;
                }
            }
            catch
            {
            }
        }

		public static void HideViewsOnView(View view)
		{
			try
			{
				if (view != null)
				{
					//hide all view-related elements (text boxes, tags, etc.) in active view
					List<Element> elements = ViewUtilities.GetViewsBelongingToView(view);

					VisibilityUtilities.HideElements(view, elements);
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Unlike HideViewsOnView, the caller supplies the elements to hide.
        /// </summary>
        internal void HideViewsInView(List<Element> list, View view)
        {
            try
            {
                VisibilityUtilities.HideElements(view, list);
            }
            catch { }
        }

        internal static void CopyDetailNumber(View neededView, View templateView)
        {
            try
            {
                // Copies the dependent detail number as a string from templateView to neededView;
                // any exception, including one from a null view, is swallowed.
                CsAc.SetParameterValue(neededView,
                    BuiltInParameter.VIEW_DETAIL_NUMBER_DEPENDENT,
                    CsAc.GetParameterValueString(templateView, BuiltInParameter.VIEW_DETAIL_NUMBER_DEPENDENT));
            }
            catch { }
        }
        #endregion
    }
}
