using System;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Wraps a raw window handle as IWin32Window so that a form can be given the host window as
    /// owner.
    /// </summary>
    public class FormWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public FormWrapper(IntPtr RevitWindowHandle)
        {
            _hwnd = RevitWindowHandle;
        }

        public FormWrapper()
        {
            // Uses the current process's main window handle, which is zero if the process has no
            // main window.
            _hwnd = GetRevitHandle();
        }

        /// <summary>
        /// Returns the main window handle of the current process,
        /// so that forms can be owned by the Revit window
        /// </summary>
        public IntPtr GetRevitHandle()
        {
            System.Diagnostics.Process process
                = System.Diagnostics.Process.GetCurrentProcess();
            IntPtr mwHwnd = process.MainWindowHandle;
            return mwHwnd;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
