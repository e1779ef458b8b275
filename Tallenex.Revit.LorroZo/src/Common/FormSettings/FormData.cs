/*
 * Saves a Windows Forms window's position and size, plus the distance of one splitter found inside
 * it and, for forms implementing ISettingsProvider, that form's own settings dictionary, and later
 * applies them back. The Form constructor takes the snapshot, and SetData writes it back to a
 * form. Both use GetSplitter, so the same splitter is read and restored.
 */
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Utilities;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common.FormSettings
{
    public class FormData
    {
        public int X;
        public int Y;
        public int Height;
        public int Width;
        /// <summary>
        /// Stays 0 when no splitter was found, and SetData treats 0 as nothing to restore.
        /// </summary>
        public int SplitterDistance;
        /// <summary>
        /// Stays null when the captured form did not implement ISettingsProvider.
        /// </summary>
        public SerializableDictionary<string, object> FormSpecificSettings;

        public FormData()
        { }
        public FormData(Form form)
        {
            {
                X = form.Location.X;
                Y = form.Location.Y;
                Height = form.Height;
                Width = form.Width;


                var spl = GetSplitter(form);
                if (spl != null)
                {
                    SplitterDistance = spl.SplitterDistance;
                }
                var settingsProvider = form as ISettingsProvider;
                if (settingsProvider != null)
                {
                    FormSpecificSettings = settingsProvider.Settings;
                }
            }
        }

        /// <summary>
        /// Checks only the form's direct children, returning the first SplitContainer there, or one
        /// found among the direct children of a BidBrowser that sits two levels inside an
        /// ElementBrowser; returns null if none matches or if the search throws, after logging the
        /// exception.
        /// </summary>
        private SplitContainer GetSplitter(Form form)
        {
            try
            {
                foreach (Control control in form.Controls)
                {
                    if (control is SplitContainer)
                    {
                        return control as SplitContainer;
                    }

                    if (control is ElementBrowser)
                    {
                        foreach (Control control1 in control.Controls)
                        {
                            foreach (Control control2 in control1.Controls)
                            {
                                if (control2 is BidBrowser)
                                {
                                    foreach (Control control3 in control2.Controls)
                                    {
                                        if (control3 is SplitContainer)
                                        {
                                            return control3 as SplitContainer;
                                        }
                                    }

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSplitter(System.Windows.Forms.Form form)  ",ex);
            }
            return null;
        }

        public void SetData(Form form)
        {
            // Negative coordinates go to 0 first, then a window overhanging the primary screen's
            // right or bottom edge is pulled back, e.g. X 1800, Width 400 on a 1920-wide screen
            // gives X 1520.
            if (X < 0) { X = 0; }
            if (Y < 0) { Y = 0; }
            int screenWidth = Screen.PrimaryScreen.Bounds.Width;
            int screenHeight = Screen.PrimaryScreen.Bounds.Height;
            if (X + Width > screenWidth) { X = screenWidth - Width; }
            if (Y + Height > screenHeight) { Y = screenHeight - Height; }
            // Size, location and splitter changes are made while layout is suspended, and layout
            // resumes once all of them are set.
            form.SuspendLayout();
            form.Size = new Size(this.Width, this.Height);
            form.Location = new Point(this.X, this.Y);
            var spl = GetSplitter(form);
            if (spl != null && SplitterDistance > 0)
            {
                spl.SplitterDistance = SplitterDistance;
            }
            var settingsProvider = form as ISettingsProvider;
            if (settingsProvider != null)
            {
                settingsProvider.Settings = FormSpecificSettings;
            }
            form.ResumeLayout();
        }
    }
}
