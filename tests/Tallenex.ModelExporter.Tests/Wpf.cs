// The WPF grid members the exporter's view commands touch, and the progress window and file dialog
// of its export, for Mono, which has no WPF: Wpf.Install answers the runtime's requests for
// PresentationFramework with this assembly. Windows show nothing; file dialogs answer as the test says.
using System;
using System.Collections;

namespace Tallenex.ModelExporter.Tests
{
    /// <summary>
    /// Install must run before anything needs PresentationFramework, because AssemblyResolve is
    /// raised only after normal loading fails to find it.
    /// </summary>
    static class Wpf
    {
        public static void Install()
        {
            // The trailing comma in the prefix limits the match to that exact assembly name.
            // Returning null for any other name leaves resolution to other handlers or lets it
            // fail as usual.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationFramework,") ? typeof(Wpf).Assembly : null;
        }
    }
}

namespace System.Windows
{
    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }

    public class Window : FrameworkElement
    {
        public void Show() { }
    }

    public class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }
}

namespace System.Windows.Data
{
    public class CollectionView : IEnumerable
    {
        /// <summary>
        /// ItemCollection fills this list through AddRange, and Count and enumeration read it.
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
        /// Appends items in the order they are enumerated; nothing is told that the collection
        /// changed.
        /// </summary>
        public void AddRange(IEnumerable range) { foreach (object item in range) items.Add(item); }
    }

    public class ItemContainerGenerator
    {
        /// <summary>
        /// Declared so subscribers can attach; nothing here raises it.
        /// </summary>
        public event Primitives.ItemsChangedEventHandler ItemsChanged;
    }

    public class ItemsControl
    {
        public ItemCollection Items { get; } = new ItemCollection();
        public ItemContainerGenerator ItemContainerGenerator { get; } = new ItemContainerGenerator();
    }

    public class DataGrid : Primitives.MultiSelector { }
    public class ProgressBar { }
    public class Label { }
    public class Button { }
}

namespace System.Windows.Controls.Primitives
{
    public class ItemsChangedEventArgs : EventArgs { }
    public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);
    public class Selector : ItemsControl { }

    public class MultiSelector : Selector
    {
        /// <summary>
        /// Starts empty, and none of these types adds to it.
        /// </summary>
        public IList SelectedItems { get; } = new ArrayList();
    }
}

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public abstract bool? ShowDialog();
    }

    public abstract class FileDialog : CommonDialog
    {
        /// <summary>The file the test picks in the next dialog; null cancels it.</summary>
        public static Func<FileDialog, string> Choose = d => null;
        /// <summary>
        /// Settable so callers can configure the dialog; ShowDialog ignores it.
        /// </summary>
        public bool AddExtension { get; set; }
        public string DefaultExt { get; set; }
        /// <summary>
        /// Only a chosen file overwrites this, so a cancelled dialog leaves the earlier value in
        /// place.
        /// </summary>
        public string FileName { get; set; } = "";

        /// <summary>
        /// Asks the Choose delegate instead of showing a window. Null becomes false, as a cancel
        /// would; any other answer is stored in FileName and the result is true.
        /// </summary>
        public override bool? ShowDialog()
        {
            string file = Choose(this);
            if (file == null) return false;
            FileName = file;
            return true;
        }
    }

    public class SaveFileDialog : FileDialog
    {
        public bool OverwritePrompt { get; set; }
    }
}
