/*
 * Steps through a list of element ids one at a time, asking the selector to select each one and,
 * when a marker was given, marking the grid row with the same index. Reset must load the ids
 * before Start, StepForeward or StepBack, since all of them read that array. Start arms a timer
 * whose ticks advance the index until the last id has been shown, then stop playback and raise
 * PlayerStopped. The step methods stop playback and move one place, doing nothing at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Tools
{
    public class SelectionElementPlayer : IElementPlayer
    {
        private IElementSelector _selector;
        private IItemMarker _marker;
        private const int _oneSecond = 1000;
        private bool _isPlaying;
        private int _elementIndex;
        private string[] _elementGuids;
        public bool IsPlaying => _isPlaying;
        /// <summary>
        /// The interval is in milliseconds and starts at one second until SetInterval changes it.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(_oneSecond);

        public SelectionElementPlayer(IElementSelector selector, IItemMarker marker = null)
        {
            _marker = marker;
            _selector = selector;
            _timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the selector and marker
        /// are called off the UI thread. With 3 ids and the index at 2, the next index 3 is out of
        /// range, so playback stops.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (IndexInRange(_elementIndex + 1))
            {
                _elementIndex++;
                WorkTheTick();
            }
            else
            {
                _ = Stop();
                PlayerStopped?.Invoke(this, null);
            }
        }

        private void WorkTheTick()
        {
            _selector.SelectOne(_elementGuids[_elementIndex]);
            _marker?.MarkRow(_elementIndex);
        }

        private bool IndexInRange(int index)
        {
            // Index -1, which Start uses to play from the beginning, is out of range here, but the
            // next tick checks -1 + 1 = 0 and selects the first element.
            return index > -1 && index < _elementGuids.Length;
        }

        public async Task Stop()
        {
            _timer.Stop();
            _isPlaying = false;
        }

        public async Task StepForeward()
        {
            await Stop();
            if (IndexInRange(_elementIndex + 1))
            {
                _elementIndex++;
                WorkTheTick();
            }
        }

        public async Task StepBack()
        {
            await Stop();
            if (IndexInRange(_elementIndex - 1))
            {
                _elementIndex--;
                WorkTheTick();
            }
        }

        public void SetInterval(double interval)
        {
            _timer.Interval = interval;
        }

        public event EventHandler PlayerStopped;

        public void Reset(IEnumerable<string> elementGuids)
        {
            _elementGuids = elementGuids.ToArray();
        }

        /// <summary>
        /// pos is the 0-based index playback starts at, and the index is set one before it because
        /// the first tick increments first; pos 3 gives index 2, so the fourth element is selected,
        /// and pos 0 starts from the first.
        /// If pos-1 is out of range or is the last index, playback restarts from the first element.
        /// An empty list does nothing.
        /// </summary>
        public async Task Start(int pos = 0)
        {
            pos--;
            if (_elementGuids.Any())
            {
                if (IndexInRange(pos) && NotLastElement(pos))
                {
                    _elementIndex = pos;
                }
                else
                {
                    _elementIndex = -1;
                }
                _isPlaying = true;
                _timer.Start();
            }
        }

        private bool NotLastElement(int position)
        {
            return !(_elementGuids.Count() - 1 == position);
        }
    }
}
