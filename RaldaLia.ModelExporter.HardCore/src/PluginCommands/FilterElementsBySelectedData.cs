/*
 * Narrows the shared element list either to the rows that match the user's marked cells or to the
 * rows that do not, depending on the filter type. The matching runs through the async executor,
 * and the resulting array then replaces the collection's Coll.
 */
using System;
using System.Linq;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class FilterElementsBySelectedData : ICommand
    {
        GenericObservableArrayModel<IElementModel> _elements;
        IItemMarker _marker;

        IAsyncExecutor _exe;

        public string Name
        {
            get
            {
                switch (_filterType)
                {
                    case FilterType.Including: return "Include selected";
                    case FilterType.Excluding: return "Exclude selected";
                }
                // Returned for any filter type other than the two handled above.
                return "Check your filter naming, good sir";
            }
        }

        FilterType _filterType;

        public FilterElementsBySelectedData(
            GenericObservableArrayModel<IElementModel> elements,
            IItemMarker marker,
            IAsyncExecutor exe,
            FilterType filterType
        )
        {
            _marker = marker;
            _exe = exe;
            _elements = elements;
            _filterType = filterType;
        }
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            // The collection model is captured before the await, and afterwards its Coll is
            // replaced as a whole rather than edited in place.
            var el = _elements;
            var ar = await _exe.Run(() =>
            {
                // Marked cells are deduplicated before filtering, so a cell marked twice counts
                // once.
                var markedparm = _marker.GetMarkedCells().Distinct().ToArray();
                Func<string,string,bool> filterFunc = null;
                switch(_filterType)
                {
                    // Matching uses ordinal, case-sensitive string equality.
                    case FilterType.Including : {filterFunc=(s, s1) => s.Equals(s1); break;}
                    case FilterType.Excluding : {filterFunc=(s, s1) => !s.Equals(s1); break;}
                }               
                return ElementFilter.FilterElements(_elements.Coll, markedparm, filterFunc).ToArray();
            });
            el.Coll = ar;
        }
    }
}
