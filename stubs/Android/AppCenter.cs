// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): records the calls, sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
        None = 99,
    }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;
        public static string AppSecret { get; private set; }
        public static Type[] Services { get; private set; } = Array.Empty<Type>();
        public static string UserId { get; private set; }

        /// <summary>
        /// Start only stores the secret and the service types. Nothing is configured or enabled
        /// here, unlike the real AppCenter.Start, which starts each listed service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
        }

        public static void SetUserId(string userId) => UserId = userId;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string name, IDictionary<string, string> properties)> Events { get; } = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
            {
                Events.Add((name, properties));
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<(Exception exception, IDictionary<string, string> properties)> Errors { get; } = new List<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors)
            {
                Errors.Add((exception, properties));
            }
        }
    }
}
