/*
 * Plays over the element GUIDs passed to Reset, starting at position pos (0 by default), at a
 * settable interval; stopping and stepping are awaitable, and a PlayerStopped event is exposed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Tools
{
    public interface IElementPlayer
    {
        bool IsPlaying { get; }

        Task Stop();

        Task StepForeward();

        Task StepBack();

        void SetInterval(double interval);

        void Reset(IEnumerable<string> elementGuids);

        Task Start(int pos = 0);
        
        event System.EventHandler PlayerStopped;
    }
}
