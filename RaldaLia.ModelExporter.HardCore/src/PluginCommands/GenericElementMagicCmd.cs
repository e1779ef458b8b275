/*
 * Wraps an action and a predicate supplied by the caller as a command tied to one element grid.
 * CanExecute hands the grid to the predicate, and Execute passes the magic service, the grid and
 * the command parameter to the action.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class GenericElementMagicCmd : ICommand
    {
        IElementMagic _magic;
        SystemMagicAction _cmdType;
        DataGrid _elementGrid;
        Action<IElementMagic,DataGrid,object> _commandAction;
        Predicate<DataGrid> _canExecute;
        public event EventHandler CanExecuteChanged;

        public string Name { get; private set; }

        public GenericElementMagicCmd( 
            IElementMagic magic, 
            DataGrid elementGrid,
            Action<IElementMagic,DataGrid,object> commandAction,
            Predicate<DataGrid> canExecutePredicate,
            string name
            )
        {
            _commandAction = commandAction;
            _canExecute = canExecutePredicate;
            Name = name;
            _magic = magic;
            _elementGrid = elementGrid;
            
            
            // Forwarding the grid's item changes lets bound controls query CanExecute again
            // whenever rows are added or removed. The handler also keeps this command referenced
            // by the grid.
            elementGrid.ItemContainerGenerator.ItemsChanged += (sender, args) => CanExecuteChanged?.Invoke(sender, args);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(_elementGrid);
        }

        public void Execute(object parameter)
        {
            _commandAction(_magic,_elementGrid,parameter);
        }
    }
}
