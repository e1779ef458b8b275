/*
 * Supplies Windows Forms owner windows for dialogs shown over Revit by wrapping a native window
 * handle as an IWin32Window. FormWrapper uses a handle passed in or the current process's main
 * window handle. RevitOwnerWindowHandler takes
 * Autodesk.Windows.ComponentManager.ApplicationWindow. Each class reads its handle once, in the
 * constructor, and Handle returns that same value.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class FormWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public FormWrapper(IntPtr RevitWindowHandle)
        {
            this._hwnd = RevitWindowHandle;
        }
        public FormWrapper()
        {
            _hwnd = GetRevitHandle();
        }

        public IntPtr GetRevitHandle()
        {
            Process currentProcess = Process.GetCurrentProcess();
            // MainWindowHandle is IntPtr.Zero when the process has no main window, and the wrapper
            // then has no owner.
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;

            return mainWindowHandle;
        }

        #region IWin32Window Members
        public IntPtr Handle
        {
            get { return _hwnd; }
        }
        #endregion
    }

    public class RevitOwnerWindowHandler : System.Windows.Forms.IWin32Window
    {
        private System.IntPtr _hwnd;

        public RevitOwnerWindowHandler()
        {

            _hwnd = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }
        /// <summary>
        /// Handle Properties
        /// </summary>
        #region IWin32Window Members
        public IntPtr Handle
        {
            get { return _hwnd; }
        }
        #endregion
    }
}
