/*
 * Wraps a native window handle as an IWin32Window so that Windows Forms code can use it, for
 * example as the owner of a dialog. The handle is either passed in, or by default it is the main
 * window handle of the current process.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Windows.Forms;

#endregion

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class FormWrapper : IWin32Window
    {
        #region Private Fields

        private IntPtr _hwnd;

        #endregion

        #region Constructors

        public FormWrapper(IntPtr RevitWindowHandle)
        {
            _hwnd = RevitWindowHandle;
        }
        public FormWrapper()
        {
            _hwnd = GetRevitHandle();
        }

        #endregion

        #region Public Methods

        public IntPtr GetRevitHandle()
        {
            Process p = Process.GetCurrentProcess();
            return p.MainWindowHandle;
        }

        #endregion

        #region Public Properties

        public IntPtr Handle { get { return _hwnd; } }

        #endregion
    }
}
