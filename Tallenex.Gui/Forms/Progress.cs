using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    /// <summary>
    /// The one progress window of the process: a title, a status line, a bar, a comment line and a
    /// cancel button. It runs on its own UI thread, so the caller's long loop keeps running while
    /// the window stays responsive. The state is kept here, so every call works whether the window
    /// is shown or not, and a window hidden with Hide(false) comes back as it was with Show(false).
    /// </summary>
    public static class Progress
    {
        static readonly object sync = new object();
        static Form form;
        static Label labelStatus;
        static Label labelComment;
        static ProgressBar progressBar;
        static Button buttonCancel;

        static string title = "...";
        static string status = "";
        static string comment = "";
        static bool marquee = true;
        static int maximum;
        static int value;
        static bool cancelVisible;
        static volatile bool terminatedByUser;

        /// <summary>True while the window is on screen.</summary>
        public static bool IsShown
        {
            get { return form != null; }
        }

        /// <summary>
        /// Set by the cancel button; callers poll it to stop their work. Hiding keeps it, so it can
        /// be read after the window is gone; only a Show that starts a new run clears it.
        /// </summary>
        public static bool WasTerminatedByUser
        {
            get { return terminatedByUser; }
        }

        public static void Show(string title)
        {
            Show(title, true);
        }

        /// <summary>Shows the window with the last title.</summary>
        public static void Show(bool newRun)
        {
            Show(null, newRun);
        }

        /// <summary>
        /// A new run starts blank: marquee bar, empty texts, no cancel button, not cancelled.
        /// Otherwise the kept state is shown again. A window already shown only takes the new title.
        /// </summary>
        public static void Show(string newTitle, bool newRun)
        {
            lock (sync)
            {
                if (newTitle != null)
                {
                    title = newTitle;
                }
                if (newRun)
                {
                    ClearState();
                    terminatedByUser = false;
                }
                if (form != null)
                {
                    Apply();
                    return;
                }
                // Mono's WinForms reads its one X connection from every UI thread, and a second
                // one takes the events the caller's thread waits for: there it shows on the caller's.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    CreateForm().Show();
                    return;
                }

                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    Form created = CreateForm();
                    created.Load += (s, e) => ready.Set();
                    try
                    {
                        Application.Run(created);
                    }
                    finally
                    {
                        ready.Set();
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne();
            }
        }

        public static void Hide()
        {
            Hide(true);
        }

        /// <summary>
        /// Closes the window. endRun false hides it for a moment (around a message box) and keeps
        /// its state for Show(false); true ends the run and clears the texts, bar and cancel button.
        /// </summary>
        public static void Hide(bool endRun)
        {
            lock (sync)
            {
                Form shown = form;
                if (shown != null)
                {
                    Invoke(shown.Close);
                    form = null;
                }
                if (endRun)
                {
                    ClearState();
                }
            }
        }

        public static void SetStatus(string text)
        {
            lock (sync)
            {
                status = text ?? "";
                Apply();
            }
        }

        public static void SetComment(string text)
        {
            lock (sync)
            {
                comment = text ?? "";
                Apply();
            }
        }

        /// <summary>Switches to a bar of the given number of steps, starting at zero.</summary>
        public static void ProgressInit(int steps)
        {
            lock (sync)
            {
                marquee = false;
                maximum = Math.Max(steps, 0);
                value = 0;
                Apply();
            }
        }

        /// <summary>One step further; it stops at the end and does nothing on a marquee bar.</summary>
        public static void ProgressNext()
        {
            lock (sync)
            {
                if (!marquee && value < maximum)
                {
                    value++;
                    Apply();
                }
            }
        }

        /// <summary>Switches to a bar that runs without an end.</summary>
        public static void ProgressMargue()
        {
            lock (sync)
            {
                marquee = true;
                Apply();
            }
        }

        public static void ShowCancelButton()
        {
            lock (sync)
            {
                cancelVisible = true;
                Apply();
            }
        }

        public static void HideCancelButton()
        {
            lock (sync)
            {
                cancelVisible = false;
                Apply();
            }
        }

        static void ClearState()
        {
            status = "";
            comment = "";
            marquee = true;
            maximum = 0;
            value = 0;
            cancelVisible = false;
        }

        static Form CreateForm()
        {
            Form created = new Form();
            created.Text = title;
            created.FormBorderStyle = FormBorderStyle.FixedDialog;
            created.ControlBox = false;
            created.ShowInTaskbar = false;
            created.TopMost = true;
            created.StartPosition = FormStartPosition.CenterScreen;
            created.ClientSize = new Size(392, 125);

            labelStatus = new Label { Location = new Point(12, 12), Size = new Size(368, 18) };
            progressBar = new ProgressBar { Location = new Point(12, 34), Size = new Size(368, 23), MarqueeAnimationSpeed = 50 };
            labelComment = new Label { Location = new Point(12, 62), Size = new Size(368, 18), ForeColor = Color.DimGray };
            buttonCancel = new Button { Location = new Point(305, 90), Size = new Size(75, 23), Text = "Cancel" };
            buttonCancel.Click += (s, e) =>
            {
                terminatedByUser = true;
                buttonCancel.Enabled = false;
            };
            created.Controls.AddRange(new Control[] { labelStatus, progressBar, labelComment, buttonCancel });

            form = created;
            ApplyState();
            return created;
        }

        /// <summary>Pushes the kept state to the window, on the window's own thread.</summary>
        static void Apply()
        {
            if (form != null)
            {
                Invoke(ApplyState);
            }
        }

        static void ApplyState()
        {
            form.Text = title;
            labelStatus.Text = status;
            labelComment.Text = comment;
            if (marquee)
            {
                progressBar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Value = 0;
                progressBar.Maximum = maximum;
                progressBar.Value = value;
            }
            buttonCancel.Visible = cancelVisible;
            buttonCancel.Enabled = !terminatedByUser;
        }

        /// <summary>A window closed meanwhile is left alone, as the progress never stops the work.</summary>
        static void Invoke(MethodInvoker action)
        {
            try
            {
                form.Invoke(action);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
