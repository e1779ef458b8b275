// The few WPF members that the sync screens' view models and commands touch, for Mono, which has
// no WPF: Wpf.Install answers the runtime's requests for PresentationFramework and
// PresentationCore with this assembly. Windows only record that they were shown (and let the test
// act on their view model); message boxes and file dialogs answer as the test says.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace Tallenex.InfiniSync.Tests
{
    static class Wpf
    {
        /// <summary>
        /// The runtime raises AssemblyResolve only after its own lookup fails, so Install has to
        /// run before the first code that needs these types is loaded.
        /// </summary>
        public static void Install()
        {
            // Matching the simple name with its trailing comma answers only these two assemblies,
            // not others whose names start the same way; returning null leaves every other request
            // to the runtime.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationFramework,") || args.Name.StartsWith("PresentationCore,") ? typeof(Wpf).Assembly : null;
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// The numbers match those of the WPF enums, so code that stores or compares these values as
    /// integers behaves the same.
    /// </summary>
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum MessageBoxImage { None = 0, Hand = 16, Question = 32, Exclamation = 48, Asterisk = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
    public enum SizeToContent { Manual = 0, Width = 1, Height = 2, WidthAndHeight = 3 }

    public static class MessageBox
    {
        /// <summary>
        /// Holds every text shown, in order; nothing here clears it, so texts build up across all
        /// tests in the process.
        /// </summary>
        public static readonly ConcurrentQueue<string> Texts = new ConcurrentQueue<string>();
        /// <summary>
        /// Static: every later call returns this answer until a test changes it.
        /// </summary>
        public static MessageBoxResult Answer = MessageBoxResult.OK;

        /// <summary>
        /// Every overload ends here; caption, buttons, icon and default are ignored.
        /// </summary>
        public static MessageBoxResult Show(string text) { Texts.Enqueue(text); return Answer; }
        public static MessageBoxResult Show(string text, string caption) => Show(text);
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button) => Show(text);
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon) => Show(text);
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult result) => Show(text);
    }

    public class Application
    {
        /// <summary>
        /// Does nothing, so no markup is loaded and no element is created from it.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }

    public class UIElement
    {
        public bool Focus() => true;
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
        public bool IsInitialized => true;
    }

    public class Window : Controls.ContentControl
    {
        /// <summary>Called with each window shown; the test acts on its DataContext there.</summary>
        public static Action<Window> Showing = w => { };
        public SizeToContent SizeToContent { get; set; }
        public bool Closed { get; private set; }
        /// <summary>
        /// Show and ShowDialog both run Showing right away on the calling thread; ShowDialog
        /// returns true whatever the test does there.
        /// </summary>
        public void Show() => Showing(this);
        public bool? ShowDialog() { Showing(this); return true; }
        /// <summary>
        /// Closed turns true only through Close.
        /// </summary>
        public void Close() => Closed = true;
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }
    public class ContentControl : Control { }
    public class UserControl : ContentControl { }
    public class Button : ContentControl { }
    public class CheckBox : ContentControl { }
    public class TextBox : Control { }
    public class PasswordBox : Control { }
}

namespace System.Windows.Interop
{
    public class WindowInteropHelper
    {
        public WindowInteropHelper(Window window) { }
        public IntPtr Owner { get; set; }
    }
}

namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;
        /// <summary>
        /// Does nothing, so command states are not requeried.
        /// </summary>
        public static void InvalidateRequerySuggested() { }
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
        public bool AddExtension { get; set; }
        public string DefaultExt { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        /// <summary>
        /// Starts empty, so reading FileName before a choice gives "" and not null.
        /// </summary>
        public string FileName { get; set; } = "";
        public event CancelEventHandler FileOk;

        /// <summary>
        /// A null choice returns false and leaves FileName unchanged; otherwise FileName is set,
        /// FileOk is raised, and true is returned whatever a handler sets in the event arguments.
        /// </summary>
        public override bool? ShowDialog()
        {
            string file = Choose(this);
            if (file == null) return false;
            FileName = file;
            FileOk?.Invoke(this, new CancelEventArgs());
            return true;
        }
    }

    public class OpenFileDialog : FileDialog { }
    public class SaveFileDialog : FileDialog { }
}
