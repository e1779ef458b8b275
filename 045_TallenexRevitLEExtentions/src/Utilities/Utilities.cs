using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// General helpers (the same class as 021's, so far with the members this part's files in the
    /// build call).
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Volver a generar el documento
        /// </summary>
        /// <param name="document"></param>
        /// <summary>
        /// The name the document shows for the category.
        /// </summary>
        public static string GetLabelFor(Document document, BuiltInCategory category)
        {
            return Category.GetCategory(document, category)?.Name ?? category.ToString();
        }

        public static void RegenerateDocument(Document document)
        {
            try
            {
                // Any exception from Regenerate is logged and swallowed, so callers cannot tell
                // whether regeneration happened.
                document.Regenerate();
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }

        public static string GetMessageText(string code)
        {
            try
            {
                return Tallenex.Mui.Localization.GetString(code);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMessageText(string code)  ", ex);
            }

            return string.Empty;
        }

        public static void ShowText(string text)
        {
            try
            {
                // The progress window is hidden before the box is shown; ShowTextError does not do
                // this.
                Gui.Forms.Progress.Hide();
                MessageBox.Show(text,
                              Common.ConfigAppDomain.GetComponentDisplayName(),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowText(string text)  ", ex);
            }
        }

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

        /// <summary>
        /// A copy of the list (empty when there is none).
        /// </summary>
        public static List<string> Clone(List<string> oldValue)
        {
            return oldValue == null ? new List<string>() : new List<string>(oldValue);
        }
    }
}
