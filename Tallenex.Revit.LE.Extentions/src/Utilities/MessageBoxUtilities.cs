using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Message boxes captioned with the running tool's name.
    /// </summary>
    public class MessageBoxUtilities
    {
        /// <summary>
        /// Shows the localized text of the key.
        /// </summary>
        public static DialogResult ShowMessage(string messageKey, MessageBoxIcon icon)
        {
            return ShowMessage1(Localization.GetString(messageKey), icon);
        }

        /// <summary>
        /// Asks the question (Yes, No or Cancel).
        /// </summary>
        public static DialogResult ShowTextYesNoCancel(string text)
        {
            return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Shows the text as it is.
        /// </summary>
        public static DialogResult ShowMessage1(string text, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, icon);
        }
    }
}
