using System;
using System.Collections.Generic;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Analytics and crash reporting.
    /// </summary>
    public interface IAppCenter
    {
        void TrackEvent(string eventName);

        void TrackError(Exception ex, IDictionary<string, string> props);
    }
}
