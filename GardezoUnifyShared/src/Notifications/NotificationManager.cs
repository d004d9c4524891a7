using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardezo.Platform;
using Gardezo.UnifyShared.Interfaces;

namespace Gardezo.UnifyShared.Notifications
{
    /// <summary>
    /// Keeps the notifications of this run and raises an alert for each new one.
    /// </summary>
    public class NotificationManager
    {
        private readonly IAppCenter m_appCenter;

        public NotificationManager(IAppCenter appCenter)
        {
            m_appCenter = appCenter;
        }

        public ObservableCollection<Notification> Notifications { get; } = new ObservableCollection<Notification>();

        public event EventHandler<EventArgs<Notification>> NotificationAdded;

        /// <summary>
        /// Records an exception (a System.Exception or any other thrown object; of an
        /// AggregateException, the exception it wraps) as a pending notification and reports it.
        /// </summary>
        public void AddSystemExceptonNotification(object exception, bool isTerminating = false)
        {
            var error = exception as Exception ?? new Exception(exception?.ToString());
            if (error is AggregateException aggregate && aggregate.InnerException != null)
            {
                error = aggregate.InnerException;
            }

            var notification = new Notification
            {
                Title = isTerminating ? "Notification_SystemExceptionTerminating_Title" : "Notification_SystemException_Title",
                Summary = error.Message,
                IsTerminating = isTerminating,
            };

            m_appCenter.TrackError(error, new Dictionary<string, string> { { "IsTerminating", isTerminating.ToString() } });

            Add(notification);
        }

        public void Add(Notification notification)
        {
            lock (Notifications)
            {
                Notifications.Add(notification);
            }

            NotificationAdded?.Invoke(this, new EventArgs<Notification>(notification));
        }
    }
}
