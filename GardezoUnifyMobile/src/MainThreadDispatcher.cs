/*
 * Runs work on the UI thread identified by the thread id given at construction. It returns a task
 * that finishes once the work has run.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile
{
    public class MainThreadDispatcher : Platform.IDispatcher
    {
        public MainThreadDispatcher(int mainThreadId)
        {
            MainThreadId = mainThreadId;
        }

        public int MainThreadId { get; private set; }

        public bool IsOnMainThread
        {
            get
            {
                return Environment.CurrentManagedThreadId == MainThreadId;
            }
        }

        public Task Invoke(Action action)
        {
            // On the main thread the action runs inline, so any exception it throws leaves Invoke
            // directly instead of faulting the returned task.
            if (IsOnMainThread)
            {
                action();
                return Task.CompletedTask;
            }

            var tcs = new TaskCompletionSource<object>();

            // Off the main thread the work is queued, and the completion source carries its result
            // or exception back to the awaiting caller.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        public Task<T> Invoke<T>(Func<T> func)
        {
            if (IsOnMainThread)
            {
                return Task.FromResult(func());
            }

            var tcs = new TaskCompletionSource<T>();

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }
    }
}
