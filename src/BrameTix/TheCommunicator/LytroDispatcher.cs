using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ELTADEX.Optics.LightField.Lytro.Net;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// Runs camera operations one at a time, by priority, on a background thread of its own.
    /// </summary>
    public class LytroDispatcher
    {
        private readonly LytroNetClient _lytro;
        private readonly StatusViewModel _status;
        private Dispatcher _dispatcher;


        /// <summary>
        /// Initializes a new LytroDispatcher object.
        /// </summary>
        /// <param name="lytro">The connection to the camera.</param>
        /// <param name="status">The status that shows the running operation and its progress.</param>
        public LytroDispatcher(LytroNetClient lytro, StatusViewModel status)
        {
            _lytro = lytro;
            _status = status;
            _lytro.ProgressChanged += OnProgressChanged;

            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
        }

        /// <summary>
        /// Queues a camera operation.
        /// </summary>
        /// <param name="text">The status text while it runs.</param>
        /// <param name="action">The operation.</param>
        /// <param name="priority">The priority.</param>
        /// <returns>The task of the operation.</returns>
        public Task Queue(string text, Action<LytroNetClient> action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Queue<object>(text, lytro => { action(lytro); return null; }, priority);
        }

        /// <summary>
        /// Queues a camera operation that returns a result.
        /// </summary>
        /// <typeparam name="T">The type of the result.</typeparam>
        /// <param name="text">The status text while it runs.</param>
        /// <param name="func">The operation.</param>
        /// <param name="priority">The priority.</param>
        /// <returns>The task of the operation.</returns>
        public Task<T> Queue<T>(string text, Func<LytroNetClient, T> func, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return _dispatcher.InvokeAsync(() =>
            {
                _status.PushStatus(text);
                try
                {
                    return func(_lytro);
                }
                finally
                {
                    _status.ProgressVisibility = Visibility.Hidden;
                    _status.PopStatus();
                }
            }, priority).Task;
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _status.ProgressValue = e.ProgressPercentage;
            _status.ProgressVisibility = Visibility.Visible;
        }
    }
}
