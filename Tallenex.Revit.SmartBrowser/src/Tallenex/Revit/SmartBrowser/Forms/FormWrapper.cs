/*
 * Wraps a raw window handle as an IWin32Window so WinForms can use it as a dialog owner.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public class FormWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public FormWrapper(IntPtr RevitWindowHandle)
        {
            _hwnd = RevitWindowHandle;
        }
        public FormWrapper() 
        {
            _hwnd = GetRevitHandle();
        }

        public IntPtr GetRevitHandle()
        {
            Process p = Process.GetCurrentProcess();
            // MainWindowHandle is IntPtr.Zero when the process has no main window.
            IntPtr h = p.MainWindowHandle;

            return h;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
