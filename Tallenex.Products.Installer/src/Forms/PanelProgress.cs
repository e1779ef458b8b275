using System;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Wizard;

namespace Tallenex.Products.Installer.Forms
{
  /// <summary>
  /// Runs the controller's install, repair or uninstall as soon as it is shown and follows its
  /// progress; a failed or cancelled install is rolled back, as the console run does. Closing the
  /// window while the work runs cancels it, and the window stays until the work has stopped.
  /// </summary>
  class PanelProgress : WizardPanel
  {
    private readonly SetupController _controller;
    private readonly Label _status = new Label { Name = "LabelStatus", Location = new Point(10, 10), Size = new Size(460, 40) };
    private readonly ProgressBar _bar = new ProgressBar { Name = "ProgressBarInstall", Location = new Point(10, 60), Size = new Size(460, 23), Maximum = 10000 };
    private bool _running;

    public PanelProgress(IWizardData wizardData) : base(wizardData)
    {
      _controller = (SetupController)wizardData;
      Size = new Size(480, 320);
      AllowToGoBack = false;
      Controls.Add(_status);
      Controls.Add(_bar);
      _controller.InstallProgress += Controller_InstallProgress;
      _controller.InstallCompleted += Controller_InstallCompleted;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      FindForm().FormClosing += Form_FormClosing;
      _running = true;
      _controller.StartAsyncInstall(this, false);
    }

    private void Form_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (_running)
      {
        _controller.CancelAsyncInstall();
        e.Cancel = true;
      }
    }

    private void Controller_InstallProgress(string status, int proc)
    {
      _status.Text = status;
      _bar.Value = Math.Max(0, Math.Min(proc, _bar.Maximum));
    }

    private void Controller_InstallCompleted()
    {
      InstallType type = _controller.AsyncInstallType;
      InstallResult result = _controller.AsyncInstallResult;
      if (result == InstallResult.Failed && type != InstallType.RollBack)
        _controller.ShowError(_controller.AsyncInstallErrorMessage);
      if (type == InstallType.Install && result != InstallResult.Completed)
      {
        _controller.StartAsyncRollBack(false);
        return;
      }
      _running = false;
      _status.Text = type + ": " + result;
      IsFinalStep = true;
    }
  }
}
