using System;

namespace Gardezo.UnifyShared.Notifications
{
    /// <summary>
    /// A user-visible notification. With parameters, Title and Summary are string keys that are
    /// translated and formatted; without them they are shown as they are.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }
        public object[] TitleParameters { get; set; }
        public string Summary { get; set; }
        public object[] SummaryParameters { get; set; }

        /// <summary>
        /// True until the notification has been shown.
        /// </summary>
        public bool IsPending { get; set; } = true;

        public bool IsTerminating { get; set; }

        public DateTime Time { get; set; } = DateTime.Now;
    }
}
