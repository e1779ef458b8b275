/*
 * Holds a Revit element together with a parameter id and a flag marking whether that parameter is
 * a total, all readable and replaceable through public properties.
 */
using Autodesk.Revit.DB;
using Tallenex;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;


#region Namespaces
using Tallenex.Gui;
using Autodesk.Revit.Exceptions;
using System.Windows.Forms;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Products;
#endregion

using WinForms = System.Windows.Forms;
using System.Windows;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
	public class ElementAndParameter
	{
		Element element;
		public Element Element
		{
			get { return element; }
			set { element = value; }
		}

		ElementId parameterId;
		public ElementId ParameterId
		{
			get { return parameterId; }
			set { parameterId = value; }
		}

        bool isTotalParameter;

        public bool IsTotalParameter
        {
            get { return isTotalParameter; }
            set { isTotalParameter = value; }
        }
		/// <summary>
		/// isTotalParameter defaults to false, so two-argument calls create non-total pairs. No
		/// argument is checked, so a null element or id is stored as given.
		/// </summary>
		public ElementAndParameter(Element element, ElementId parameterId, bool isTotalParameter = false)
		{
			this.element = element;
			this.parameterId = parameterId;
            this.isTotalParameter = isTotalParameter;
		}
	}
} //end of namespace
