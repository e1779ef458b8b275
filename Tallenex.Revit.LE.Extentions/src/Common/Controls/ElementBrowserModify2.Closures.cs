/*
 * Nested helper classes for ElementBrowserModify2. Each class carries its inputs in public fields
 * and exposes one or more small predicate or projection methods that the control can pass as
 * delegates. Callers must set the fields before calling a method, because no method checks its own
 * fields for null. The helpers cover category, zone and parameter matching, filtering grid rows
 * against a selected set, and running the set-zone menu action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Migrate2013.Schedules;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Run forwards the stored sender and e unchanged to the owner's menuItemSetZone_ClickTask,
        /// so the action can run later from a delegate that takes no arguments.
        /// </summary>
        private class SetZoneTask
        {
            public ElementBrowserModify2 owner;
            public object sender;
            public EventArgs e;

            internal void Run()
            {
                owner.menuItemSetZone_ClickTask(sender, e);
            }
        }

        private class CategoryMatcher
        {
            public Category selectedCat;

            /// <summary>
            /// Compares the two categories by Id, not by reference; a null selectedCat throws.
            /// </summary>
            internal bool Matches(Category x)
            {
                return x.Id == selectedCat.Id;
            }
        }

        private class SelectedRowsFilterA
        {
            public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

            /// <summary>
            /// The item is cast to DataRow and its "AGAElementHid" cell to ElementInfoCS, so any
            /// other item or cell type throws InvalidCastException. Membership is decided by the
            /// HashSet using ElementInfoCS equality.
            /// </summary>
            internal bool IsSelected(object a)
            {
                return selectedElementsFromCurrentGridView.Contains((ElementInfoCS) ((DataRow) a)["AGAElementHid"]);
            }
        }

        private class SelectedRowsFilterB
        {
            public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

            /// <summary>
            /// Same row test as SelectedRowsFilterA.
            /// </summary>
            internal bool IsSelected(object a)
            {
                return selectedElementsFromCurrentGridView.Contains((ElementInfoCS) ((DataRow) a)["AGAElementHid"]);
            }
        }

        private class SelectedRowsFilterC
        {
            public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

            /// <summary>
            /// Same row test as SelectedRowsFilterA.
            /// </summary>
            internal bool IsSelected(object a)
            {
                return selectedElementsFromCurrentGridView.Contains((ElementInfoCS) ((DataRow) a)["AGAElementHid"]);
            }
        }

        private class ParameterMatcherA
        {
            public Element element;
            public Parameter selectedParameterOriginal;

            /// <summary>
            /// Pairs a grid column with the parameter of the same name on element, so each column
            /// can be checked against the selected parameter.
            /// </summary>
            internal ColumnParameterPair<string, Parameter> CreatePair(DataGridViewColumn col)
            {
                return new ColumnParameterPair<string, Parameter>(col.Name, ElementInfoCS.GetParameter(element, col.Name));
            }

            internal bool IsCompatible(ColumnParameterPair<string, Parameter> p)
            {
#pragma warning disable 612,618
                return p.Param != null &&
                       (p.Param.StorageType == selectedParameterOriginal.StorageType ||
                        (selectedParameterOriginal.StorageType == StorageType.Integer &&
                         p.Param.StorageType == StorageType.Double &&
                         selectedParameterOriginal.Definition.ParameterType != ParameterType.YesNo) ||
                        (selectedParameterOriginal.StorageType == StorageType.Double &&
                         p.Param.StorageType == StorageType.Integer &&
                         p.Param.Definition.ParameterType != ParameterType.YesNo));
#pragma warning restore 612,618
            }
        }

        private class ParameterMatcherB
        {
            public Element element;
            public Parameter selectedParameterOriginal;

            /// <summary>
            /// Same pairing as ParameterMatcherA.
            /// </summary>
            internal ColumnParameterPair<string, Parameter> CreatePair(DataGridViewColumn col)
            {
                return new ColumnParameterPair<string, Parameter>(col.Name, ElementInfoCS.GetParameter(element, col.Name));
            }

            /// <summary>
            /// Same compatibility rules as ParameterMatcherA.IsCompatible.
            /// </summary>
            internal bool IsCompatible(ColumnParameterPair<string, Parameter> p)
            {
#pragma warning disable 612,618
                return p.Param != null &&
                       (p.Param.StorageType == selectedParameterOriginal.StorageType ||
                        (selectedParameterOriginal.StorageType == StorageType.Integer &&
                         p.Param.StorageType == StorageType.Double &&
                         selectedParameterOriginal.Definition.ParameterType != ParameterType.YesNo) ||
                        (selectedParameterOriginal.StorageType == StorageType.Double &&
                         p.Param.StorageType == StorageType.Integer &&
                         p.Param.Definition.ParameterType != ParameterType.YesNo));
#pragma warning restore 612,618
            }
        }

        private class ZoneIdMatcher
        {
            public Zone localZ;

            internal bool IsSameZone(Zone zn)
            {
                // Zones count as the same when their element ids have equal integer values, even
                // if they are different objects.
                return ((Element) zn).Id.IntegerValue == ((Element) localZ).Id.IntegerValue;
            }
        }

        private class ZoneNameMatcher
        {
            public string newZoneName;

            internal bool HasName(Zone x)
            {
                // Exact, case-sensitive name comparison; a null newZoneName matches only a null
                // name.
                return ((Element) x).Name == newZoneName;
            }
        }

        private class ParameterNameMatcher
        {
            public string parameterName;

            /// <summary>
            /// Matches and MatchesName give the same result; MatchesKey applies the same test to
            /// the keys of a dictionary of ParameterInfo.
            /// </summary>
            internal bool Matches(string x)
            {
                return x == parameterName;
            }

            internal bool MatchesKey(KeyValuePair<string, ParameterInfo> x)
            {
                return x.Key == parameterName;
            }

            internal bool MatchesName(string x)
            {
                return x == parameterName;
            }
        }

        private class SelectedRowsFilterD
        {
            public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

            internal bool IsSelected(object a)
            {
                return selectedElementsFromCurrentGridView.Contains((ElementInfoCS) ((DataRow) a)["AGAElementHid"]);
            }
        }

        private class SelectedRowsFilterE
        {
            public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

            internal bool IsSelected(object a)
            {
                return selectedElementsFromCurrentGridView.Contains((ElementInfoCS) ((DataRow) a)["AGAElementHid"]);
            }
        }

        private class ParameterKeyMatcher
        {
            public string parameterName;

            /// <summary>
            /// Same tests as ParameterNameMatcher, without MatchesName.
            /// </summary>
            internal bool Matches(string x)
            {
                return x == parameterName;
            }

            internal bool MatchesKey(KeyValuePair<string, ParameterInfo> x)
            {
                return x.Key == parameterName;
            }
        }

        private class SharedParameterMatcher
        {
            public ParameterInfo parameterInfo;

            internal bool IsSameShared(ParameterInfo x)
            {
                // Returns true only if the name from GetParameterInfoName for x equals
                // parameterInfo.Name, both are shared, and their SharedGUID values are equal. Any
                // other case returns false, so two non-shared parameters with the same name never
                // match.
                return ParameterInfoUtilities.GetParameterInfoName(x) == parameterInfo.Name && x.IsShared && parameterInfo.IsShared
                    ? x.SharedGUID == parameterInfo.SharedGUID
                    : false;
            }
        }
    }
}
