// Stand-in for the Xamarin.Forms Android platform: Forms.Init (headless platform services on the main looper), FormsAppCompatActivity, renderer bases.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;
using AListView = Android.Widget.ListView;
using FApplication = Xamarin.Forms.Application;
using AView = Android.Views.View;
using EditText = Android.Widget.EditText;
using ViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            StandIn.StartMainThread();
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new Platform.Android.HeadlessPlatformServices();
            Device.Info = new Platform.Android.HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.HeadlessSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly Handler s_main = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// The theme is always Light in this stub, whereas Xamarin.Forms on Android reads the
        /// device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => s_main.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// These font sizes are fixed and ignore useOldSizes, whereas Xamarin.Forms on Android
        /// derives named sizes from the device and its font settings.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 14,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => typeof(Button).IsAssignableFrom(targetElementType) || typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18,
        };

        /// <summary>
        /// Every name gives Color.Default in this stub, whereas Xamarin.Forms on Android maps known
        /// Android system color names to real colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (uri.IsFile)
            {
                return File.OpenRead(uri.LocalPath);
            }
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(StandIn.DataDir, ".forms"));

        /// <summary>
        /// The URI is only written to the console, whereas Xamarin.Forms on Android starts an
        /// activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[StandIn] open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = (long)interval.TotalMilliseconds;
            void Tick()
            {
                if (callback())
                {
                    s_main.PostDelayed(Tick, ms);
                }
            }
            s_main.PostDelayed(Tick, ms);
        }

        public void QuitApplication()
        {
        }

        /// <summary>No native views: text is measured as about 0.55 em per character, other views as 40 x 40.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var type = view.GetType();
            if (type.GetProperty("Text")?.GetValue(view) is string text && type.GetProperty("FontSize")?.GetValue(view) is double fontSize)
            {
                double width = text.Length * fontSize * 0.55;
                int lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max(1, (int)Math.Ceiling(width / widthConstraint));
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.3));
            }
            return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
        }

        private sealed class LooperTicker : Ticker
        {
            private Timer m_timer;

            protected override void EnableTimer() => m_timer = new Timer(_ => s_main.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                m_timer?.Dispose();
                m_timer = null;
            }
        }

        private sealed class FolderStore : IIsolatedStorageFile
        {
            private readonly string m_root;

            public FolderStore(string root)
            {
                m_root = root;
            }

            private string P(string path) => Path.Combine(m_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(P(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(P(path)));
                return Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
            }
        }
    }

    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080 x 2160 pixels with a scale of 2 in this stub, whereas
        /// Xamarin.Forms reads these from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2160);

        public override Size ScaledScreenSize => new Size(540, 1080);

        public override double ScalingFactor => 2;
    }

    internal sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// These are fixed font sizes on Label styles, whereas Xamarin.Forms on Android builds them
        /// from the platform's text appearance styles.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double fontSize) => resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Hosts the Forms application headless: its main page is laid out to the screen size and appears while the activity is resumed.</summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private FApplication m_application;
        private bool m_started;

        protected void LoadApplication(FApplication application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            }
            m_application = application ?? throw new ArgumentNullException(nameof(application));
            FApplication.Current = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FApplication.MainPage))
                {
                    ShowMainPage();
                }
            };
            application.ModalPushed += (s, e) => Enable(e.Modal);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, ShowAlert);
            ShowMainPage();
        }

        /// <summary>A shown page and the pages inside it are platform-enabled, as their renderers make them.</summary>
        private static void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            foreach (var child in ((IPageController)page).InternalChildren.OfType<Page>())
            {
                Enable(child);
            }
        }

        /// <summary>A page's alert shows as an AlertDialog; its buttons answer Accept (true) or Cancel (false).</summary>
        private void ShowAlert(Page page, AlertArguments alert)
        {
            new global::Android.App.AlertDialog.Builder(this)
                .SetTitle(alert.Title)
                .SetMessage(alert.Message)
                .SetPositiveButton(alert.Accept, (s, e) => alert.SetResult(true))
                .SetNegativeButton(alert.Cancel, (s, e) => alert.SetResult(false))
                .Show();
        }

        private void ShowMainPage()
        {
            var page = m_application.MainPage;
            if (page != null)
            {
                Enable(page);
            }
            page?.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            if (IsResumed)
            {
                page?.SendAppearing();
            }
        }

        private protected override void OnLifecycle(int step)
        {
            base.OnLifecycle(step);
            if (m_application == null)
            {
                return;
            }
            if (step == 2 && !m_started)
            {
                m_started = true;
                m_application.SendStart();
            }
            else if (step == 3)
            {
                m_application.MainPage?.SendAppearing();
                if (m_started && m_application.MainPage != null)
                {
                    m_application.SendResume();
                }
            }
            else if (step == -3)
            {
                m_application.MainPage?.SendDisappearing();
                m_application.SendSleep();
            }
            else if (step == -1)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>A renderer is run by creating it with a Context and giving it its element (SetElement); it is laid out to the element's size, if it has one.</summary>
    public class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null && element.Width > 0)
            {
                double scale = Device.Info.ScalingFactor;
                Layout(0, 0, (int)(element.Width * scale), (int)(element.Height * scale));
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            (control.Parent as ViewGroup)?.RemoveView(control);
            AddView(control);
            control.Layout(0, 0, Width, Height);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) => Control?.Layout(0, 0, right - left, bottom - top);
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }
                Control.Text = e.NewElement.Text ?? "";
                Control.Hint = e.NewElement.Placeholder;
            }
        }

        /// <summary>
        /// Only Text changes are copied to the EditText in this stub; the real EntryRenderer also
        /// follows Placeholder, colors, font and other properties.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Control.Text = Element.Text ?? "";
            }
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }
                UpdatePicker();
            }
        }

        /// <summary>
        /// No selection dialog is ever shown in this stub. The EditText only mirrors the title and
        /// the selected item, whereas the real PickerRenderer opens a picker when tapped.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
            {
                UpdatePicker();
            }
        }

        private void UpdatePicker()
        {
            Control.Hint = Element.Title;
            Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : "";
        }
    }

    /// <summary>
    /// This stub adds no native scrolling view, whereas the real ScrollViewRenderer hosts the
    /// content in a scrollable Android view.
    /// </summary>
    public class ScrollViewRenderer : VisualElementRenderer<ScrollView>
    {
        public ScrollViewRenderer(AContext context) : base(context)
        {
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(AContext context) : base(context)
        {
        }

        /// <summary>
        /// The native list gets no adapter in this stub, so no rows are built, whereas the real
        /// ListViewRenderer fills the list from the ListView's items through cell renderers.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new AListView(Context));
            }
        }
    }

    public class CellRenderer : IRegisterable
    {
        protected Cell Cell { get; set; }

        public AView GetCell(Cell item, AView convertView, ViewGroup parent, AContext context)
        {
            Cell = item;
            return GetCellCore(item, convertView, parent, context);
        }

        /// <summary>
        /// The cell's content is not rendered in this stub: an empty LinearLayout or the recycled
        /// view comes back, whereas the real renderers build views from the cell.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, AContext context) => convertView ?? new global::Android.Widget.LinearLayout(context);
    }

    /// <summary>The row of a ViewCell: a container (its Forms view lives headless).</summary>
    public class ViewCellRenderer : CellRenderer
    {
        /// <summary>
        /// The ViewCell's View is not placed into this FrameLayout in this stub, whereas the real
        /// ViewCellRenderer renders that view inside the row.
        /// </summary>
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, AContext context) => convertView ?? new global::Android.Widget.FrameLayout(context);
    }
}
