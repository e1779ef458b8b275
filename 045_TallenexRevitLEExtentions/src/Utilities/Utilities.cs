using System;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// General helpers (the same class as 021's, so far with the member this part's files call).
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Shows an error text in a message box captioned with the component's display name.
        /// </summary>
        public static void ShowTextError(string text)
        {
            try
            {
                MessageBox.Show(text,
                              Common.ConfigAppDomain.GetComponentDisplayName(),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowTextError(string text)  ", ex);
            }
        }
    }
}
