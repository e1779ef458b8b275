/*
 * Combines the sprinkler virtual-grid filter and the hidden-group filter into one
 * LogicalAndSelectionFilter, built in the constructor. It passes every element check and every
 * reference check straight on to that combined filter.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace Tallenex.Revit.LE.Extentions.InsertElements.Sprinklers
{
    public class SprinklerMarkAndHiddenGroupSelectionFilter : ISelectionFilter
    {

        private Tallenex.FENNOTOR.ElementUtils.SelectionFilter.LogicalAndSelectionFilter filter;
        public bool AllowElement(Element elem)
        {
            return filter.AllowElement(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return filter.AllowReference(reference, position);
        }
        /// <summary>
        /// Both filters go into the list in a fixed order: the virtual-grid filter first, then the
        /// hidden-group filter.
        /// </summary>
        public SprinklerMarkAndHiddenGroupSelectionFilter()
        {
            List<ISelectionFilter> filters = new List<ISelectionFilter>();
            filters.Add(new SprinklerVirtualGridElementSelectionFilter());
            filters.Add(new HiddenGroupElementSelectionFilter());
            filter = new Tallenex.FENNOTOR.ElementUtils.SelectionFilter.LogicalAndSelectionFilter(filters);
        }
    }
}
