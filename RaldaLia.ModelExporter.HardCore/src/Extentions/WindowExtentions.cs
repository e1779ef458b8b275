using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace RaldaLia.ModelExporter.HardCore.Extentions
{
    public static class WindowExtentions
    {
        /// <summary>
        /// A window holding the page, owned by the host's main window (given by its handle).
        /// </summary>
        public static Window MakeWindow(this Page page, string title, IntPtr ownerHandle, ImageSource icon, SizeToContent sizeToContent)
        {
            Window window = new Window { Content = page, Title = title, Icon = icon, SizeToContent = sizeToContent };
            new WindowInteropHelper(window).Owner = ownerHandle;
            return window;
        }
    }
}
