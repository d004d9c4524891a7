/*
 * Tracks which activities are resumed and raises RunningInForegroundChanged only when that set
 * goes from empty to non-empty or back. The single instance registers for lifecycle callbacks on
 * first access, so only resumes and pauses after that point are seen. Only resume and pause change
 * state; the other callbacks are required by the interface and do nothing.
 */
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;

namespace Gardezo.UnifyAndroid
{
    /// <summary>
    /// Follows the activities' lifecycle: the app runs in the foreground while one of its
    /// activities is resumed.
    /// </summary>
    public class ForegroundTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private static ForegroundTracker s_instance;
        /// <summary>
        /// Being a set, a repeated resume of the same activity counts once, and pausing an activity
        /// that is not in the set changes nothing.
        /// </summary>
        private readonly HashSet<Activity> m_resumed = new HashSet<Activity>();

        private ForegroundTracker()
        {
            ((Application)Application.Context).RegisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created on first access; that is also when the lifecycle registration happens.
        /// </summary>
        public static ForegroundTracker Instance => s_instance ??= new ForegroundTracker();

        public event EventHandler RunningInForegroundChanged;

        public bool RunningInForeground => m_resumed.Count > 0;

        public bool ApiServiceInForeground { get; set; }

        public void OnActivityResumed(Activity activity) => Change(() => m_resumed.Add(activity));

        public void OnActivityPaused(Activity activity) => Change(() => m_resumed.Remove(activity));

        /// <summary>
        /// Compares the flag before and after the change. For example, pausing A while B is still
        /// resumed leaves one entry, so no event fires; pausing B afterwards empties the set and
        /// raises the event.
        /// </summary>
        private void Change(Action change)
        {
            bool before = RunningInForeground;
            change();
            if (before != RunningInForeground)
            {
                RunningInForegroundChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
