/*
 * Wraps delegates as a WPF ICommand, with trace logging and error reporting around each run.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    public class GenericCommand : ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action<object> _execute;

        public string Name { get; set; }

        /// <summary>
        /// Commands built this way can always execute.
        /// </summary>
        public GenericCommand(Action<object> execute, string name)
            : this(execute, () => true, name)
        { }

        public GenericCommand(Action<object> execute, Func<bool> canExecute, string name)
        {
            _execute = execute;
            _canExecute = canExecute;
            Name = name;
        }

        /// <summary>
        /// The command parameter is ignored; only the stored predicate decides.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            // Routing through CommandManager.RequerySuggested lets WPF query CanExecute again on
            // its own input events, without the event being raised by hand.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            Trace.TraceInformation("Executing Command:{0}", Name);
            Trace.Indent();
            // Any exception from the action is logged and shown in an error box instead of
            // reaching the caller; Unindent in finally keeps the trace indentation balanced.
            try
            {
                _execute(parameter);
            }
            catch (Exception e)
            {
                Trace.TraceError(
                    $"Type:{e.GetType()} Message: {e.Message} \r\nStackTrace: {e.StackTrace}\r\nSource: {e.Source}\r\nData: {e.Data}\r\nTargetSite:{e.TargetSite}");
                MessageBox.Show(e.ToString(), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Trace.Unindent();
            }
        }
    }
}
