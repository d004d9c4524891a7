// Stand-in for Android.Views: views and view groups (headless: no drawing), the layout inflater reading the app's layout XML, menus, touch and key events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        private IOnClickListener m_clickListener;
        private IOnTouchListener m_touchListener;
        private IBinder m_windowToken;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public IViewParent Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public Drawable Background { get; set; }
        public bool IsFocused { get; private set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>A token while the view is in a window (an activity's or a dialog's content).</summary>
        public IBinder WindowToken => m_windowToken ??= new Binder();

        public event EventHandler<DragEventArgs> Drag;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>
        /// An id of -1 matches every view left without an id, unlike Android, where looking up
        /// View.NO_ID gives null.
        /// </summary>
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void SetOnClickListener(IOnClickListener l) => m_clickListener = l;

        public void SetOnTouchListener(IOnTouchListener l) => m_touchListener = l;

        /// <summary>Clicks the view as a tap would: its click listener runs.</summary>
        public virtual bool PerformClick()
        {
            m_clickListener?.OnClick(this);
            return m_clickListener != null;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);
        }

        public void Layout(int l, int t, int r, int b)
        {
            (Left, Top, Right, Bottom) = (l, t, r, b);
            // changed is always true here, while Android passes true only when the bounds differ.
            OnLayout(true, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public void GetHitRect(Rect outRect) => outRect.Set(Left, Top, Right, Bottom);


        public void ClearFocus() => IsFocused = false;

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>Feeds a touch event: the touch listener sees it first, then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => (m_touchListener != null && Enabled && m_touchListener.OnTouch(this, e)) || OnTouchEvent(e);

        /// <summary>A clickable view (one with a click listener) clicks on the up of a touch inside it.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled view gives false here, while in Android a disabled clickable view still
            // consumes the touch, only without a click.
            if (m_clickListener == null || !Enabled)
            {
                return false;
            }
            // An Up alone clicks, with no Down before it, whereas Android clicks only a view that
            // the earlier Down pressed.
            if (e.Action == MotionEventActions.Up && e.GetX() >= 0 && e.GetY() >= 0 && e.GetX() < Math.Max(Width, 1) && e.GetY() < Math.Max(Height, 1))
            {
                PerformClick();
            }
            return true;
        }

        /// <summary>Starts a drag: every view of this view's tree gets DragAction.Started.</summary>
        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            View root = this;
            while (root.Parent is View parent)
            {
                root = parent;
            }
            foreach (var view in root.Descendants())
            {
                view.DispatchDragEvent(new DragEvent(DragAction.Started, 0, 0));
            }
            return true;
        }

        /// <summary>Raises Drag with the event; true when a handler set Handled.</summary>
        public bool DispatchDragEvent(DragEvent e)
        {
            var args = new DragEventArgs(e);
            Drag?.Invoke(this, args);
            return args.Handled;
        }

        internal virtual IEnumerable<View> Descendants()
        {
            yield return this;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view)
            {
                View = view;
            }

            public View View { get; }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(DragEvent e)
            {
                Event = e;
            }

            public DragEvent Event { get; }
            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> m_children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => m_children.Count;

        public View GetChildAt(int index) => index >= 0 && index < m_children.Count ? m_children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            }
            m_children.Insert(index < 0 ? m_children.Count : index, child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (m_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in m_children.ToArray())
            {
                RemoveView(child);
            }
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? m_children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        internal override IEnumerable<View> Descendants() => base.Descendants().Concat(m_children.SelectMany(c => c.Descendants()));

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>Unless intercepted, the event goes to the topmost visible child under it (in the child's coordinates), else to this view.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!OnInterceptTouchEvent(e))
            {
                // Each event is hit-tested on its own, unlike Android, which sends the Moves and
                // Up of a gesture to the child that took its Down.
                for (int i = m_children.Count - 1; i >= 0; i--)
                {
                    var c = m_children[i];
                    if (c.Visibility == ViewStates.Visible && e.GetX() >= c.Left && e.GetX() < c.Right && e.GetY() >= c.Top && e.GetY() < c.Bottom
                        && c.DispatchTouchEvent(e.Offset(-c.Left, -c.Top)))
                    {
                        return true;
                    }
                }
            }
            return base.DispatchTouchEvent(e);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (var child in m_children.Where(c => c.Visibility == ViewStates.Visible))
            {
                child.Draw(canvas);
            }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>Builds stand-in views from Resources/layout/NAME.xml, NAME being the Resource.Layout constant's name; @+id/x gets Resource.Id.x.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";
        private static Dictionary<string, Type> s_viewTypes;

        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Android.Runtime.StandIn.ResourceName("Layout", resource);
            var view = Build(Android.Runtime.StandIn.ResourceXml("layout", name).Root, name);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement element, string layout)
        {
            if (element.Name.LocalName == "include")
            {
                var included = (string)element.Attribute("layout");
                // The include element's own attributes, such as android:id, are dropped, while
                // Android applies them to the included root.
                return Build(Android.Runtime.StandIn.ResourceXml("layout", included.Substring(included.IndexOf('/') + 1)).Root, layout);
            }
            // Only types in the stub's own assembly are found, and tags match in any case, unlike
            // Android, which loads any named view class exactly as written.
            s_viewTypes ??= typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType)
                .GroupBy(t => t.FullName.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());
            var tag = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var key = tag.ToLowerInvariant();
            var type = s_viewTypes.GetValueOrDefault(key) ?? s_viewTypes.GetValueOrDefault("android.widget." + key) ?? s_viewTypes.GetValueOrDefault("android.views." + key)
                ?? throw new InflateException($"Layout {layout}: Error inflating class {tag}");
            var view = (View)Activator.CreateInstance(type, Context);
            // Only id, visibility, enabled, text, hint and orientation are read, and every other
            // attribute is ignored.
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == s_android))
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        view.Id = Android.Runtime.StandIn.ResourceId("Id", value.Substring(value.IndexOf('/') + 1));
                        break;
                    case "visibility":
                        view.Visibility = Enum.Parse<ViewStates>(value, true);
                        break;
                    case "enabled":
                        view.Enabled = value != "false";
                        break;
                    case "text" when view is Android.Widget.TextView text:
                        text.Text = Resolve(value);
                        break;
                    case "hint" when view is Android.Widget.TextView text:
                        text.Hint = Resolve(value);
                        break;
                    case "orientation" when view is Android.Widget.LinearLayout linear:
                        linear.Orientation = value == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
                        break;
                }
            }
            if (element.HasElements && view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(child, layout));
                }
            }
            return view;
        }

        internal static string Resolve(string value) => value.StartsWith("@string/") ? Android.Runtime.StandIn.ResourceValue("string", value.Substring(8)) : value;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public enum MetaState
    {
        None = 0,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private float m_x;
        private float m_y;

        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public MotionEventActions Action { get; private set; }

        public float GetX() => m_x;

        public float GetY() => m_y;

        /// <summary>
        /// metaState is ignored, and each call makes a new event instead of taking one from
        /// Android's pool.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaState metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, m_x = x, m_y = y };

        internal MotionEvent Offset(float dx, float dy) => Obtain(DownTime, EventTime, Action, m_x + dx, m_y + dy, 0);
    }

    public enum DragAction
    {
        Started = 1,
        Location = 2,
        Drop = 3,
        Ended = 4,
        Entered = 5,
        Exited = 6,
    }

    public sealed class DragEvent : Java.Lang.Object
    {
        private readonly float m_x;
        private readonly float m_y;

        public DragEvent(DragAction action, float x, float y)
        {
            Action = action;
            (m_x, m_y) = (x, y);
        }

        public DragAction Action { get; }

        public float GetX() => m_x;

        public float GetY() => m_y;
    }

    /// <summary>Detects taps, scrolls and long presses (after 500 ms, timed on the main looper) from touch events.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private const int LongPressTimeout = 500;
        private const float TouchSlop = 16;
        private readonly IOnGestureListener m_listener;
        /// <summary>
        /// Long presses are timed on the main looper, whereas Android's GestureDetector uses the
        /// looper of the thread that creates it.
        /// </summary>
        private readonly Handler m_handler = new Handler(Looper.MainLooper);
        private MotionEvent m_down;
        private MotionEvent m_last;
        private int m_gesture;
        private bool m_longPressed;
        private bool m_scrolling;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            m_listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    m_down = m_last = e;
                    m_longPressed = m_scrolling = false;
                    int gesture = ++m_gesture;
                    m_handler.PostDelayed(() =>
                    {
                        if (gesture == m_gesture && m_down != null)
                        {
                            m_longPressed = true;
                            m_listener.OnLongPress(m_down);
                        }
                    }, LongPressTimeout);
                    return m_listener.OnDown(e);
                case MotionEventActions.Move when m_down != null && !m_longPressed:
                    if (m_scrolling || Math.Abs(e.GetX() - m_down.GetX()) > TouchSlop || Math.Abs(e.GetY() - m_down.GetY()) > TouchSlop)
                    {
                        m_scrolling = true;
                        m_gesture++;
                        bool handled = m_listener.OnScroll(m_down, e, m_last.GetX() - e.GetX(), m_last.GetY() - e.GetY());
                        m_last = e;
                        return handled;
                    }
                    return false;
                case MotionEventActions.Up when m_down != null:
                    m_gesture++;
                    var down = m_down;
                    m_down = null;
                    // OnShowPress and OnFling are never called by this stub, while Android calls
                    // them after a short press and on a fast lift.
                    return !m_longPressed && !m_scrolling && m_listener.OnSingleTapUp(e);
                case MotionEventActions.Cancel:
                    m_gesture++;
                    m_down = null;
                    return false;
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66,
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Center = 17,
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; internal set; }
        public int LayoutWidth { get; private set; } = -1;
        public int LayoutHeight { get; private set; } = -1;
        public GravityFlags Gravity { get; private set; }

        /// <summary>
        /// Always gives true, whatever the feature and whenever it is called, while Android throws
        /// once content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetLayout(int width, int height) => (LayoutWidth, LayoutHeight) = (width, height);

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Drawable Icon { get; }
        bool IsVisible { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);

        /// <summary>Runs the item with that id as a tap would (its click listener runs).</summary>
        bool PerformIdentifierAction(int id, int flags);
    }

    /// <summary>A menu built from Resources/menu/NAME.xml; a tap calls the owner's item click handler.</summary>
    public sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<Item> m_items = new List<Item>();
        private readonly Func<IMenuItem, bool> m_onClick;

        public Menu(Func<IMenuItem, bool> onClick)
        {
            m_onClick = onClick;
        }

        public IMenuItem FindItem(int id) => m_items.FirstOrDefault(i => i.ItemId == id);

        /// <summary>
        /// flags is ignored here.
        /// </summary>
        public bool PerformIdentifierAction(int id, int flags)
        {
            var item = FindItem(id);
            return item != null && item.IsVisible && m_onClick(item);
        }

        public void Inflate(int menuRes)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var name = Android.Runtime.StandIn.ResourceName("Menu", menuRes);
            // Every item at any depth, including those in groups and submenus, lands in one flat
            // list, and an icon becomes a blank Drawable.
            foreach (var e in Android.Runtime.StandIn.ResourceXml("menu", name).Root.Descendants("item"))
            {
                var id = (string)e.Attribute(android + "id");
                m_items.Add(new Item
                {
                    ItemId = id == null ? 0 : Android.Runtime.StandIn.ResourceId("Id", id.Substring(id.IndexOf('/') + 1)),
                    Title = e.Attribute(android + "title") is XAttribute t ? LayoutInflater.Resolve(t.Value) : null,
                    Icon = e.Attribute(android + "icon") != null ? new Drawable() : null,
                    IsVisible = (string)e.Attribute(android + "visible") != "false",
                });
            }
        }

        private sealed class Item : Java.Lang.Object, IMenuItem
        {
            public int ItemId { get; set; }
            public string Title { get; set; }
            public Drawable Icon { get; set; }
            public bool IsVisible { get; set; }

            public IMenuItem SetTitle(string title) => Do(() => Title = title);

            public IMenuItem SetIcon(Drawable icon) => Do(() => Icon = icon);

            public IMenuItem SetVisible(bool visible) => Do(() => IsVisible = visible);

            private IMenuItem Do(Action a)
            {
                a();
                return this;
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>True while a soft keyboard is shown (a text view has asked for it).</summary>
        public bool IsAcceptingText { get; internal set; }

        /// <summary>
        /// windowToken and flags are ignored, so any token hides the keyboard, where Android hides
        /// it only for the window that has input.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool shown = IsAcceptingText;
            IsAcceptingText = false;
            return shown;
        }
    }
}
