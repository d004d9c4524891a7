using System;
using System.Threading.Tasks;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// Helpers for view models: run a command's task reporting its failure, and change bound
    /// collections on the main thread.
    /// </summary>
    internal static class UiTasks
    {
        /// <summary>
        /// Awaits the task; a failure becomes a notification.
        /// </summary>
        public static async void ReportFailure(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                AppResources.NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        /// <summary>
        /// Runs the action on the main thread (here when this is it).
        /// </summary>
        public static Task OnMainThread(Action action)
        {
            var dispatcher = AppResources.MainThreadDispatcher;
            if (dispatcher.IsOnMainThread)
            {
                action();
                return Task.CompletedTask;
            }

            return dispatcher.Invoke(action);
        }
    }
}
