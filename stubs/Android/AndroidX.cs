// Stand-in for AndroidX: fragments with their lifecycle and back stack, AppCompat toolbar and activity, CoordinatorLayout, RecyclerView, ContextCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private FragmentManager m_fragmentManager;

        public FragmentManager SupportFragmentManager => m_fragmentManager ??= new FragmentManager(this, null);

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private protected override void OnLifecycle(int step) => m_fragmentManager?.MoveAll(m_fragmentManager.Ceiling);
    }

    public class Fragment : Java.Lang.Object
    {
        private FragmentManager m_childFragmentManager;

        /// <summary>Lifecycle state: 0 none, 1 created, 2 view created, 3 started, 4 resumed.</summary>
        internal int State { get; set; }
        internal FragmentManager Manager { get; set; }
        internal int ContainerId { get; set; }
        internal string Tag { get; set; }

        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Activity;
        public Resources Resources => Activity.Resources;
        public Fragment ParentFragment => Manager?.Parent;
        public FragmentManager ChildFragmentManager => m_childFragmentManager ??= new FragmentManager(Activity, this);
        public View View { get; internal set; }
        public bool IsResumed => State == 4;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode) =>
            Android.Runtime.StandIn.StartActivity(intent, (code, data) => OnActivityResult(requestCode, code, data));

        internal virtual View CreateView(ViewGroup container) => OnCreateView(LayoutInflater.From(Activity), container, null);

        /// <summary>Moves the fragment (and its children) up or down to the target state, running the callbacks on the way.</summary>
        internal virtual void MoveTo(int target)
        {
            while (State < target)
            {
                switch (++State)
                {
                    case 1:
                        OnCreate(null);
                        break;
                    case 2:
                        var container = ContainerId == 0 ? null : Manager.FindContainer(ContainerId);
                        View = CreateView(container);
                        if (View != null)
                        {
                            container?.AddView(View);
                            OnViewCreated(View, null);
                        }
                        break;
                    case 3:
                        OnStart();
                        break;
                    case 4:
                        OnResume();
                        break;
                }
                m_childFragmentManager?.MoveAll(Math.Min(State, m_childFragmentManager.Ceiling));
            }
            while (State > target)
            {
                m_childFragmentManager?.MoveAll(Math.Min(State - 1, m_childFragmentManager.Ceiling));
                switch (State--)
                {
                    case 4:
                        OnPause();
                        break;
                    case 3:
                        OnStop();
                        break;
                    case 2:
                        OnDestroyView();
                        (View?.Parent as ViewGroup)?.RemoveView(View);
                        View = null;
                        break;
                    case 1:
                        OnDestroy();
                        break;
                }
            }
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>Adds the fragment to the manager (posted, as a commit); its view goes into the dialog.</summary>
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        /// <summary>Removes the fragment (posted, as a commit): the dialog closes and the fragment is destroyed.</summary>
        public void Dismiss()
        {
            if (Manager != null && State > 0)
            {
                Manager.BeginTransaction().Remove(this).Commit();
            }
        }

        internal override View CreateView(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.Dismissed = Dismiss;
            var view = base.CreateView(container);
            Dialog.SetContentView(view);
            return view;
        }

        internal override void MoveTo(int target)
        {
            base.MoveTo(target);
            if (State >= 3)
            {
                Dialog?.Show();
            }
            else if (Dialog != null && State < 2)
            {
                Dialog.Dismissed = null;
                Dialog.Dismiss();
            }
        }
    }

    /// <summary>Holds the fragments of an activity or of a parent fragment; transactions are posted to the main looper like commits on a phone.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> m_fragments = new List<Fragment>();
        private readonly Stack<List<(bool added, Fragment fragment)>> m_backStack = new Stack<List<(bool, Fragment)>>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Activity = activity;
            Parent = parent;
        }

        internal FragmentActivity Activity { get; }
        internal Fragment Parent { get; }

        /// <summary>The highest state the host allows its fragments.</summary>
        internal int Ceiling => Parent != null ? Parent.State : Activity.IsDestroyed ? 0 : Activity.IsResumed ? 4 : Activity.IsStarted ? 3 : 2;

        public IList<Fragment> Fragments => m_fragments.ToList();

        public int BackStackEntryCount => m_backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);


        /// <summary>Undoes the last back-stack transaction (posted).</summary>
        public void PopBackStack() => new Handler(Looper.MainLooper).Post(() =>
        {
            if (m_backStack.Count > 0)
            {
                foreach (var (added, fragment) in Enumerable.Reverse(m_backStack.Pop()))
                {
                    if (added)
                    {
                        Remove(fragment, false);
                    }
                    else
                    {
                        Add(fragment);
                    }
                }
            }
        });

        internal ViewGroup FindContainer(int id) => (Parent != null ? Parent.View : Activity.Window.DecorView)?.FindViewById(id) as ViewGroup
            ?? throw new ArgumentException($"No view found for id {id} ({Android.Runtime.StandIn.ResourceName("Id", id)}) for fragment");

        internal void MoveAll(int state)
        {
            foreach (var fragment in m_fragments.ToArray())
            {
                fragment.MoveTo(state);
            }
        }

        internal void Run(List<(string op, int containerId, Fragment fragment, string tag)> ops, bool addToBackStack)
        {
            var record = new List<(bool, Fragment)>();
            foreach (var (op, containerId, fragment, tag) in ops)
            {
                if (op == "replace")
                {
                    foreach (var old in m_fragments.Where(f => f.ContainerId == containerId).ToArray())
                    {
                        Remove(old, addToBackStack);
                        record.Add((false, old));
                    }
                }
                if (op == "remove")
                {
                    Remove(fragment, addToBackStack);
                    record.Add((false, fragment));
                    continue;
                }
                fragment.ContainerId = containerId;
                fragment.Tag = tag;
                Add(fragment);
                record.Add((true, fragment));
            }
            if (addToBackStack)
            {
                m_backStack.Push(record);
            }
        }

        private void Add(Fragment fragment)
        {
            fragment.Manager = this;
            m_fragments.Add(fragment);
            fragment.MoveTo(Ceiling);
        }

        private void Remove(Fragment fragment, bool keep)
        {
            m_fragments.Remove(fragment);
            fragment.MoveTo(keep ? 1 : 0);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager m_manager;
        private readonly List<(string, int, Fragment, string)> m_ops = new List<(string, int, Fragment, string)>();
        private bool m_addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            m_manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => Op("add", 0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op("add", containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", containerViewId, fragment, null);

        public FragmentTransaction Remove(Fragment fragment) => Op("remove", fragment.ContainerId, fragment, null);

        /// <summary>
        /// The name is dropped in this stub, so an entry cannot be found or popped by name as in
        /// AndroidX.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            m_addToBackStack = true;
            return this;
        }

        public int Commit()
        {
            new Handler(Looper.MainLooper).Post(CommitNow);
            return m_addToBackStack ? m_manager.BackStackEntryCount : -1;
        }

        /// <summary>
        /// The operations run at once here, even when AddToBackStack was called. AndroidX's
        /// commitNow throws an IllegalStateException for a transaction that is added to the back
        /// stack.
        /// </summary>
        public void CommitNow() => m_manager.Run(m_ops, m_addToBackStack);

        private FragmentTransaction Op(string op, int containerId, Fragment fragment, string tag)
        {
            m_ops.Add((op, containerId, fragment, tag));
            return this;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        private IOnMenuItemClickListener m_menuItemClickListener;
        private View.IOnClickListener m_navigationListener;

        public Toolbar(Context context) : base(context)
        {
            Menu = new Android.Views.Menu(item => m_menuItemClickListener?.OnMenuItemClick(item) == true);
        }

        public string Title { get; set; }
        /// <summary>
        /// Holds the resource id given to SetNavigationIcon. AndroidX's Toolbar exposes the
        /// navigation icon as a Drawable instead.
        /// </summary>
        public int NavigationIcon { get; private set; }
        public IMenu Menu { get; }

        public void SetNavigationIcon(int resId) => NavigationIcon = resId;

        public void SetNavigationOnClickListener(View.IOnClickListener listener) => m_navigationListener = listener;

        /// <summary>Taps the navigation button (the back arrow), when it has an icon.</summary>
        public bool PerformNavigationClick()
        {
            if (NavigationIcon == 0 || m_navigationListener == null)
            {
                return false;
            }
            m_navigationListener.OnClick(this);
            return true;
        }

        public void InflateMenu(int resId) => ((Android.Views.Menu)Menu).Inflate(resId);

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => m_menuItemClickListener = listener;

        public interface IOnMenuItemClickListener
        {
            bool OnMenuItemClick(IMenuItem item);
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>Binds every row of its adapter (rows are stacked, 96 px high, below each other) at the layout pass after a change.</summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        private const int RowHeight = 96;
        private readonly List<ItemDecoration> m_decorations = new List<ItemDecoration>();
        private readonly List<ViewHolder> m_holders = new List<ViewHolder>();
        private Adapter m_adapter;
        private LayoutManager m_layoutManager;
        private bool m_layoutPosted;

        public RecyclerView(Context context) : base(context)
        {
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            m_layoutManager = layout;
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => m_layoutManager;

        public void AddItemDecoration(ItemDecoration decor)
        {
            m_decorations.Add(decor);
            RequestLayout();
        }

        public void SetAdapter(Adapter adapter)
        {
            if (m_adapter != null)
            {
                m_adapter.Changed -= RequestLayout;
            }
            m_adapter = adapter;
            m_holders.Clear();
            RemoveAllViews();
            if (adapter != null)
            {
                adapter.Changed += RequestLayout;
                adapter.OnAttachedToRecyclerView(this);
            }
            RequestLayout();
        }


        public int GetChildLayoutPosition(View child) => m_holders.FirstOrDefault(h => h.ItemView == child)?.LayoutPosition ?? NoPosition;

        /// <summary>The holder bound to position, once the rows are laid out.</summary>
        public ViewHolder FindViewHolderForLayoutPosition(int position) => m_holders.FirstOrDefault(h => h.LayoutPosition == position);

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (var decoration in m_decorations)
            {
                decoration.OnDrawOver(canvas, this, new State());
            }
        }

        private void RequestLayout()
        {
            if (!m_layoutPosted)
            {
                m_layoutPosted = true;
                new Handler(Looper.MainLooper).Post(LayoutRows);
            }
        }

        private void LayoutRows()
        {
            m_layoutPosted = false;
            if (m_adapter == null || m_layoutManager == null)
            {
                return;
            }
            var pool = m_holders.ToList();
            m_holders.Clear();
            RemoveAllViews();
            int top = 0, width = Width > 0 ? Width : 1080;
            // Every item is bound and laid out at a fixed height, whatever the layout manager,
            // whereas RecyclerView binds only the rows that fit on screen and measures each one.
            for (int position = 0; position < m_adapter.ItemCount; position++)
            {
                int type = m_adapter.GetItemViewType(position);
                var holder = pool.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null)
                {
                    pool.Remove(holder);
                }
                else
                {
                    holder = m_adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                }
                holder.LayoutPosition = position;
                m_adapter.OnBindViewHolder(holder, position);
                m_holders.Add(holder);
                AddView(holder.ItemView);
                var offsets = new Rect();
                foreach (var decoration in m_decorations)
                {
                    // All decorations write into one shared Rect, so with several decorations the
                    // last assignment wins. RecyclerView gives each decoration a zeroed Rect and
                    // adds their offsets together.
                    decoration.GetItemOffsets(offsets, holder.ItemView, this, new State());
                }
                holder.ItemView.Layout(offsets.Left, top + offsets.Top, width - offsets.Right, top + offsets.Top + RowHeight);
                top += offsets.Top + RowHeight + offsets.Bottom;
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position) => 0;

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public void NotifyDataSetChanged() => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
            public int LayoutPosition { get; internal set; } = NoPosition;
            public int ItemViewType { get; internal set; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        /// <summary>
        /// reverseLayout is dropped. The orientation is stored but never read by RecyclerView in
        /// this stub, which always stacks rows top to bottom, while AndroidX lays items out
        /// horizontally or in reverse as asked.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; }
    }
}
