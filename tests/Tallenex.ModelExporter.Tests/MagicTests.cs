using System;
using System.Linq;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.PluginCommands;
using System.Windows.Controls;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Xunit;

namespace Tallenex.ModelExporter.Tests
{
    /// <summary>
    /// The view commands on the element grid (on this machine's grid stand-in, see Wpf.cs), run
    /// through the host's view.
    /// </summary>
    public class MagicTests
    {
        [Fact]
        public void TheSelectedRowsAreHiddenAndShownAgain_AllRowsAreIsolatedAndTheViewReset()
        {
            Model m = new Model();
            var magic = new RevitElementMagic(m.UiApp.ActiveUIDocument, m.Exe);
            var grid = new DataGrid();
            ICommand isolate = Command<SystemElementMagicCmd>(magic, grid, SystemMagicAction.IsolateAll);
            Assert.False(isolate.CanExecute(null));
            grid.Items.AddRange(m.Elements.Coll);
            grid.SelectedItems.Add(m.Elements.Coll[0]);
            grid.SelectedItems.Add(m.Elements.Coll[2]);
            ICommand selected = Command<SelectedElementMagicCmd>(magic, grid);
            var view = m.Doc.ActiveView;

            Run(m, () => selected.Execute(SelectiveMagicCommand.HideElements));
            Assert.Equal(new[] { true, false, true }, m.Walls.Select(w => w.IsHidden(view)));
            Run(m, () => selected.Execute(SelectiveMagicCommand.ShowElements));
            Assert.DoesNotContain(m.Walls, w => w.IsHidden(view));

            Assert.True(isolate.CanExecute(null));
            Run(m, () => isolate.Execute(null));
            Assert.True(view.IsTemporaryHideIsolateActive());
            Run(m, () => Command<SystemElementMagicCmd>(magic, grid, SystemMagicAction.ResetView).Execute(null));
            Assert.False(view.IsTemporaryHideIsolateActive());
        }

        /// <summary>Made at run time: the compiler would want the real WPF for the grid.</summary>
        private static ICommand Command<T>(params object[] args) => (ICommand)Activator.CreateInstance(typeof(T), args);

        /// <summary>The command queues its work for the host's idle time, which comes next.</summary>
        private static void Run(Model m, Action execute)
        {
            execute();
            for (int i = 0; i < 20; i++)
            {
                m.UiApp.RaiseIdling();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
