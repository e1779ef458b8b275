/*
 * Applies a view action to the rows selected in the element grid. Execute collects the Guid of
 * each selected element model. Then, according to the SelectiveMagicCommand passed in, it awaits
 * IElementMagic hiding, isolating or showing those elements, and any other value does nothing.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.PluginCommands
{
    public class SelectedElementMagicCmd : ElementGridCmd
    {
        IElementMagic _magic;

        public SelectedElementMagicCmd(IElementMagic magic, DataGrid elementGrid) : base(elementGrid)
        {
            this._magic = magic;
        }

        public override async void Execute(object parameter)
        {
            // ToArray takes the selection before the await, so later selection changes don't alter
            // the call.
            var elementGuids = GetSelectedGuids().ToArray();
            switch ((SelectiveMagicCommand)parameter)
            {
                case SelectiveMagicCommand.HideElements:
                    await this._magic.HideElements(elementGuids);
                    break;
                case SelectiveMagicCommand.IsolateSelection:
                    await this._magic.IsolateElements(elementGuids);
                    break;
                case SelectiveMagicCommand.ShowElements:
                    await this._magic.ShowElements(elementGuids);
                    break;
                default:
                    break;
            }
        }
        IEnumerable<string> GetSelectedGuids()
        {
            foreach (var e in this.elementGrid.SelectedItems.Cast<IElementModel>())
            {
                yield return e.Guid;
            }
        }
    }
}
