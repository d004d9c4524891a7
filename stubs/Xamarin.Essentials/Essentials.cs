// Stand-in for the Android flavour of Xamarin.Essentials (assembly Xamarin.Essentials): permissions, location, media picker and folders with plain device behaviour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public static class Platform
    {
        public static Activity CurrentActivity => StandIn.CurrentActivity;

        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// The device's runtime permissions: none is granted until requested; a request is answered
    /// by UserAnswer (env GARDEZO_PERMISSIONS=denied makes the user deny). A permission the
    /// manifest does not declare cannot be requested.
    /// </summary>
    public static class Permissions
    {
        private static readonly Dictionary<string, PermissionStatus> s_states = new Dictionary<string, PermissionStatus>();

        public static PermissionStatus UserAnswer { get; set; } = Environment.GetEnvironmentVariable("GARDEZO_PERMISSIONS") == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() => new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract void EnsureDeclared();

            public abstract bool ShouldShowRationale();
        }

        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();

            private IEnumerable<string> Runtime => RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission);

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                EnsureDeclared();
                lock (s_states)
                {
                    return Task.FromResult(Runtime.All(p => s_states.GetValueOrDefault(p) == PermissionStatus.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
                }
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                EnsureDeclared();
                lock (s_states)
                {
                    foreach (var permission in Runtime.Where(p => s_states.GetValueOrDefault(p) != PermissionStatus.Granted))
                    {
                        s_states[permission] = UserAnswer;
                    }
                }
                return CheckStatusAsync();
            }

            public override void EnsureDeclared()
            {
                var declared = StandIn.Manifest?.Root?.Elements("uses-permission").Select(e => (string)e.Attribute((System.Xml.Linq.XNamespace)"http://schemas.android.com/apk/res/android" + "name")).ToList();
                var missing = declared == null ? null : RequiredPermissions.Select(p => p.androidPermission).FirstOrDefault(p => !declared.Contains(p));
                if (missing != null)
                {
                    throw new PermissionException($"You need to declare using the permission: `{missing}` in your AndroidManifest.xml");
                }
            }

            /// <summary>True once the user has denied one of the permissions.</summary>
            public override bool ShouldShowRationale()
            {
                lock (s_states)
                {
                    return Runtime.Any(p => s_states.GetValueOrDefault(p) == PermissionStatus.Denied);
                }
            }
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
            {
                (Android.Manifest.Permission.AccessCoarseLocation, true),
                (Android.Manifest.Permission.AccessFineLocation, true),
            };
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { (Android.Manifest.Permission.Camera, true) };
        }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// The device's location provider: it has a fix only when one is set (Fix, or env
    /// GARDEZO_LOCATION="lat,lon[,accuracy]"); without one a request waits its timeout and gives null.
    /// </summary>
    public static class Geolocation
    {
        public static Location Fix { get; set; } = ParseFix(Environment.GetEnvironmentVariable("GARDEZO_LOCATION"));

        private static Location ParseFix(string text)
        {
            var parts = text?.Split(',').Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            return parts == null || parts.Length < 2 ? null : new Location(parts[0], parts[1]) { Accuracy = parts.Length > 2 ? parts[2] : (double?)null };
        }

        private static async Task EnsureGranted()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted
                && await Permissions.RequestAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
            {
                throw new PermissionException("LocationWhenInUse permission was not granted: " + PermissionStatus.Denied);
            }
        }

        public static async Task<Location> GetLastKnownLocationAsync()
        {
            await EnsureGranted();
            return Fix;
        }

        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            await EnsureGranted();
            if (Fix == null)
            {
                await Task.Delay(request.Timeout);
                return null;
            }
            Fix.Timestamp = DateTimeOffset.UtcNow;
            return Fix;
        }
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// The camera and the gallery: each takes the next photo file queued in Photos (as if the
    /// user shot or picked it); with none queued the user cancels (null).
    /// </summary>
    public static class MediaPicker
    {
        public static Queue<string> Photos { get; } = new Queue<string>();

        public static async Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted)
            {
                throw new PermissionException("Camera permission was not granted: " + PermissionStatus.Denied);
            }
            return Next();
        }

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        private static FileResult Next()
        {
            lock (Photos)
            {
                return Photos.Count > 0 ? new FileResult(Photos.Dequeue()) : null;
            }
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Application.Context.CacheDir.AbsolutePath;

        public static string AppDataDirectory => Application.Context.FilesDir.AbsolutePath;
    }
}
