// Stand-in for the Android flavour of Xamarin.Essentials (assembly Xamarin.Essentials): permissions, location, media picker and folders with plain device behaviour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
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

        /// <summary>
        /// An empty body in this stub, unlike Xamarin.Essentials, which sets up its activity
        /// tracking here; CurrentActivity is read from StandIn instead.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>
        /// An empty body in this stub; in Xamarin.Essentials this call hands Android's answers on
        /// to pending permission requests, which this stub settles on its own from
        /// StandIn.UserGrantsPermissions.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// The device's runtime permissions (StandIn.PermissionAnswers): none is granted until
    /// requested; the user answers a request as StandIn.UserGrantsPermissions says. A permission
    /// the manifest does not declare cannot be requested.
    /// </summary>
    public static class Permissions
    {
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
                return Task.FromResult(Runtime.All(p => StandIn.PermissionAnswers.GetValueOrDefault(p)) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                EnsureDeclared();
                foreach (var permission in Runtime.Where(p => !StandIn.PermissionAnswers.GetValueOrDefault(p)))
                {
                    StandIn.PermissionAnswers[permission] = StandIn.UserGrantsPermissions;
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
            public override bool ShouldShowRationale() => Runtime.Any(p => StandIn.PermissionAnswers.TryGetValue(p, out bool granted) && !granted);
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
        /// <summary>
        /// The accuracy argument is dropped and the class has no DesiredAccuracy property, unlike
        /// Xamarin.Essentials, which keeps the accuracy on the request.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// The device's location provider: it has a fix only when the device has one
    /// (StandIn.LocationFix); without one a request waits its timeout and gives null. Without the
    /// location permission it gives no fix.
    /// </summary>
    public static class Geolocation
    {
        private static Location Fix => StandIn.LocationFix is double[] fix && fix.Length >= 2 ? new Location(fix[0], fix[1]) { Accuracy = fix.Length > 2 ? fix[2] : (double?)null } : null;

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

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        public ShareFile File { get; set; }
    }

    /// <summary>
    /// The share sheet: a chooser around ACTION_SEND whose stream is a content:// link of the
    /// app's file provider ({package}.fileProvider, the link's path being the file's), readable
    /// by the app that takes it.
    /// </summary>
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            var context = Application.Context;
            var intent = new Intent(Intent.ActionSend);
            // A fixed MIME type in this stub, unlike Xamarin.Essentials, which sets the type from
            // the shared file's content type.
            intent.SetType("application/octet-stream");
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse("content://" + context.PackageName + ".fileProvider" + Path.GetFullPath(request.File.FullPath)));
            var chooser = Intent.CreateChooser(intent, null);
            chooser.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            context.StartActivity(chooser);
            return Task.CompletedTask;
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class MediaPickerOptions
    {
    }

    /// <summary>
    /// The camera and the gallery: each takes the next photo file of StandIn.Photos (as if the
    /// user shot or picked it); with none the user cancels (null).
    /// </summary>
    public static class MediaPicker
    {
        public static async Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted)
            {
                throw new PermissionException("Camera permission was not granted: " + PermissionStatus.Denied);
            }
            return Next();
        }

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        private static FileResult Next() => StandIn.Photos.TryDequeue(out string photo) ? new FileResult(photo) : null;
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Application.Context.CacheDir.AbsolutePath;
    }
}
