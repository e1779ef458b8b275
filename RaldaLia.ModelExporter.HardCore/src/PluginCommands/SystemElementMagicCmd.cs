/*
 * Runs one of the fixed view actions of the element magic service against the elements listed in a
 * grid. ResetView restores the temporary view, and IsolateAll isolates every element shown in the
 * grid, identified by its guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class SystemElementMagicCmd : ICommand
    {
        IElementMagic _magic;
        SystemMagicAction _cmdType;
        DataGrid _elementGrid;
        public event EventHandler CanExecuteChanged;

        public SystemElementMagicCmd(
            IElementMagic magic, 
            DataGrid elementGrid,
            SystemMagicAction cmdType
            )
        {
            _cmdType = cmdType;
            _magic = magic;
            _elementGrid = elementGrid;
            
            
            // Forwarded so that IsolateAll becomes enabled as soon as rows appear.
            elementGrid.ItemContainerGenerator.ItemsChanged += (sender, args) => CanExecuteChanged?.Invoke(sender, args);
        }

        public bool CanExecute(object parameter)
        {
            // ResetView is always available, and IsolateAll only when the grid has at least one
            // item.
            return _cmdType != SystemMagicAction.IsolateAll || _elementGrid.Items.Count > 0;
        }

        public async void Execute(object parameter)
        {
            // Any other action value does nothing.
            switch (_cmdType)
            {
                case SystemMagicAction.ResetView:
                    await _magic.ResetTempView();
                    break;
                case SystemMagicAction.IsolateAll:
                    await _magic.IsolateElements(allguids());
                    break;
            }
        }
        
        string[] allguids()
        {
            // Each grid item must be an element model, or the cast throws. For example, three rows
            // give three guids in grid order.
            return _elementGrid.Items.Cast<IElementModel>().Select(x => x.Guid).ToArray();
        }

        IEnumerable<string> GetSelectedGuids()
        {
            foreach (IElementModel el in _elementGrid.SelectedItems)
            {
                yield return el.Guid;
            }
        }
    }
}
