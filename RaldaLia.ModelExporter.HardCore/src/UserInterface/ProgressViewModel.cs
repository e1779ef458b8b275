/*
 * Holds the state a progress display binds to: a percentage, a message, determinate or
 * indeterminate mode, an error list, and running and finished flags. It also lets the user cancel
 * through the CancellationTokenSource passed in. IsDeterministic is the inverse of
 * IsIndeterminate, so changing IsIndeterminate raises notifications for both. Setting ProgressDone
 * to true also clears InProgress, which starts as true. Setting ProgressDone back to false leaves
 * InProgress unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class ProgressViewModel : ChangingModel
    {
        private int _progress;
        private String _message;
        private Boolean _progressDone;
        private Boolean _isIndeterminate;

        public int Progress
        {
            get => _progress;
            // There is no equality check here, so every assignment raises PropertyChanged, even
            // when the value is the same.
            set
            {
                _progress = value;

                OnPropertyChanged(nameof(Progress));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public bool IsDeterministic { get => !IsIndeterminate; }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set
            {
                if (value == _isIndeterminate) return;
                _isIndeterminate = value;
                OnPropertyChanged(nameof(IsIndeterminate));
                OnPropertyChanged(nameof(IsDeterministic));

            }
        }

        public ICommand Cancel { get; private set; }



        public ObservableCollection<String> Errors { get; private set; }

        private Boolean _inProgress = true;

        public ProgressViewModel(CancellationTokenSource tokenSource)
        {
            Errors = new ObservableCollection<string>();
            // False is already the default, so this call returns early and raises no notification.
            IsIndeterminate = false;
            Cancel = new GenericCommand(p =>
            {
                // Passing true makes an exception from a registered cancellation callback
                // propagate straight out of the command.
                tokenSource.Cancel(true);
            });
        }
        public bool InProgress
        {
            get => _inProgress;
            set
            {
                if (value == _inProgress) return;
                _inProgress = value;
                OnPropertyChanged(nameof(InProgress));
            }
        }

        public bool ProgressDone
        {
            get => _progressDone;
            set
            {
                if (value == _progressDone) return;
                _progressDone = value;
                if (_progressDone)
                {
                    InProgress = false;
                }

                OnPropertyChanged(nameof(ProgressDone));
            }
        }
    }
}
