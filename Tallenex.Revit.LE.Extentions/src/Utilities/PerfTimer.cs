using System;
using System.Diagnostics;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Times a block of work (from its making to its disposal) and writes the time to the debug
    /// log.
    /// </summary>
    public class PerfTimer : IDisposable
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public PerfTimer(string name)
        {
            _name = name;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            DebugUtilities.WriteLine(_name + ": " + _stopwatch.ElapsedMilliseconds + " ms");
        }
    }
}
