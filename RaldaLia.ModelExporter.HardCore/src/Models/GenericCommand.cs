/*
 * Adapts delegates to the WPF command interface. Execute forwards its parameter to the action, and
 * CanExecute asks the predicate, which by default always answers true.
 */
using System;
using System.Windows.Input;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class GenericCommand : ICommand
    {
        readonly Func<bool> _canExecute;
        readonly Action<object> _execute;
        public string Name {get;set;}

        public GenericCommand(Action<object> execute)
        : this(execute, ()=>{return true;}, "Execute")
        {      
        }

        public GenericCommand(Action<object> execute, string name)
        : this(execute, ()=>{return true;}, name)
        {      
        }

        public GenericCommand(Action<object> execute, Func<bool> canExecute, string name = "Execute")
        {
            _execute = execute;
            _canExecute = canExecute;
            Name = name;
        }
   
       public void RaiseCanExecuteChanged()
       {
           // Listeners learn of a change only when this is called, because nothing else raises the
           // event.
           if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs());
       }
       
       public bool CanExecute(object parameter)
       {
           // The command parameter plays no part in deciding availability.
           return _canExecute();
       }

       public void Execute(object parameter)
       {
           try
           {
               _execute(parameter);
           }
           catch (Exception e)
           {
               // Exceptions from the action are written to the console and not rethrown, so
               // callers never see them.
               System.Console.WriteLine(e.Message);
               System.Console.WriteLine(e.StackTrace);
           }
           
       }
       
       public event EventHandler CanExecuteChanged;
    }
}
