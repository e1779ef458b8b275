using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.Core.Executors.Executors
{
    /// <summary>
    /// Runs work when the host raises Idling, where its API may be used, in the order it was
    /// asked for. Work asked for on the host's thread while the API may already be used there runs
    /// at once: inside work this executor runs, and in the command that made the executor, until
    /// the host first idles after it. Dispose stops listening and cancels the work still waiting.
    /// </summary>
    public class RevitIdlingAsyncEventExecutor : IAsyncExecutor, IDisposable
    {
        private readonly UIApplication _uiApp;
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<Action> _cancels = new List<Action>();
        private readonly int _hostThreadId = Environment.CurrentManagedThreadId;
        private bool _inApiContext = true;
        private bool _disposed;

        public RevitIdlingAsyncEventExecutor(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _uiApp.Idling += OnIdling;
        }

        public Task<T> Run<T>(Func<T> func)
        {
            var source = new TaskCompletionSource<T>();
            Action work = () =>
            {
                try { source.SetResult(func()); }
                catch (Exception e) { source.SetException(e); }
            };
            if (_inApiContext && Environment.CurrentManagedThreadId == _hostThreadId)
            {
                work();
                return source.Task;
            }
            lock (_queue)
            {
                if (_disposed)
                {
                    source.SetCanceled();
                }
                else
                {
                    _queue.Enqueue(work);
                    _cancels.Add(() => source.TrySetCanceled());
                }
            }
            return source.Task;
        }

        public Task Run(Action action) => Run<object>(() => { action(); return null; });

        private void OnIdling(object sender, IdlingEventArgs e)
        {
            _inApiContext = true;
            try
            {
                while (true)
                {
                    Action work;
                    lock (_queue)
                    {
                        if (_queue.Count == 0) break;
                        work = _queue.Dequeue();
                    }
                    work();
                }
            }
            finally
            {
                _inApiContext = false;
            }
        }

        public void Dispose()
        {
            _uiApp.Idling -= OnIdling;
            lock (_queue)
            {
                _disposed = true;
                _queue.Clear();
                _cancels.ForEach(cancel => cancel());
                _cancels.Clear();
            }
        }
    }
}
