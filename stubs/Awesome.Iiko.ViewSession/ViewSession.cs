// Stand-in for Awesome.Iiko.ViewSession, which no registry serves: one UI thread for the plugin's WPF windows.
// Initialize and the session's fields and signatures use no WPF type, so the plugin starts where WPF is absent;
// only showing or closing a window needs it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        private static BlockingCollection<Action> _queue;
        private static Thread _thread;

        public static void Initialize()
        {
            _queue = new BlockingCollection<Action>();
            _thread = new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = nameof(ViewSession) };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        public static void Shutdown()
        {
            _queue?.CompleteAdding();
            _thread?.Join();
        }

        /// <summary>Runs the action on the UI thread and returns when it ends, with its exception if any.</summary>
        internal static void Invoke(Action action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }

            Exception error = null;
            using var done = new ManualResetEventSlim();
            _queue.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }

    /// <summary>Shows the plugin's windows on the UI thread, one at a time.</summary>
    public sealed class WindowSession
    {
        private object _shown;

        /// <summary>Shows the window that the factory makes, modally, and returns when it closes.</summary>
        public void ShowView(Func<object> factory) => ViewSession.Invoke(() => ShowDialog(factory));

        /// <summary>Closes the window shown, if any.</summary>
        public void Close()
        {
            if (_shown is Window window)
            {
                window.Dispatcher.Invoke(window.Close);
            }
        }

        private void ShowDialog(Func<object> factory)
        {
            var window = (Window) factory();
            _shown = window;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                _shown = null;
            }
        }
    }
}
