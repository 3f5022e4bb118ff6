/*
 * Runs a piece of work off the UI thread and hands its result back on the Dispatcher of the thread
 * that started it.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace TALRORO.Common.Util
{
    public static class AsyncUI
    {
        public static void AsyncRun<T>(Func<T> work, Action<T> onUiThread)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(state =>
            {
                T result = work();
                dispatcher.BeginInvoke(onUiThread, result);
            });
        }
    }
}
