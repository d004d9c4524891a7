// Stand-in for Android.Widget: text views, buttons, layouts, spinners and list views (headless, with adapters bound as on a phone).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private IOnEditorActionListener m_editorActionListener;

        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public int CurrentTextColor { get; private set; } = unchecked((int)0xDE000000);
        public IKeyListener KeyListener { get; set; }
        public InputTypes InputType { get; set; }

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();

        public void SetOnEditorActionListener(IOnEditorActionListener l) => m_editorActionListener = l;

        /// <summary>Runs the editor action (the keyboard's action key), as the user would.</summary>
        public void OnEditorAction(ImeAction actionCode) => m_editorActionListener?.OnEditorAction(this, actionCode, null);

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public const int InvalidPosition = -1;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>Long-clicks the item at position, as a long press on its row would.</summary>
        public bool PerformItemLongClick(View view, int position, long id)
        {
            var args = new ItemLongClickEventArgs(this, view, position, id);
            ItemLongClick?.Invoke(this, args);
            return args.Handled;
        }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    /// <summary>Shows the adapter's row at the selected position; a change of selection reaches the listener at the next layout pass (posted), as on a phone.</summary>
    public class Spinner : AdapterView
    {
        private ISpinnerAdapter m_adapter;
        private int m_reported = InvalidPosition;
        private bool m_layoutPosted;

        public Spinner(Context context) : base(context)
        {
            Background = new Android.Graphics.Drawables.Drawable();
        }

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        public View SelectedView => GetChildAt(0);

        public ISpinnerAdapter Adapter
        {
            get => m_adapter;
            set
            {
                if (m_adapter is BaseAdapter old)
                {
                    old.Changed -= RequestLayout;
                }
                m_adapter = value;
                if (m_adapter is BaseAdapter adapter)
                {
                    adapter.Changed += RequestLayout;
                }
                SelectedItemPosition = m_adapter != null && m_adapter.Count > 0 ? 0 : InvalidPosition;
                m_reported = InvalidPosition;
                RequestLayout();
            }
        }

        public void SetSelection(int position) => SetSelection(position, false);

        /// <summary>
        /// The animate flag is ignored, and the new row waits for the posted layout pass just as
        /// with the one-argument overload. Android's two-argument setSelection lays the spinner out
        /// at once.
        /// </summary>
        public void SetSelection(int position, bool animate)
        {
            SelectedItemPosition = position;
            RequestLayout();
        }

        private void RequestLayout()
        {
            if (!m_layoutPosted)
            {
                m_layoutPosted = true;
                new Handler(Looper.MainLooper).Post(LayoutPass);
            }
        }

        private void LayoutPass()
        {
            m_layoutPosted = false;
            int count = m_adapter?.Count ?? 0;
            if (SelectedItemPosition >= count)
            {
                SelectedItemPosition = count - 1;
            }
            var old = SelectedView;
            RemoveAllViews();
            if (SelectedItemPosition >= 0)
            {
                AddView(m_adapter.GetView(SelectedItemPosition, old, this));
            }
            if (SelectedItemPosition != m_reported)
            {
                m_reported = SelectedItemPosition;
                if (SelectedItemPosition >= 0)
                {
                    OnItemSelectedListener?.OnItemSelected(this, SelectedView, SelectedItemPosition, m_adapter.GetItemId(SelectedItemPosition));
                }
                else
                {
                    OnItemSelectedListener?.OnNothingSelected(this);
                }
            }
        }

        /// <summary>The drop-down rows, as the open spinner shows them.</summary>
        public IList<View> DropDownViews()
        {
            var views = new List<View>();
            for (int i = 0; i < (m_adapter?.Count ?? 0); i++)
            {
                views.Add(m_adapter.GetDropDownView(i, null, this));
            }
            return views;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener
    {
        InputTypes InputType { get; }
    }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        private DigitsKeyListener(bool sign, bool @decimal)
        {
            Sign = sign;
            Decimal = @decimal;
        }

        public bool Sign { get; }
        public bool Decimal { get; }

        public InputTypes InputType => InputTypes.ClassNumber | (Sign ? InputTypes.NumberFlagSigned : 0) | (Decimal ? InputTypes.NumberFlagDecimal : 0);

        /// <summary>
        /// Each call builds a new listener in this stub, whereas Android hands back a shared
        /// instance for each combination of sign and decimal.
        /// </summary>
        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener(sign, @decimal);
    }
}
