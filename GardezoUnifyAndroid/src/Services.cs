using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Views;
using Gardezo.UnifyShared.Interfaces;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Gardezo.UnifyAndroid
{
    public static class ActivityUtilities
    {
        /// <summary>
        /// The activity in the foreground; null when there is none, unless required.
        /// </summary>
        public static Activity GetCurrentActivity(bool required)
        {
            return Xamarin.Essentials.Platform.CurrentActivity
                ?? (required ? throw new InvalidOperationException("No activity is in the foreground.") : (Activity)null);
        }
    }

    public class MemoryManager : IMemoryManager
    {
        public event EventHandler LowMemory;

        public void FireLowMemory()
        {
            LowMemory?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Authenticator : IAuthenticator
    {
    }

    public class Audio : IAudio
    {
        public Audio(Context context)
        {
        }
    }

    /// <summary>
    /// The app's files folder; files are handed on to other apps through the share sheet, as a
    /// content link of Xamarin.Essentials' file provider.
    /// </summary>
    public class FileBrowser : IFileBrowser
    {
        public string AppDataFolder => Application.Context.FilesDir.AbsolutePath;

        public Task ShareFile(string path)
        {
            return Share.RequestAsync(new ShareFileRequest(new ShareFile(path)));
        }

        /// <summary>
        /// The display name of a picked document, as its provider reports it.
        /// </summary>
        public static string GetFileNameFromContentUri(Android.Net.Uri uri)
        {
            using (var cursor = Application.Context.ContentResolver.Query(uri, new[] { OpenableColumns.DisplayName }, null, null, null))
            {
                return cursor != null && cursor.MoveToFirst() ? cursor.GetString(cursor.GetColumnIndex(OpenableColumns.DisplayName)) : uri.LastPathSegment;
            }
        }
    }

    /// <summary>
    /// The app's version, from its informational version; a pre-release label marks a beta.
    /// </summary>
    public static class SoftwareInfo
    {
        public static Assembly Assembly { private get; set; }

        public static string Version => (Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Assembly.GetName().Version.ToString()).Split('+')[0];

        public static bool IsBetaVersion => Version.Contains("-");
    }

    public static class MenuItemExtensions
    {
        public static IMenuItem TintIcon(this IMenuItem item, Color color)
        {
            item.Icon?.SetColorFilter(color, PorterDuff.Mode.SrcIn);
            return item;
        }
    }
}
