/*
 * A progress dialog for long operations whose every update goes through a public delegate field,
 * which the constructor binds to a private method that changes one control. The bar starts in
 * marquee style from the designer. InternalProgressInit switches it to a counted bar,
 * InternalProgressNext advances it, and InternalProgressMargue returns it to marquee. Every
 * handler, the constructor and the closing handler take the same static lock, so updates are
 * serialized across all FormProgress instances. The Cancel button is hidden until shown through
 * its delegate, and a confirmed click raises EventTerminatedByUser.
 */
namespace Tallenex.Revit.LE.Extentions.Common
{
    internal partial class FormProgress : System.Windows.Forms.Form
    {
        public FormProgress(string Title)
        {
            System.Threading.Monitor.Enter(thisLock);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The title is also stored so the Load handler can apply it again when the form is
            // first shown.
            m_FormTitle = Title;
            this.Text = Title;
            // Replaces the designer placeholder texts so no control name appears before the first
            // status update.
            LabelStatus.Text = "...";
            LabelComment.Text = "";
            this.m_delegateClose = InternalClose;
            this.m_delegateProgressInit = InternalProgressInit;
            this.m_delegateProgressNext = InternalProgressNext;
            this.m_delegateProgressMargue = InternalProgressMargue;
            this.m_delegateProgressStatus = InternalProgressStatus;
            this.m_delegateProgressComment = InternalProgressComment;
            this.m_delegateShowCancelButton = InternalShowCancelButton;
            this.m_delegateHideCancelButton = InternalHideCancelButton;

            // Localization runs only at run time, so the designer does not try to translate
            // controls.
            if (!this.DesignMode)
            {
                Mui.Localization.SetControlsText(this);
            }
            System.Threading.Monitor.Exit(thisLock);
        }
        /// <summary>
        /// Static, so one lock is shared by every FormProgress, not one per form.
        /// </summary>
        static object thisLock = new object();

        /// <summary>
        /// Raised only from ButtonCancel_Click, after the user answers Yes, and only when a handler
        /// is attached.
        /// </summary>
        public event EventTerminatedByUserEventHandler EventTerminatedByUser;

        public delegate void EventTerminatedByUserEventHandler();

        public delegate void DelegateProgressInit(int maximum);

        public DelegateProgressInit m_delegateProgressInit;
        /// <summary>
        /// Switches from marquee to a counted bar and restarts it at 0. For example, Init(10)
        /// followed by ten Next calls fills the bar.
        /// </summary>
        private void InternalProgressInit(int maximum)
        {
            System.Threading.Monitor.Enter(thisLock);
            ProgressBarProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            ProgressBarProgress.Maximum = maximum;
            ProgressBarProgress.Value = 0;
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateProgressNext();

        public DelegateProgressNext m_delegateProgressNext;
        /// <summary>
        /// Advances only while Value is below Maximum, so extra calls leave the bar full instead of
        /// setting a Value above Maximum. With Maximum 3, a fourth call does nothing.
        /// </summary>
        private void InternalProgressNext()
        {
            System.Threading.Monitor.Enter(thisLock);
            if (ProgressBarProgress.Maximum > ProgressBarProgress.Value)
            {
                ProgressBarProgress.Value = ProgressBarProgress.Value + 1;
            }
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateProgressMargue();

        public DelegateProgressMargue m_delegateProgressMargue;
        /// <summary>
        /// Only the style changes; Maximum and Value stay as they were.
        /// </summary>
        private void InternalProgressMargue()
        {
            System.Threading.Monitor.Enter(thisLock);
            ProgressBarProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateProgressStatus(string text);

        public DelegateProgressStatus m_delegateProgressStatus;
        private void InternalProgressStatus(string text)
        {
            System.Threading.Monitor.Enter(thisLock);
            LabelStatus.Text = text;
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateProgressComment(string text);

        public DelegateProgressComment m_delegateProgressComment;
        private void InternalProgressComment(string text)
        {
            System.Threading.Monitor.Enter(thisLock);
            LabelComment.Text = text;
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateClose();

        public DelegateClose m_delegateClose;
        /// <summary>
        /// The form is closed and disposed, so none of its delegates can be used afterwards.
        /// </summary>
        private void InternalClose()
        {
            System.Threading.Monitor.Enter(thisLock);
            Close();
            base.Dispose();
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateShowCancelButton();

        public DelegateShowCancelButton m_delegateShowCancelButton;
        /// <summary>
        /// The button is hidden by the designer, so cancelling is possible only after this runs.
        /// </summary>
        private void InternalShowCancelButton()
        {
            System.Threading.Monitor.Enter(thisLock);
            buttonCancel.Visible = true;
            System.Threading.Monitor.Exit(thisLock);
        }

        public delegate void DelegateHideCancelButton();

        public DelegateHideCancelButton m_delegateHideCancelButton;
        private void InternalHideCancelButton()
        {
            System.Threading.Monitor.Enter(thisLock);
            buttonCancel.Visible = false;
            System.Threading.Monitor.Exit(thisLock);
        }
        string m_FormTitle = "...";

        private void MuiProgressFormThreaded_Load(object sender, System.EventArgs e)
        {
            this.Text = m_FormTitle;
        }

        /// <summary>
        /// Taking and at once releasing the lock makes closing wait until any update running under
        /// the lock has finished.
        /// </summary>
        private void FormProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            System.Threading.Monitor.Enter(thisLock);
            System.Threading.Monitor.Exit(thisLock);
        }

        /// <summary>
        /// A No answer changes nothing. A Yes answer relabels and disables the button, so
        /// cancelling cannot be requested twice, and then notifies subscribers. The form itself
        /// stays open.
        /// </summary>
        private void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(Mui.Localization.GetString("messageTerminateOperation"), Mui.Localization.GetString("messageBoxCaptionTerminate"), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                buttonCancel.Text = Mui.Localization.GetString("buttonCancelling", "Cancelling");
                buttonCancel.Enabled = false;
                if (EventTerminatedByUser != null)
                {
                    EventTerminatedByUser();
                }
            }
        }
    }
}
