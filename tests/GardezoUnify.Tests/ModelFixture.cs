using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Interfaces;
using Xunit;

namespace GardezoUnify.Tests
{
    /// <summary>
    /// The shared model is built once a process, as on the phone, with the Forms UI's services on
    /// the stand-in main looper; tests that use AppResources share it through this collection.
    /// </summary>
    [CollectionDefinition("Model")]
    public class ModelCollection : ICollectionFixture<ModelFixture>
    {
    }

    public class ModelFixture
    {
        public static readonly RecordingAppCenter AppCenter = new RecordingAppCenter();
        public static readonly TempFileBrowser FileBrowser = new TempFileBrowser();

        public ModelFixture()
        {
            AppResources.InitModel(null, null, null, AppCenter, null, FileBrowser, "1.0.0", "Test Device");
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            Android.Runtime.StandIn.RunOnMain(() =>
            {
                AppResources.MainThreadDispatcher = new Gardezo.UnifyMobile.MainThreadDispatcher(Environment.CurrentManagedThreadId);
                AppResources.Popupper = new Gardezo.UnifyMobile.Popupper();
            });
        }
    }

    public class RecordingAppCenter : IAppCenter
    {
        public List<Exception> Errors { get; } = new List<Exception>();

        public void TrackEvent(string eventName)
        {
        }

        public void TrackError(Exception ex, IDictionary<string, string> props)
        {
            Errors.Add(ex);
        }
    }

    /// <summary>
    /// A files folder of its own for the model; what is shared is tested through the app's
    /// FileBrowser (GardezoUnify.Android.Tests).
    /// </summary>
    public class TempFileBrowser : IFileBrowser
    {
        public string AppDataFolder { get; } = TempFolder.Create();

        public Task ShareFile(string path) => Task.CompletedTask;
    }

    public static class TempFolder
    {
        public static string Create()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gardezo-tests", Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
