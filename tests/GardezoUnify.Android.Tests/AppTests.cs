/*
 * Drives the Android app end to end through StandIn. An xUnit collection fixture launches the app
 * once per process with a new temporary data folder. Each test then acts as a user would, with
 * taps, menu actions, touch events, popup answers and activity results run on the main thread.
 * Until polls a condition on the main thread and fails after 10 seconds, and the tests wait
 * through it because fragments, popups and list rows appear asynchronously. Bound, Port and Shared
 * reach the API service and the share sheet the way another app would. All tests share the one
 * launched app, so states, permission answers and the SDK level set by one test stay in place for
 * tests that run after it unless that test resets them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using GalaSoft.MvvmLight.Command;
using Gardezo.UnifyAndroid;
using Gardezo.UnifyAndroid.Api;
using Gardezo.UnifyAndroid.Fragments;
using Gardezo.UnifyAndroid.ViewRenderers;
using Gardezo.UnifyMobile;
using Gardezo.UnifyMobile.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyMobile.Views.Dialogs;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AApplication = Android.App.Application;
using AView = Android.Views.View;
using FDialog = Gardezo.UnifyMobile.Views.Dialogs.Dialog;
using Strings = Gardezo.UnifyShared.Strings;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Uri = Android.Net.Uri;

namespace GardezoUnify.AndroidTests
{
    /// <summary>
    /// Every test class marked [Collection("App")] shares one AppFixture, so xUnit creates it once
    /// and runs those tests one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// Starts the app once a process from its launcher activity, with a fresh files folder, as a
    /// phone would.
    /// </summary>
    public class AppFixture
    {
        public AppFixture()
        {
            // The data folder must be set before Launch so that the app takes it as its files
            // folder; the first test checks FileBrowser.AppDataFolder against it. A new GUID
            // folder per process keeps states from earlier runs out of this one.
            StandIn.DataDir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gardezo-tests", Guid.NewGuid().ToString("N"))).FullName;
            StandIn.Launch(typeof(MainActivity).Assembly);
            // The constructor blocks until MainActivity is current, so every test starts with the
            // main window up.
            AppTests.Until(() => StandIn.CurrentActivity is MainActivity);
            App = Xamarin.Forms.Application.Current;
        }

        public static Xamarin.Forms.Application App { get; private set; }
    }

    [Collection("App")]
    public partial class AppTests
    {
        /// <summary>
        /// The name the simulated instrument is expected under; its first six characters, PM1012,
        /// are the model the first test checks.
        /// </summary>
        private const string Instrument = "PM1012300001";

        /// <summary>
        /// Single throws when there is no MainActivity or more than one, so a second launched
        /// instance fails the test.
        /// </summary>
        private static MainActivity Main => StandIn.Activities.OfType<MainActivity>().Single();

        private static DirectoryInfo States => new DirectoryInfo(AppResources.ConfigurationManager.StatesFolder);

        /// <summary>
        /// The file name of the selected state, such as "First state.ivs"; tests compare it to see
        /// which state is current.
        /// </summary>
        private static string Current => AppResources.ConfigurationManager.AppState.UserStateDatabaseFileName;

        /// <summary>
        /// Runs the condition on the main thread through StandIn.RunOnMain, so UI state is read on
        /// the thread that changes it. Retries every 10 ms and fails with "timed out" once 10
        /// seconds have passed since the first try.
        /// </summary>
        internal static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!StandIn.RunOnMain(condition))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Polls until find gives a non-null object and returns it; the lambda captures found, so
        /// the result of the successful call is the one returned.
        /// </summary>
        private static T Until<T>(Func<T> find) where T : class
        {
            T found = null;
            Until(() => (found = find()) != null);
            return found;
        }

        private static void OnMain(Action action) => StandIn.RunOnMain(action);

        /// <summary>
        /// Only a resumed fragment counts, so one that is still in the manager while being removed
        /// is not returned; SingleOrDefault throws if two resumed fragments of T are present.
        /// </summary>
        private static T Shown<T>(FragmentManager manager) where T : Fragment => manager.Fragments.OfType<T>().SingleOrDefault(f => f.IsResumed);

        /// <summary>
        /// Null while the RecyclerView has no laid-out holder for that position, which is why
        /// callers wrap it in Until.
        /// </summary>
        private static AView Row(RecyclerView list, int position) => list.FindViewHolderForLayoutPosition(position)?.ItemView;

        private static T Find<T>(Fragment fragment, int id) where T : AView => fragment.View.FindViewById<T>(id);

        /// <summary>
        /// Dispatches the event straight to the view, with zero down and event times and no meta
        /// state, so the view's own touch handling is exercised without a window.
        /// </summary>
        private static void Touch(AView view, MotionEventActions action, float x, float y) => view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, y, MetaState.None));

        /// <summary>
        /// Answers the popup with that title (a string key), after looking at it.
        /// </summary>
        private static void Answer(string titleKey, bool ok, Action<FDialog> check = null)
        {
            // The cast to the concrete Popupper exposes DialogContainer, whose Forms children are
            // the open popups.
            var popupper = (Popupper)AppResources.Popupper;
            // Strings.T turns the key into the shown title; LastOrDefault takes the newest popup
            // with that title when several are stacked.
            var dialog = Until(() => popupper.DialogContainer.Children.OfType<FDialog>().LastOrDefault(d => d.Title == Strings.T(titleKey)));
            OnMain(() =>
            {
                // The check runs before the button is clicked, while the popup still holds the
                // values under test.
                check?.Invoke(dialog);
                (ok ? dialog.OkButton : dialog.CancelButton).SendClicked();
            });
        }

        private static void NewState(string title, bool select) => OnMain(() =>
        {
            // Creates the state file through the view model, without the UI, and when select is
            // set makes it the current state; this runs on the main thread, like the app's own
            // calls.
            var path = new StateManagerViewModel { StateTitle = title }.AddStateFromOptions();
            if (select)
            {
                AppResources.ConfigurationManager.ChangeUserStateDatabasePath(path);
            }
        });

        private static StateManagerFragment OpenStateManager()
        {
            // Executes the navigation command that the menu runs. Both waits below are needed
            // because the StateManagerFragment lives in the dialog's child manager and can only
            // appear once the dialog exists.
            OnMain(() => AppResources.NavigationViewModel.ManageStatesCommand.Execute(null));
            var dialog = Until(() => Shown<StateManagerDialogFragment>(Main.SupportFragmentManager));
            return Until(() => Shown<StateManagerFragment>(dialog.ChildFragmentManager));
        }

        /// <summary>
        /// Opens Add in the state manager and taps the option with that title.
        /// </summary>
        private static CreateStateFragment AddState(string title, int option)
        {
            var manager = OpenStateManager();
            OnMain(() => Find<Toolbar>(manager, Gardezo.UnifyAndroid.Resource.Id.my_toolbar).Menu.PerformIdentifierAction(Gardezo.UnifyAndroid.Resource.Id.create_state, 0));
            // The create page is added to the child manager of the state manager dialog, the
            // parent of the manager page, not to the manager page itself.
            var create = Until(() => Shown<CreateStateFragment>(manager.ParentFragment.ChildFragmentManager));
            // Option rows are numbered from 0. The tests use 0 for a blank state, 1 for the IPA
            // PIM options page and 2 for import, as their checks show.
            var row = Until(() => Row(Find<RecyclerView>(create, Gardezo.UnifyAndroid.Resource.Id.OptionsList), option));
            OnMain(() =>
            {
                // The title is set before the click because choosing an option uses it; with an
                // empty title the app refuses with StateManager_TitleEmpty, as the first-run test
                // checks.
                Find<EditText>(create, Gardezo.UnifyAndroid.Resource.Id.StateTitleEditor).Text = title;
                row.PerformClick();
            });
            return create;
        }

        /// <summary>
        /// Completes Binder when the service connects; TrySetResult ignores any later connection,
        /// and disconnection is not tracked.
        /// </summary>
        private sealed class Connection : Java.Lang.Object, IServiceConnection
        {
            public TaskCompletionSource<IBinder> Binder { get; } = new TaskCompletionSource<IBinder>();

            public void OnServiceConnected(ComponentName name, IBinder service) => Binder.TrySetResult(service);

            public void OnServiceDisconnected(ComponentName name)
            {
            }
        }

        /// <summary>
        /// A handler on the main looper that receives the service's reply; Arg1 of the first reply
        /// is taken as the TCP port.
        /// </summary>
        private sealed class Replies : Handler
        {
            public Replies() : base(Looper.MainLooper)
            {
            }

            public TaskCompletionSource<int> Port { get; } = new TaskCompletionSource<int>();

            public override void HandleMessage(Message msg) => Port.TrySetResult(msg.Arg1);
        }

        /// <summary>
        /// The messenger of the service, bound as a client app binds it.
        /// </summary>
        private static Messenger Bound()
        {
            var connection = new Connection();
            // Binds by action and explicit package name, as an outside app must. AutoCreate starts
            // the service if it is not running, and BindService returns false when nothing
            // matches.
            Assert.True(AApplication.Context.BindService(new Intent("com.gardezo.api.ApiService").SetPackage("com.gardezo.IVAApp"), connection, Bind.AutoCreate));
            // WaitAsync throws after 10 seconds without OnServiceConnected, and .Result blocks
            // this test thread until then.
            return new Messenger(connection.Binder.Task.WaitAsync(TimeSpan.FromSeconds(10)).Result);
        }

        /// <summary>
        /// Asks the bound service's messenger for its TCP port, as a client app does.
        /// </summary>
        private static int Port()
        {
            var replies = new Replies();
            // What 1 asks for the port, and ReplyTo carries the handler that receives the answer.
            // The service test also sends What 1 without ReplyTo to check that this raises no
            // uncaught error.
            Bound().Send(new Message { What = 1, ReplyTo = new Messenger(replies) });
            return replies.Port.Task.WaitAsync(TimeSpan.FromSeconds(10)).Result;
        }

        /// <summary>
        /// What the last share sheet hands on: a content link, readable by the app that takes it,
        /// read back through the content resolver.
        /// </summary>
        private static byte[] Shared()
        {
            // Takes the latest chooser intent and unwraps the ACTION_SEND intent held in its
            // EXTRA_INTENT.
            var send = (Intent)Until(() => StandIn.StartedIntents.LastOrDefault(i => i.Action == Intent.ActionChooser)).Extras[Intent.ExtraIntent];
            var link = (Uri)send.Extras[Intent.ExtraStream];
            // One tuple checks that the inner intent is a send, that its stream is a content link
            // and that it grants read access, which the receiving app needs to open the link.
            Assert.Equal((Intent.ActionSend, "content", ActivityFlags.GrantReadUriPermission), (send.Action, link.Scheme, send.Flags & ActivityFlags.GrantReadUriPermission));
            using var stream = new MemoryStream();
            // Reads through the content resolver, so the file provider's mapping from link to file
            // is what the test checks, not the raw path.
            AApplication.Context.ContentResolver.OpenInputStream(link).CopyTo(stream);
            return stream.ToArray();
        }

        [Fact]
        public async Task StartBindsTheServiceAndShowsTheWindowWithTheInstrumentReachable()
        {
            Assert.True(AppResources.IsModelInitialised);
            // The service was started during app startup and is registered under its type.
            Assert.IsType<ApiService>(StandIn.Services[typeof(ApiService)]);
            Assert.Equal(StandIn.DataDir, AppResources.FileBrowser.AppDataFolder);
            Assert.IsType<MainWindow>(AppFixture.App.MainPage);

            // A TCP client on the port the service reports and a client on the abstract Unix
            // socket (the leading NUL) are connected at the same time, and the server must count
            // both.
            using (var tcp = new TcpClient())
            using (var unix = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
            {
                tcp.Connect(IPAddress.Loopback, Port());
                unix.Connect(new UnixDomainSocketEndPoint("\0com.gardezo.unify.api.socket"));
                Until(() => AppResources.UnifyApiServer.Clients == 2);
            }
            // Leaving the using block closes both sockets, and the client count must fall back to
            // 0.
            Until(() => AppResources.UnifyApiServer.Clients == 0);

            // The view model is created on the main thread. The instrument may only be listed
            // after Refresh completes, so the lookup still waits.
            var devices = StandIn.RunOnMain(() => new DevicesViewModel());
            await devices.Refresh();
            var device = Until(() => devices.Instruments.FirstOrDefault(i => i.Name == Instrument));
            Assert.Equal("PM1012", device.Model);
        }

        [Fact]
        public void FirstRunAsksForAStateUntilAValidOneIsCreated()
        {
            // On a first run there is no state, so the startup dialog opens with the create page
            // inside it.
            var startup = Until(() => Shown<StartupDialogFragment>(Main.SupportFragmentManager));
            var create = Until(() => Shown<CreateStateFragment>(startup.ChildFragmentManager));
            var blank = Until(() => Row(Find<RecyclerView>(create, Gardezo.UnifyAndroid.Resource.Id.OptionsList), 0));
            var editor = StandIn.RunOnMain(() => Find<EditText>(create, Gardezo.UnifyAndroid.Resource.Id.StateTitleEditor));
            OnMain(() =>
            {
                // Neither way out is offered: the toolbar has no back navigation (false), and the
                // dialog consumes the Back key (true) without closing.
                Assert.False(Find<Toolbar>(create, Gardezo.UnifyAndroid.Resource.Id.Toolbar).PerformNavigationClick());
                Assert.True(startup.Dialog.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back)));
                editor.Text = "";
                // A blank option with an empty title is an invalid choice.
                blank.PerformClick();
            });
            // The invalid-options popup must give the empty-title message; OK dismisses it.
            Answer("StateManager_InvalidStateOptions", true, d => Assert.Equal(Strings.T("StateManager_TitleEmpty"), d.Message));
            StandIn.Idle();
            // After StandIn.Idle the startup dialog must still be resumed and showing, so the
            // invalid choice did not close it.
            Assert.True(StandIn.RunOnMain(() => startup.IsResumed && startup.Dialog.IsShowing));

            OnMain(() =>
            {
                editor.Text = "First state";
                blank.PerformClick();
            });
            Until(() => !Main.SupportFragmentManager.Fragments.Contains(startup));
            // The state file name is the title followed by .ivs.
            Assert.Equal("First state.ivs", Current);
            Assert.NotNull(AppResources.ConfigurationManager.UserState);
        }

        [Fact]
        public void StateManagerRenamesAddsSharesDeletesAndSelectsStates()
        {
            // Alpha becomes current; Beta and Gamma exist but are not selected.
            NewState("Alpha", true);
            NewState("Beta", false);
            NewState("Gamma", false);
            var manager = OpenStateManager();
            var dialog = manager.ParentFragment;
            AView RowOf(string title)
            {
                // Searches the list's attached child views rather than its adapter, so only rows
                // that are laid out are found, and null means that no shown row has the title.
                var list = Find<RecyclerView>(manager, Gardezo.UnifyAndroid.Resource.Id.stateList);
                return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).FirstOrDefault(row => row.FindViewById<TextView>(Gardezo.UnifyAndroid.Resource.Id.topLabel).Text == title);
            }
            ViewStates Shows(string title, int id) => RowOf(title).FindViewById<AView>(id).Visibility;
            void Menu(int id) => OnMain(() => Find<Toolbar>(manager, Gardezo.UnifyAndroid.Resource.Id.my_toolbar).Menu.PerformIdentifierAction(id, 0));

            Until(() => RowOf("Gamma") != null);
            OnMain(() =>
            {
                // The current state, Alpha, shows its description and hides delete, while Beta,
                // which is not current, hides the description and shows delete.
                Assert.Equal((ViewStates.Visible, ViewStates.Gone), (Shows("Alpha", Gardezo.UnifyAndroid.Resource.Id.description), Shows("Alpha", Gardezo.UnifyAndroid.Resource.Id.deleteItemButton)));
                Assert.Equal((ViewStates.Gone, ViewStates.Visible), (Shows("Beta", Gardezo.UnifyAndroid.Resource.Id.description), Shows("Beta", Gardezo.UnifyAndroid.Resource.Id.deleteItemButton)));
            });

            Menu(Gardezo.UnifyAndroid.Resource.Id.rename_state);
            // Rename acts on the current state: the prompt starts with Alpha, and setting Alpha 2
            // before OK renames its file, so Current becomes Alpha 2.ivs.
            Answer("StateManager_RenameStatePrompt_Title", true, d =>
            {
                Assert.Equal("Alpha", ((EntryDialog<string>)d).Value);
                ((EntryDialog<string>)d).Value = "Alpha 2";
            });
            Until(() => Current == "Alpha 2.ivs" && RowOf("Alpha 2") != null);

            Menu(Gardezo.UnifyAndroid.Resource.Id.create_state);
            var create = Until(() => Shown<CreateStateFragment>(dialog.ChildFragmentManager));
            // Opened from the manager, the create page has back navigation (true, unlike the first
            // run), which returns to the manager with its list intact.
            OnMain(() => Assert.True(Find<Toolbar>(create, Gardezo.UnifyAndroid.Resource.Id.Toolbar).PerformNavigationClick()));
            Until(() => manager.IsResumed && Shown<CreateStateFragment>(dialog.ChildFragmentManager) == null && RowOf("Beta") != null);

            Menu(Gardezo.UnifyAndroid.Resource.Id.share_state);
            // Share sends the current state's file, compared byte for byte with the file in the
            // states folder.
            Assert.Equal(File.ReadAllBytes(System.IO.Path.Combine(States.FullName, "Alpha 2.ivs")), Shared());

            // Gamma is not current, so its row has a delete button; confirming removes both the
            // row and the .ivs file.
            OnMain(() => RowOf("Gamma").FindViewById<ImageButton>(Gardezo.UnifyAndroid.Resource.Id.deleteItemButton).PerformClick());
            Answer("StateManager_DeleteStatePrompt_Title", true);
            Until(() => RowOf("Gamma") == null);
            Assert.False(File.Exists(System.IO.Path.Combine(States.FullName, "Gamma.ivs")));

            // Tapping a row selects that state and closes the dialog.
            OnMain(() => RowOf("Beta").PerformClick());
            Until(() => !Main.SupportFragmentManager.Fragments.Contains(dialog));
            Assert.Equal("Beta.ivs", Current);
        }

        [Fact]
        public void IpaPimTestingStateTakesTheChosenModelAndBand()
        {
            var create = AddState("Site PIM", 1);
            var dialog = create.ParentFragment;
            // Option 1 opens the IPA PIM options page inside the same dialog.
            var options = Until(() => Shown<IPAPIMTestingStateOptionsFragment>(dialog.ChildFragmentManager));
            var vm = options.ViewModel;
            var (models, bands) = StandIn.RunOnMain(() => (Find<Spinner>(options, Gardezo.UnifyAndroid.Resource.Id.DeviceModelSpinner), Find<Spinner>(options, Gardezo.UnifyAndroid.Resource.Id.DeviceBandSpinner)));
            void Done() => OnMain(() => Find<Toolbar>(options, Gardezo.UnifyAndroid.Resource.Id.Toolbar).Menu.PerformIdentifierAction(Gardezo.UnifyAndroid.Resource.Id.DoneMenuItem, 0));
            // Waits until the view model has loaded a band before the model spinner is changed.
            Until(() => vm.SelectedBandName != null);

            OnMain(() => models.SetSelection(1));
            Until(() => vm.SelectedIPAInstrument == vm.IPAInstruments[1]);
            StandIn.Idle();
            // After the model changes, the band drop-down must list exactly the bands of the new
            // instrument, in order.
            OnMain(() => Assert.Equal(vm.IPAInstruments[1].Bands.Select(b => b.Name), bands.DropDownViews().Select(v => ((TextView)v).Text)));

            Done();
            // Done straight after the model change is refused with the band-missing message; a
            // band is then chosen through the spinner.
            Answer("StateManager_InvalidStateOptions", true, d => Assert.Equal(Strings.T("StateManager_BandMissing"), d.Message));
            OnMain(() => bands.SetSelection(1));
            Until(() => vm.SelectedBandName == vm.BandNames[1]);
            Done();
            Until(() => !Main.SupportFragmentManager.Fragments.Contains(dialog));
            Assert.Equal("Site PIM.ivs", Current);
            // The new state must hold the chosen instrument model and band.
            Assert.Equal((vm.IPAInstruments[1].Model, vm.BandNames[1]), (AppResources.ConfigurationManager.UserState.InstrumentModel, AppResources.ConfigurationManager.UserState.BandName));
        }

        [Fact]
        public void ImportMakesAStateNamedAfterThePickedFile()
        {
            var source = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "Survey 7.ivs");
            // Creates a state at that path and sets its model to PM1013, a value the import must
            // carry over.
            new UserState(source).InstrumentModel = "PM1013";
            var before = Current;
            // Waits until the number of GET_CONTENT intents reaches count, then takes the last
            // started intent as that pick. Counting ties each wait to a new pick rather than an
            // earlier one.
            Intent Pick(int count) => Until(() => StandIn.StartedIntents.Count(i => i.Action == Intent.ActionGetContent) == count ? StandIn.StartedIntents.Last() : null);

            var create = AddState("Imported", 2);
            // AddState with option 2 has already started one pick, so picks counts it and
            // Pick(picks) refers to it.
            int picks = StandIn.StartedIntents.Count(i => i.Action == Intent.ActionGetContent);
            // Cancelling the picker must leave the create page open and the current state
            // unchanged.
            StandIn.SetResult(Pick(picks), Android.App.Result.Canceled, null);
            StandIn.Idle();
            Assert.True(create.IsResumed);
            Assert.Equal(before, Current);

            OnMain(() => Row(Find<RecyclerView>(create, Gardezo.UnifyAndroid.Resource.Id.OptionsList), 2).PerformClick());
            // A documents-provider link whose path is the source file's path; the new state must
            // take that file's name, Survey 7.ivs, and its model.
            StandIn.SetResult(Pick(picks + 1), Android.App.Result.Ok, new Intent { Data = Uri.Parse("content://com.android.externalstorage.documents" + source) });
            Until(() => !Main.SupportFragmentManager.Fragments.Contains(create.ParentFragment));
            Assert.Equal("Survey 7.ivs", Current);
            Assert.Equal("PM1013", AppResources.ConfigurationManager.UserState.InstrumentModel);
        }

        /// <summary>
        /// NoInlining keeps the faulted task out of the test method's frame, so nothing in the test
        /// still refers to it when GC.Collect runs and the finalizer can report its unobserved
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoseFailedTask() => Task.FromException(new InvalidOperationException("lost sweep"));

        [Fact]
        public void ApiServiceGoesForegroundWhileClientsAreConnectedAndReportsTrouble()
        {
            var service = (ApiService)StandIn.Services[typeof(ApiService)];
            var notifications = (Android.App.NotificationManager)service.GetSystemService(Context.NotificationService);
            int uncaught = StandIn.UncaughtErrors.Count;
            // A port request with no ReplyTo must raise no uncaught error. The Port round trip
            // after it gives the service time to handle that first message before the error count
            // is compared.
            Bound().Send(new Message { What = 1 });
            Assert.True(Port() > 0);
            Assert.Equal(uncaught, StandIn.UncaughtErrors.Count);
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, Port());
                // While a client is connected, the service runs in the foreground with
                // notification id 1, titled "Unify API is connected"; after disconnection both are
                // gone.
                Until(() => service.ForegroundId == 1 && notifications.Active.TryGetValue(1, out var shown) && shown.ContentTitle == "Unify API is connected");
            }
            Until(() => service.ForegroundId == 0 && !notifications.Active.ContainsKey(1));

            int low = 0;
            EventHandler onLow = (s, e) => low++;
            AppResources.MemoryManager.LowMemory += onLow;
            // A RunningLow trim on the service must raise MemoryManager.LowMemory exactly once;
            // the handler is removed straight away so that later tests are unaffected.
            OnMain(() => service.OnTrimMemory(TrimMemory.RunningLow));
            AppResources.MemoryManager.LowMemory -= onLow;
            Assert.Equal(1, low);

            // Finalizing the lost task makes the runtime raise its unobserved task exception. The
            // app must turn that into a notification whose summary is the exception message, and
            // into a system-exception popup.
            LoseFailedTask();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Until(() =>
            {
                // The notification list is locked while it is read, since the report may arrive
                // from the finalizer thread.
                lock (AppResources.NotificationManager.Notifications)
                {
                    return AppResources.NotificationManager.Notifications.Any(n => n.Summary == "lost sweep");
                }
            });
            Until(() => Layout.Children.OfType<FDialog>().Any(d => d.Title == Strings.T("Notification_SystemException_Title") && d.Message == "lost sweep"));
        }

        /// <summary>
        /// A view that records the clip bounds of the canvas it is drawn on, to show which clip the
        /// scroll renderer applies to its children.
        /// </summary>
        private sealed class Probe : AView
        {
            public Probe(Context context) : base(context)
            {
            }

            public Rect Clip { get; private set; }

            public override void Draw(Canvas canvas) => Clip = canvas.ClipBounds;
        }

        /// <summary>
        /// Creates the renderer registered for the element's type and attaches the element; callers
        /// run it on the main thread.
        /// </summary>
        private static T Render<T>(Xamarin.Forms.VisualElement element) where T : IVisualElementRenderer
        {
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            // The activity is passed only when the renderer type has a constructor that takes a
            // Context; otherwise the parameterless constructor is used.
            var renderer = (T)(type.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, Main) : Activator.CreateInstance(type));
            renderer.SetElement(element);
            return renderer;
        }

        [Fact]
        public void RenderersDriveTheirElements()
        {
            int taps = 0, longPresses = 0, plotPresses = 0;
            var steps = new List<double>();
            var button = new BasicButton { Command = new RelayCommand(() => taps++), LongPressCommand = new RelayCommand(() => longPresses++) };
            var wheel = StandIn.RunOnMain(() => new Wheel { Command = new RelayCommand<double>(steps.Add) });
            var plot = StandIn.RunOnMain(() => new CustomPlotView { LongPressCommand = new RelayCommand(() => plotPresses++) });
            BasicButtonRenderer buttonRenderer = null;
            WheelRenderer wheelRenderer = null;
            CustomPlotViewRenderer plotRenderer = null;
            OnMain(() =>
            {
                // The sizes put the touches at (10,10) and (0,100) inside the views.
                button.Layout(new Xamarin.Forms.Rectangle(0, 0, 100, 40));
                wheel.Layout(new Xamarin.Forms.Rectangle(0, 0, 50, 200));
                buttonRenderer = Render<BasicButtonRenderer>(button);
                wheelRenderer = Render<WheelRenderer>(wheel);
                plotRenderer = Render<CustomPlotViewRenderer>(plot);
                // The plot's IPlotView must be the renderer's native control, so that the plot
                // model's updates reach the view that is shown.
                Assert.Same(plotRenderer.Control, plot.IPlotView);

                // Down then Up is a tap. The second Down is held across the wait below, so it
                // becomes the long press.
                Touch(buttonRenderer.Control, MotionEventActions.Down, 10, 10);
                Touch(buttonRenderer.Control, MotionEventActions.Up, 10, 10);
                Touch(buttonRenderer.Control, MotionEventActions.Down, 10, 10);
                Touch(wheelRenderer, MotionEventActions.Down, 0, 100);
                // On the plot, a tap and then a press that moves 50 px in each direction, which
                // must not count as a long press.
                Touch(plotRenderer, MotionEventActions.Down, 10, 10);
                Touch(plotRenderer, MotionEventActions.Up, 10, 10);
                Touch(plotRenderer, MotionEventActions.Down, 10, 10);
                Touch(plotRenderer, MotionEventActions.Move, 60, 60);
            });
            Until(() => longPresses == 1);
            OnMain(() =>
            {
                // Releasing the held button must not add a tap, since taps is later checked to be
                // 1.
                Touch(buttonRenderer.Control, MotionEventActions.Up, 10, 10);
                // Dragging the wheel from y 100 to y 60 must give exactly one step, and that step
                // must be positive.
                Touch(wheelRenderer, MotionEventActions.Move, 0, 60);
                Touch(wheelRenderer, MotionEventActions.Up, 0, 60);
                Touch(plotRenderer, MotionEventActions.Up, 60, 60);
                // A new press without movement must become the plot's only long press.
                Touch(plotRenderer, MotionEventActions.Down, 10, 10);
            });
            Until(() => plotPresses == 1);
            Assert.Equal(1, taps);
            Assert.True(Assert.Single(steps) > 0);

            OnMain(() =>
            {
                var entry = Render<NumericEntryRenderer>(new NumericEntry()).Control;
                // The numeric entry must accept signed decimal numbers.
                Assert.Equal(Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal, entry.KeyListener.InputType);

                var compound = new CompoundPicker { IsValid = false };
                var compoundText = Render<CompoundPickerRenderer>(compound).Control;
                int normal = new EditText(Main).CurrentTextColor;
                // An invalid compound picker shows red text; the colour follows IsValid both ways,
                // going back to a plain EditText's default colour.
                Assert.Equal(Color.Red.ToArgb(), compoundText.CurrentTextColor);
                compound.IsValid = true;
                Assert.Equal(normal, compoundText.CurrentTextColor);
                compound.IsValid = false;
                Assert.Equal(Color.Red.ToArgb(), compoundText.CurrentTextColor);
            });

            var picker = new BasicPicker { ItemsSource = new List<string> { "a", "b", "c" }, SelectedItem = "b" };
            Spinner spinner = null;
            OnMain(() =>
            {
                spinner = Render<BasicPickerRenderer>(picker).Control.FindViewById<Spinner>(Gardezo.UnifyAndroid.Resource.Id.SpinnerView);
                // The drop-down rows show the items in source order, and choosing position 2 must
                // set SelectedItem to c once the main thread is idle.
                Assert.Equal(new[] { "a", "b", "c" }, spinner.DropDownViews().Select(v => v.FindViewById<TextView>(Gardezo.UnifyAndroid.Resource.Id.Text).Text));
                spinner.SetSelection(2);
            });
            StandIn.Idle();
            Assert.Equal("c", picker.SelectedItem);
            int RowColor() => StandIn.RunOnMain(() => spinner.SelectedView.FindViewById<TextView>(Gardezo.UnifyAndroid.Resource.Id.Text).CurrentTextColor);
            // The colour of the selected row while valid, used to check that it comes back after
            // the picker is invalid.
            int valid = RowColor();
            OnMain(() => picker.IsValid = false);
            StandIn.Idle();
            Assert.Equal(Color.Red.ToArgb(), RowColor());
            OnMain(() => picker.IsValid = true);
            StandIn.Idle();
            Assert.Equal(valid, RowColor());

            OnMain(() =>
            {
                Gardezo.UnifyShared.ReorderArgs moved = null;
                var list = new AdvancedListView
                {
                    ItemTemplate = new Xamarin.Forms.DataTemplate(typeof(AdvancedViewCell)),
                    ItemsSource = new[] { "a", "b", "c" },
                    DragDropCommand = new RelayCommand<Gardezo.UnifyShared.ReorderArgs>(args => moved = args),
                };
                var native = Render<AdvancedListViewRenderer>(list).Control;
                var rows = Enumerable.Range(0, 3).Select(i =>
                {
                    var cell = (CellRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerType(typeof(AdvancedViewCell)));
                    var row = cell.GetCell(list.TemplatedItems[i], null, native, Main);
                    native.AddView(row);
                    return row;
                }).ToList();
                // A long click on row 0 starts a drag. Dropping on row 2 and ending the drag must
                // report a move from 0 to 2 through DragDropCommand.
                native.PerformItemLongClick(rows[0], 0, 0);
                rows[0].DispatchDragEvent(new DragEvent(DragAction.Entered, 0, 0));
                rows[2].DispatchDragEvent(new DragEvent(DragAction.Drop, 0, 0));
                rows[0].DispatchDragEvent(new DragEvent(DragAction.Ended, 0, 0));
                Assert.Equal((0, 2), (moved.From, moved.To));

                var scroll = Render<ClippingScrollViewRenderer>(new BindableScrollView());
                var probe = new Probe(Main);
                scroll.AddView(probe);
                // Drawn on a 100 by 100 canvas, the scroll view must give its child the whole
                // canvas as clip, 0 0 100 100.
                scroll.Draw(new Canvas(100, 100));
                Assert.Equal("0 0 100 100", probe.Clip.FlattenToString());
            });
        }

        /// <summary>
        /// The scan and connect permissions, defined here to read their status through the same
        /// Essentials calls that the app uses.
        /// </summary>
        private class BluetoothScanAndConnect : Permissions.BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { (Android.Manifest.Permission.BluetoothScan, true), (Android.Manifest.Permission.BluetoothConnect, true) };
        }

        [Fact]
        public void BluetoothDiscoveryAsksForWhatTheAndroidVersionNeedsAndARefusalLeadsToSettings()
        {
            var permitter = AppResources.Permitter;
            try
            {
                StandIn.PermissionAnswers.Clear();
                StandIn.UserGrantsPermissions = false;
                // With no stored answers and a refusing user, the request fails and scan and
                // connect stay denied.
                Assert.False(permitter.CheckAndRequestBluetoothDiscoveryPermission().Result);
                Assert.Equal(PermissionStatus.Denied, Permissions.CheckStatusAsync<BluetoothScanAndConnect>().Result);

                // On R the request must ask for location instead of scan and connect: with the
                // user granting, location becomes granted while scan and connect stay denied.
                Build.VERSION.SdkInt = BuildVersionCodes.R;
                StandIn.UserGrantsPermissions = true;
                Assert.True(permitter.CheckAndRequestBluetoothDiscoveryPermission().Result);
                Assert.Equal(PermissionStatus.Granted, Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result);
                Assert.Equal(PermissionStatus.Denied, Permissions.CheckStatusAsync<BluetoothScanAndConnect>().Result);

                Build.VERSION.SdkInt = BuildVersionCodes.S;
                // RunOnMain returns the task without waiting for it, so the popup can be answered
                // while the task is pending.
                var change = (Task)StandIn.RunOnMain<object>(() => permitter.RequestBluetoothPermissionChange());
                Answer("PermissionDenied_Title", true, d => Assert.Equal(("Permission Denied", "Open Settings"), (d.Title, d.OkButton.Text)));
                Assert.True(change.Wait(TimeSpan.FromSeconds(10)));
                var settings = StandIn.StartedIntents.Last();
                // Accepting Open Settings must start the app's details settings page for package
                // com.gardezo.IVAApp.
                Assert.Equal((Android.Provider.Settings.ActionApplicationDetailsSettings, "package:com.gardezo.IVAApp"), (settings.Action, settings.Data.ToString()));
            }
            finally
            {
                // Resets the SDK level and the permission answers even when an assertion fails,
                // since every test in the collection shares the app and StandIn.
                Build.VERSION.SdkInt = BuildVersionCodes.Tiramisu;
                StandIn.UserGrantsPermissions = true;
                StandIn.PermissionAnswers.Clear();
            }
        }
    }
}
