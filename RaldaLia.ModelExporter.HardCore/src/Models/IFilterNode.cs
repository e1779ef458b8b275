/*
 * A node in a filter tree with its element models, a name and an observable list of child nodes
 * that LoadSubFilters loads, optionally through a given WPF dispatcher.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public interface IFilterNode
    {
        IElementModel[] ElementModels { get; }
        ObservableCollection<IFilterNode> SubFilters { get; }
        string NodeName { get; }

        void LoadSubFilters();

        void LoadSubFilters(Dispatcher dispatcher);
    }
}
