// The WPF grid members the exporter's view commands touch, for Mono, which has no WPF: Wpf.Install
// answers the runtime's requests for PresentationFramework with this assembly.
using System;
using System.Collections;

namespace Tallenex.ModelExporter.Tests
{
    static class Wpf
    {
        public static void Install()
        {
            // AssemblyResolve is raised only when normal loading fails. This handler answers any
            // name starting with "PresentationFramework," with this assembly, whose types below
            // are declared in WPF's namespaces, and returns null for every other name. It is
            // installed from more than one static constructor, and every copy returns the same
            // assembly.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationFramework,") ? typeof(Wpf).Assembly : null;
        }
    }
}

namespace System.Windows.Data
{
    public class CollectionView : IEnumerable
    {
        /// <summary>
        /// Items live in a plain ArrayList, and both Count and enumeration read from it.
        /// </summary>
        protected readonly ArrayList items = new ArrayList();
        public virtual int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}

namespace System.Windows.Controls
{
    public class ItemCollection : System.Windows.Data.CollectionView
    {
        public override int Count => items.Count;
        /// <summary>
        /// AddRange appends items in order, so tests can fill the grid directly.
        /// </summary>
        public void AddRange(IEnumerable range) { foreach (object item in range) items.Add(item); }
    }

    public class ItemContainerGenerator
    {
        public event Primitives.ItemsChangedEventHandler ItemsChanged;
    }

    public class ItemsControl
    {
        public ItemCollection Items { get; } = new ItemCollection();
        public ItemContainerGenerator ItemContainerGenerator { get; } = new ItemContainerGenerator();
    }

    public class DataGrid : Primitives.MultiSelector { }
}

namespace System.Windows.Controls.Primitives
{
    public class ItemsChangedEventArgs : EventArgs { }
    public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);
    public class Selector : ItemsControl { }

    public class MultiSelector : Selector
    {
        /// <summary>
        /// SelectedItems is a plain list that tests add to directly. Adding to it raises no
        /// selection events.
        /// </summary>
        public IList SelectedItems { get; } = new ArrayList();
    }
}
