/*
 * Plays a selection through the model's three walls: the player gets their guids and a 50 ms
 * interval and is started. The host only runs queued work at idle time, so the test raises idling
 * every 5 ms and records each new single selection until PlayerStopped fires or 10 seconds pass.
 * It then steps back once and checks that the selection moved to the second wall.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RaldaLia.ModelExporter.HardCore.UserInterface.Tools;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Xunit;

namespace Tallenex.ModelExporter.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void Player_SelectsTheElementsOneByOneInTheHost_StopsAfterTheLast_AndStepsBack()
        {
            Model m = new Model();
            m.UiApp.RaiseIdling();
            var player = new SelectionElementPlayer(new RevitElementSelector(m.UiApp.ActiveUIDocument, m.Exe));
            var stopped = new ManualResetEventSlim();
            // The event may fire from the player's own timing rather than the test's thread, so a
            // ManualResetEventSlim carries it to the polling loop.
            player.PlayerStopped += (sender, e) => stopped.Set();
            var seen = new List<string>();

            player.Reset(m.Guids);
            player.SetInterval(50);
            player.Start().Wait();
            Assert.True(player.IsPlaying);
            for (Stopwatch clock = Stopwatch.StartNew(); !stopped.IsSet && clock.ElapsedMilliseconds < 10000; Thread.Sleep(5))
            {
                m.UiApp.RaiseIdling();
                string selected = Selected(m).SingleOrDefault();
                // Only changes are recorded, so a selection seen over several polls counts once.
                // The expected list is each guid once, in order.
                if (selected != null && selected != seen.LastOrDefault())
                    seen.Add(selected);
            }

            Assert.True(stopped.IsSet);
            Assert.False(player.IsPlaying);
            Assert.Equal(m.Guids, seen);
            // After the last wall, index 2, one step back selects the second wall. Idling must be
            // raised again before the selection changes.
            player.StepBack().Wait();
            m.UiApp.RaiseIdling();
            Assert.Equal(new[] { m.Guids[1] }, Selected(m));
        }

        private static string[] Selected(Model m) =>
            m.UiApp.ActiveUIDocument.Selection.GetElementIds().Select(id => m.Doc.GetElement(id).UniqueId).ToArray();
    }
}
