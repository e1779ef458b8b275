using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    /// <summary>
    /// A command on the rows of the element grid; the base does nothing when executed.
    /// </summary>
    public abstract class ElementGridCmd : ICommand
    {
        protected DataGrid elementGrid;

        protected ElementGridCmd(DataGrid elementGrid)
        {
            this.elementGrid = elementGrid;
        }

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }
}
