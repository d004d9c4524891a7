/*
 * Mirrors the notification manager's list for display, newest first. Each change to the manager's
 * collection rebuilds the whole mirror from a snapshot taken under a lock on that collection. The
 * remove and clear commands act on the manager's collection, and its change event then rebuilds
 * the mirror.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.UnifyShared.Notifications;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The notifications of this run, newest first, with remove and clear.
    /// </summary>
    public class NotificationsViewModel : ViewModelBase
    {
        private readonly NotificationManager m_manager;

        /// <summary>
        /// One notification with its title and summary as shown.
        /// </summary>
        public class Item
        {
            public Item(Notification notification)
            {
                Notification = notification;
                // Title and Summary are translated and formatted once, when the item is built.
                Title = Text(notification.Title, notification.TitleParameters);
                Summary = Text(notification.Summary, notification.SummaryParameters);
            }

            public Notification Notification { get; }
            public string Title { get; }
            public string Summary { get; }
            /// <summary>
            /// "g" is the general short date and time pattern of the current culture.
            /// </summary>
            public string Time => Notification.Time.ToString("g");

            private static string Text(string text, object[] parameters)
            {
                // With no parameters the translated text is used as it stands; otherwise its
                // placeholders are filled from parameters in order.
                return parameters == null ? Strings.T(text) : string.Format(Strings.T(text), parameters);
            }
        }

        public NotificationsViewModel()
        {
            m_manager = AppResources.NotificationManager;
            Notifications = new ObservableCollection<Item>();
            // Removes the notification from the manager, not from this list; the rebuild that
            // follows takes the item out of the display.
            RemoveCommand = new RelayCommand<Item>(item => m_manager.Notifications.Remove(item.Notification));
            ClearCommand = new RelayCommand(() => m_manager.Notifications.Clear());

            m_manager.Notifications.CollectionChanged += OnNotificationsChanged;
            // Called once by hand, with null arguments that the handler never reads, to fill the
            // list with the notifications that already exist.
            OnNotificationsChanged(null, null);
        }

        public ObservableCollection<Item> Notifications { get; }

        public RelayCommand<Item> RemoveCommand { get; }

        public RelayCommand ClearCommand { get; }

        private void OnNotificationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Notification[] newestFirst;
            // The snapshot is taken under the lock; the display list is then rebuilt outside it.
            lock (m_manager.Notifications)
            {
                // Reverse puts the manager's last entry first.
                newestFirst = m_manager.Notifications.Reverse().ToArray();
            }

            Notifications.Clear();
            foreach (var notification in newestFirst)
            {
                Notifications.Add(new Item(notification));
            }
        }
    }
}
