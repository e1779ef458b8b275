namespace Tallenex.FENNOTOR.ElementUtils;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.Geometry;
using Geometry = Tallenex.MELVOTOR.Geometry;

/// <summary>
/// Utility functions for working with Revit elements.
/// </summary>
public class SelectionFilter
{
    /// <summary>
    /// Selection filter class to avoid duplicated objects to be selected.
    /// </summary>
    public class DistinctElementFiler : ISelectionFilter
    {
        /// <summary>
        /// A list of unique element IDs.
        /// </summary>
        public List<string> UniqueIds = new List<string>();

        /// <summary>
        /// Provides filtering for a distinct element of another selection filter.
        /// </summary>
        /// <param name="exludeIds">The ids to exlude.</param>
        /// <param name="selectionFilter">The filter for other elements.</param>
        public DistinctElementFiler(List<string> exludeIds, ISelectionFilter selectionFilter)
        {
            if (exludeIds != null)
            {
                // The caller's list is stored as is, not copied, so later changes to it by the
                // caller change which elements this filter excludes.
                UniqueIds = exludeIds;
            }

            _selectionFilter = selectionFilter;
        }

        private readonly ISelectionFilter _selectionFilter;

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                // The wrapped filter runs first; an element it rejects is rejected here whatever
                // the exclusion list holds. A null wrapped filter means only the exclusion list
                // applies.
                if (_selectionFilter != null && !_selectionFilter.AllowElement(elem))
                {
                    return false;
                }

                // Ids are compared case-insensitively by lowering both sides, so ids that differ
                // only in letter case count as the same element and the element is rejected.
                if (!UniqueIds.Any(guid => guid.ToLower() == elem.UniqueId.ToLower()))
                {
                    return true;
                }
            }
            catch
            {
                // quasi ...
            }

            // Reached when the id is in the exclusion list, or when the wrapped filter or the id
            // comparison throws; both cases reject the element.
            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            // References are always allowed, whatever the wrapped filter would say about them.
            return true;
        }
    }

    /// <summary>
    /// Selection filter for a Revit element.
    /// </summary>
    public class ElementFiler : ISelectionFilter
    {
        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                // An element without a category is rejected. This covers many internal or
                // non-model elements, so the filter keeps picks to categorized elements.
                if (elem?.Category != null)
                {
                    return true;
                }
            }
            catch
            {
                // ignore
            }       

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Selection filter for a nested Selection filter.
    /// </summary>
    public class NestedSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// The selection filter used in the nested selection.
        /// </summary>
        protected ISelectionFilter Filter;

        /// <summary>
        /// Selection filter for a nested selection filter.
        /// </summary>
        /// <param name="filter">The filter to be used in the selection.</param>
        public NestedSelectionFilter(ISelectionFilter filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// Selection filter for a nested selection filter without a filter.
        /// </summary>
        public NestedSelectionFilter()
        {
        }

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                if (elem != null)
                {
                    // The parameterless constructor leaves the filter null; calling this then
                    // throws, and the catch below turns that into a rejection, so such a filter
                    // rejects every element.
                    return Filter.AllowElement(elem);
                }
            }
            catch
            {
                // quasi
            }

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            // References are always rejected, even if the wrapped filter would allow them.
            return false;
        }
    }

    /// <summary>
    /// Selection filter for a Predicate.
    /// </summary>
    public class PredicateSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Selection filter for a Predicate.
        /// </summary>
        /// <param name="predicate">The predicate to be used in the filtering.</param>
        public PredicateSelectionFilter(Predicate<Element> predicate)
        {
            _filter = predicate;
        }

        private readonly Predicate<Element> _filter;

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                if (elem != null)
                {
                    // An exception thrown by the predicate is caught and treated as a rejection,
                    // so a throwing predicate never breaks the pick operation.
                    return _filter(elem);
                }
            }
            catch
            {
                return false;
            }
            
            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Selection filter for a Predicate.
    /// </summary>
    public class PredicatesSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Selection filter for a Predicates.
        /// </summary>
        /// <param name="predicates">The predicate to be used in the filtering.</param>
        public PredicatesSelectionFilter(IEnumerable<Predicate<Element>> predicates)
        {
            _predicates = predicates;
        }

        private readonly IEnumerable<Predicate<Element>> _predicates;

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                if (elem != null)
                {
                    // All predicates must pass, checked in order and stopping at the first
                    // failure. An empty sequence allows every non-null element. If the sequence is
                    // lazy it is enumerated again on each call.
                    return _predicates.All(predicate => predicate(elem));
                }
            }
            catch
            {
                // quasi
            }

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Selection filter for selection with needed category
    /// NeededCatId for example = Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions.CategoryExtensions.GetBuiltInCategoryId(BuiltInCategory.OST_Locations);.
    /// </summary>
    public class SelectionFilterWithNeededCategories : ISelectionFilter
    {
        /// <summary>
        /// The needed category ids for the selection.
        /// </summary>
        public List<long> NeededCatIds;

        /// <inheritdoc />
        public bool AllowElement(Element element)
        {
            // NeededCatIds must be set before use; if it is still null, Contains throws here and,
            // with no catch in this method, the exception reaches the caller.
            if (element?.Category != null
                && (NeededCatIds.Contains(element.Category.Id.IntOrLong())))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Logical OR filter instead of boolean OR with multiple predicates filter.
    /// </summary>
    public class LogicalOrSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// A List of selection filters.
        /// </summary>
        private readonly List<ISelectionFilter> _filters;

        /// <summary>
        /// Selection filter class for a logical OR selection.
        /// </summary>
        /// <param name="filters">The List of selectionfilter.</param>
        public LogicalOrSelectionFilter(List<ISelectionFilter> filters)
        {
            _filters = filters;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="filters">Array of selection filters.</param>
        public LogicalOrSelectionFilter(params ISelectionFilter[] filters)
        {
            _filters = filters.ToList();
        }

        /// <summary>
        /// Allow selection of an element for filters that are OR'd.
        /// </summary>
        /// <param name="elem">A revit element.</param>
        /// <returns>True/False.</returns>
        public bool AllowElement(Element elem)
        {
            // With an empty filter list no element is allowed. Filters are evaluated in order and
            // stop at the first one that allows the element.
            return _filters.Any(x => x.AllowElement(elem));
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="position">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Reference picks are rejected regardless of what the combined filters return for
            // references.
            return false;
        }
    }

    /// <summary>
    /// Logical AND filter instead of boolean AND with multiple predicates filter.
    /// </summary>
    public class LogicalAndSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// A List of selection filters.
        /// </summary>
        private readonly List<ISelectionFilter> _filters;

        /// <summary>
        /// Selection filter class for a logical AND selection.
        /// </summary>
        /// <param name="filters">The List of selectionfilter.</param>
        public LogicalAndSelectionFilter(List<ISelectionFilter> filters)
        {
            _filters = filters;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="filters">Array of selection filters.</param>
        public LogicalAndSelectionFilter(params ISelectionFilter[] filters)
        {
            _filters = filters.ToList();
        }

        /// <summary>
        /// Allow selection of an element for filters that are AND'd.
        /// </summary>
        /// <param name="elem">A revit element.</param>
        /// <returns>True/False.</returns>
        public bool AllowElement(Element elem)
        {
            // With an empty filter list every element is allowed, including null elements, since
            // All returns true on an empty sequence. Evaluation stops at the first filter that
            // rejects.
            return _filters.All(x => x.AllowElement(elem));
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="position">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Reference picks are rejected regardless of what the combined filters return for
            // references.
            return false;
        }
    }

    /// <summary>
    /// Predefined element filter for filtering for predefinned elements given with IEnumerable of revit elements.
    /// Use case for example elements that are going to be processed in successive way.
    /// 1. Flip, 2. Pixelate, 3. "whatever"...
    /// </summary>
    public class PredefinedElementFilter : ISelectionFilter
    {
        /// <summary>
        /// A List of allowed elements.
        /// </summary>
        private readonly List<Element> _allowedElements;

        /// <summary>
        /// A List of allowed element ids.
        /// </summary>
        private readonly List<ElementId> _allowedElementsIds;

        /// <summary>
        /// Selection filter for predefined elements.
        /// </summary>
        /// <param name="allowedElements">A List of revit elements.</param>
        public PredefinedElementFilter(List<Element> allowedElements)
        {
            // Only one of the two lists is ever set; which constructor was used decides whether
            // elements or ids are compared.
            _allowedElements = allowedElements;
        }

        /// <summary>
        /// Selection filter for predefined elements.
        /// </summary>
        /// <param name="allowedElementsIds">A List of element ids.</param>
        public PredefinedElementFilter(List<ElementId> allowedElementsIds)
        {
            _allowedElementsIds = allowedElementsIds;
        }

        /// <summary>
        /// Allow a revit element to be selected.
        /// </summary>
        /// <param name="element">The revit element.</param>
        /// <returns>True or false.</returns>
        public bool AllowElement(Element element)
        {
            if (element?.Category != null && IsElementAllowed(element))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if element is allowed to be selected.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <returns>True/False.</returns>
        private bool IsElementAllowed(Element element)
        {
            // The element list takes precedence; the id list is only checked when the element list
            // is null. When both are null no element is allowed.
            if (_allowedElements != null)
            {
                // Elements are matched by id, not by instance, so a different object for the same
                // model element still matches.
                return _allowedElements.Any(x => x.Id == element.Id);
            }
            else if (_allowedElementsIds != null)
            {
                return _allowedElementsIds.Any(x => x == element.Id);
            }

            return false;
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="refer">The reference.</param>
        /// <param name="point">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Selection filter for family instances.
    /// </summary>
    public class FamilyInstanceFilter : ISelectionFilter
    {
        /// <summary>
        /// Allow a revit element to be selected.
        /// </summary>
        /// <param name="element">The revit element.</param>
        /// <returns>True or false.</returns>
        public bool AllowElement(Element element)
        {
            if (element?.Category != null && IsElementAllowed(element))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Check if element is allowed to be selected.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <returns>True/False.</returns>
        private bool IsElementAllowed(Element element)
        {
            if (element is FamilyInstance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Contains no element references.
        /// </summary>
        /// <param name="refer">A reference.</param>
        /// <param name="point">A position.</param>
        /// <returns>Returns false allways.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Pipe filter for selection.
    /// </summary>
    public class PipeFilter : ISelectionFilter
    {
        /// <summary>
        /// Logical filter for what is allowed to be selected.
        /// </summary>
        /// <param name="element">A Revit element.</param>
        /// <returns>A boolean result value.</returns>
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (element.Category == null)
                {
                    return false;
                }

                // The category id is compared as a number against the built-in pipe category
                // value, which is negative; categories that are not built in have positive ids and
                // never match.
                if (element.Category.Id.IntOrLong() == (int)BuiltInCategory.OST_PipeCurves)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No element references.
        /// </summary>
        /// <param name="refer">A reference.</param>
        /// <param name="point">A position.</param>
        /// <returns>Returns false allways.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Element category filter for selection.
    /// </summary>
    public class ElementCategoryFilter : ISelectionFilter
    {
        /// <summary>
        /// Instance the element category filter with built in category.
        /// </summary>
        /// <param name="bic">The allowed built in category.</param>
        public ElementCategoryFilter(BuiltInCategory bic)
        {
            AllowedCategories = new BuiltInCategory[] { bic };
        }

        /// <summary>
        /// Allowed built in categories.
        /// </summary>
        protected BuiltInCategory[] AllowedCategories;

        /// <summary>
        /// Check if element must be as instance.
        /// </summary>
        protected bool CheckIfElementIsInstance;

        /// <summary>
        /// An additional function to check for additional predicates.
        /// </summary>
        protected Func<Element, bool> AdditionalElementCheck;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="allowedCategories">The allowed building in categories.</param>
        /// <param name="chekForInstance">Check for instance.</param>
        /// <param name="additionalElementCheck">The additional predicate function.</param>
        public ElementCategoryFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false, Func<Element, bool> additionalElementCheck = null)
        {
            AllowedCategories = allowedCategories;
            CheckIfElementIsInstance = chekForInstance;
            AdditionalElementCheck = additionalElementCheck;
        }

        /// <summary>
        /// Check for the element to be allowed to be added to the selection.
        /// </summary>
        /// <param name="element">The revit element to be filtered.</param>
        /// <returns>True or false is the elements category OK.</returns>
        public virtual bool AllowElement(Element element)
        {
            if (element != null)
            {
                // Element types are rejected before the category check, so only placed or model
                // elements pass even when a type shares an allowed category.
                if (element is ElementType)
                {
                    return false;
                }

                if (element.Category != null)
                {
                    // The first matching category decides the result; the remaining categories are
                    // not checked.
                    foreach (var bic in AllowedCategories)
                    {
                        if ((int)bic == element.Category.Id.IntOrLong())
                        {
                            var result = false;

                            if (!CheckIfElementIsInstance)
                            {
                                result = true;
                            }
                            else if (CheckIfElementIsInstance && element is FamilyInstance)
                            {
                                result = true;
                            }

                            // When an additional check is supplied, it must pass as well as the
                            // instance check.
                            if (AdditionalElementCheck != null)
                            {
                                result = result && AdditionalElementCheck(element);
                            }

                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="refer">The reference.</param>
        /// <param name="point">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Class for selecting curve driven elements, such as line based elements, grids, reference planes and levels.
    /// </summary>
    public class CurveDrivenElementsFilter : ISelectionFilter
    {
        /// <summary>
        /// Check if element is of the correct category.
        /// </summary>
        /// <param name="element">The Revit element.</param>
        /// <returns>True or false.</returns>
        public bool AllowElement(Element element)
        {
            if (element?.Category != null && IsElementAllowed(element))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if element is allowed based on the location.
        /// </summary>
        /// <param name="element">The Revit element.</param>
        /// <returns>True or false.</returns>
        private bool IsElementAllowed(Element element)
        {
            // Only straight location curves pass here; elements whose location is an arc or other
            // curve are rejected unless they are grids, reference planes or levels.
            if (element.Location is LocationCurve curve && curve.Curve is Line)
            {
                return true;
            }

            // Grids, reference planes and levels are allowed by type, independent of their
            // location.
            if (element is Grid)
            {
                return true;
            }

            if (element is ReferencePlane)
            {
                return true;
            }

            if (element is Level)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="refer">The reference.</param>
        /// <param name="point">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Selection filter class for model lines.
    /// </summary>
    public class ModelLineFilter : ISelectionFilter
    {
        /// <summary>
        /// Selection filer for <see cref="ModelLine"/>-s.
        /// </summary>
        /// <param name="element">The Revit element.</param>
        /// <returns>True or false.</returns>
        public bool AllowElement(Element element)
        {
            // Model lines are rejected if they have no category, although the type check alone
            // would otherwise admit them.
            if (element?.Category != null && element is ModelLine)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disallow selection of references.
        /// </summary>
        /// <param name="refer">The reference.</param>
        /// <param name="point">The xyz position.</param>
        /// <returns>Always false.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Door and window object selection filter for linked files.
    /// </summary>
    public class LinkedFileDoorWindowSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Gets or sets the builtin category to filter for.
        /// </summary>
        public int BuiltinCategory { get; set; }

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            if (elem?.Category != null)
            {
                // Structural connections pass alongside doors and windows. The BuiltinCategory
                // property is not read here; the allowed categories are fixed.
                if (elem.Category.Id.IntOrLong() == (int)BuiltInCategory.OST_Doors
                        || elem.Category.Id.IntOrLong() == (int)BuiltInCategory.OST_Windows
                        || elem.Category.Id.IntOrLong() == (int)BuiltInCategory.OST_StructConnections)
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Selection filter for filtering location line based elements.
    /// </summary>
    public class LocationLineBasedElementSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Return true if the element is location line based.
        /// </summary>
        /// <param name="element">A revit element.</param>
        /// <returns>Boolean.</returns>
        public bool AllowElement(Element element)
        {
            try
            {
                // Check if element is a location line based element.
                var locCurve = Geometry.LocationUtils.GetLocationCurve(element);
                // Any element for which a location curve is found passes; a null result, or an
                // exception from the lookup, rejects it.
                if (locCurve != null)
                {
                    return true;
                }
            }
            catch
            {
                // quasi
            }

            return false;
        }

        /// <summary>
        /// Reference selection filter.
        /// </summary>
        /// <param name="refer">The reference.</param>
        /// <param name="point">Point that is clicked.</param>
        /// <returns>False allways.</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Selection filter to filter multiple categories while selecting elements.
    /// </summary>
    public class SelectionFilterByCategory : ISelectionFilter
    {
        /// <summary>
        /// A list of categories to filter.
        /// </summary>
        private List<int> _categories;

        /// <summary>
        /// Indicates if the filter should be inverted.
        /// That means that the categories are excluded from the selection.
        /// </summary>
        private bool _inverse;

        /// <summary>
        /// Indicates if the references should be allowed (true) or rejected (false).
        /// </summary>
        private bool _allowReference;

        /// <summary>
        /// Creates an instance of <see cref="SelectionFilterByCategory"/>.
        /// </summary>
        /// <param name="categories">A <see cref="List{T}"/> of <see cref="int"/> <see cref="BuiltInCategory"/> ids.</param>
        /// <param name="inverse">Excludes the <paramref name="categories"/> instead of permitting them.</param>
        /// <param name="allowReference">Indicates if references should be allowed.</param>
        public SelectionFilterByCategory(List<int> categories, bool inverse = false, bool allowReference = false)
        {
            _categories = categories;
            _inverse = inverse;
            _allowReference = allowReference;
        }

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            try
            {
                // Elements whose category id is invalid are rejected in both modes, so inverting
                // the filter never admits them.
                if (elem?.Category != null && elem.Category.Id != ElementId.InvalidElementId)
                {
                    // In normal mode the element passes when its category is in the list; in
                    // inverse mode it passes when the category is in none of the entries. With an
                    // empty list, normal mode rejects everything and inverse mode allows every
                    // categorized element.
                    if ((!_inverse && _categories.Any(id => id == elem.Category.Id.IntOrLong()))
                        || (_inverse && _categories.All(id => id != elem.Category.Id.IntOrLong())))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // quasi
            }

            return false;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Reference picks return the flag given at construction, independent of the category
            // list.
            return _allowReference;
        }
    }

    /// <summary>
    /// Selection filter that allows only planar faces to be selected.
    /// </summary>
    public class PlanarFaceSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// The active document.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlanarFaceSelectionFilter"/> class.
        /// </summary>
        /// <param name="doc">The active document.</param>
        public PlanarFaceSelectionFilter(Document doc)
        {
            _doc = doc;
        }

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            // Every element passes, so picking is decided by the reference check alone.
            return true;
        }

        /// <inheritdoc />
        public bool AllowReference(Reference reference, XYZ position)
        {
            // A reference passes only when a face can be resolved from it in the stored document;
            // picks that resolve to no face are rejected.
            return GetFaceFromReference(reference) != null;
        }

        /// <summary>
        /// Returns a <see cref="Face"/> from a <see cref="Reference"/>.
        /// </summary>
        /// <param name="r">The <see cref="Reference"/></param>
        /// <returns>A <see cref="Face"/></returns>
        public FaceAndTransfom GetFaceFromReference(Reference r)
        {
            return FaceUtils.GetFaceFromReference(r, _doc);
        }
    }

    /// <summary>
    /// A general inverse selection filter.
    /// </summary>
    /// <param name="filter">The filter to be inverted.</param>
    public class InverseSelectionFilter(ISelectionFilter filter) : ISelectionFilter
    {
        private readonly ISelectionFilter _filter = filter;

        /// <summary>
        /// Checks if the element is selectable after inverting the filter.
        /// </summary>
        /// <param name="elem">The element to be checked.</param>
        /// <returns>Returns true if the element is selectable else false.</returns>
        public bool AllowElement(Element elem)
        {
            // The wrapped filter's result is negated as is, so anything it rejects passes here;
            // for example null or uncategorized elements rejected by a wrapped category filter
            // become selectable.
            return !_filter.AllowElement(elem);
        }

        /// <summary>
        /// Checks if the reference is selectable after inverting the filter.
        /// </summary>
        /// <param name="reference">The reference to be checked.</param>
        /// <param name="position">The position of the reference.</param>
        /// <returns>True if refernce is selectable else false.</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            // References are inverted too; wrapping a filter that always rejects references makes
            // every reference selectable.
            return !_filter.AllowReference(reference, position);
        }
    }
}
