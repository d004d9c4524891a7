/*
 * Shows a BasicPicker as an inflated layout holding a native Spinner, and keeps the element's
 * SelectedItem and SelectedIndex in step with the Spinner's selection. The nested SpinnerAdapter
 * reads rows straight from the element's ItemsSource and turns each item into text through
 * ItemStringConverter or ToString. RefreshSpinner tints the background red when the element is
 * invalid, tells the adapter to reread its data, and subscribes to PropertyChanged on every item
 * that raises it, so a change in any item redraws the list. OnElementChanged builds the adapter
 * and applies the starting selection. Later property and collection changes call RefreshSpinner or
 * SelectIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class BasicPickerRenderer : ViewRenderer<BasicPicker, LinearLayout>, AdapterView.IOnItemSelectedListener
        , GestureDetector.IOnGestureListener
    {
        protected LinearLayout RootLayout { get; set; }
        protected Spinner SpinnerView { get; set; }
        protected SpinnerAdapter SpinnerViewAdapter { get; set; }
        protected GestureDetector NativeGestureDetector { get; set; }
        List<FeatureLock> m_featureLocks = new List<FeatureLock>();
        /// <summary>
        /// Item view models that RefreshSpinner subscribed to, kept so the next refresh can
        /// unsubscribe them before subscribing again.
        /// </summary>
        List<INotifyPropertyChanged> m_viewModels = new List<INotifyPropertyChanged>();

        public BasicPickerRenderer(Context context) : base(context)
        {
            LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            RootLayout = (LinearLayout)inflater.Inflate(Resource.Layout.basic_picker, null, false);
            SpinnerView = RootLayout.FindViewById<Spinner>(Resource.Id.SpinnerView);

            NativeGestureDetector = new GestureDetector(Context, this);
        }

        /// <summary>
        /// Setting Enabled also refreshes the spinner, so its tint and item subscriptions are
        /// rebuilt.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;

                RefreshSpinner();
            }
        }

        protected void RefreshSpinner()
        {
            if (SpinnerView != null)
            {
                // Update background to reflect validity
                Drawable drawable = SpinnerView.Background.GetConstantState().NewDrawable();
                // A valid element clears any color filter. An invalid one tints the background red
                // with SrcAtop, which colors only the drawable's painted pixels.
                if (Element.IsValid)
                {
                    drawable.SetColorFilter(null);
                }
                else
                {
                    drawable.SetColorFilter(Android.Graphics.Color.Red, PorterDuff.Mode.SrcAtop);
                }
                SpinnerView.Background = drawable;
            }

            // Handlers from the previous refresh are removed first, so repeated calls never stack
            // subscriptions.
            foreach (var viewModel in m_featureLocks)
            {
                viewModel.PropertyChanged -= OnFeatureLockPropertyChanged;
            }
            m_featureLocks.Clear();

            foreach (var viewModel in m_viewModels)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            m_viewModels.Clear();

            if (SpinnerViewAdapter != null)
            {
                // The adapter holds no copy of the items, so this notification is what makes the
                // Spinner reread ItemsSource.
                SpinnerViewAdapter.NotifyDataSetChanged();


                // Each index builds a new SpinnerItem through the indexer; only items implementing
                // INotifyPropertyChanged are subscribed.
                for (int i = 0; i < SpinnerViewAdapter.Count; i++)
                {
                    // Listen for changes on the item's view model
                    SpinnerItem item = SpinnerViewAdapter[i];

                    if (item.ViewModel != null)
                    {
                        item.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                        m_viewModels.Add(item.ViewModel);
                    }
                }
            }
        }

        void OnFeatureLockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties changed, so it counts as a Status
            // change.
            if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Status")
            {
                // The adapter notification is dispatched to the main thread, where the Spinner's
                // views live.
                AppResources.MainThreadDispatcher.Invoke(() => SpinnerViewAdapter.NotifyDataSetChanged());
            }
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any item redraws every row.
            AppResources.MainThreadDispatcher.Invoke(() => SpinnerViewAdapter.NotifyDataSetChanged());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BasicPicker> e)
        {
            base.OnElementChanged(e);

            // The adapter keeps a reference to Element and reads its ItemsSource whenever a row is
            // needed.
            SpinnerViewAdapter = new SpinnerAdapter(Context, Element);

            if (e.OldElement != null)
            {
                e.OldElement.ItemsCollectionChanged -= OnElementItemsCollectionChanged;
            }

            if (e.NewElement != null)
            {
                Element.ItemsCollectionChanged += OnElementItemsCollectionChanged;

                SpinnerView.Adapter = SpinnerViewAdapter;

                // When both a source and a SelectedItem are set, the item's position wins over
                // SelectedIndex and is written back. For example, an item found at 3 sets
                // SelectedIndex to 3.
                int selectIndex = Element.SelectedIndex;
                if(Element.ItemsSource != null && Element.SelectedItem != null)
                {
                    selectIndex = Element.ItemsSource.IndexOf(Element.SelectedItem);
                    Element.SelectedIndex = selectIndex;
                }

                SpinnerView.SetSelection(selectIndex, false);
                SpinnerView.OnItemSelectedListener = this;

                RefreshSpinner();

                SetNativeControl(RootLayout);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A new source moves the selection to where SelectedItem sits in it, or else to
            // SelectedIndex, then rebuilds the rows.
            if (e.PropertyName == BasicPicker.ItemsSourceProperty.PropertyName)
            {
                if(Element.ItemsSource != null && Element.SelectedItem != null)
                {
                    SelectIndex(Element.ItemsSource.IndexOf(Element.SelectedItem));
                }
                else
                {
                    SelectIndex(Element.SelectedIndex);
                }

                RefreshSpinner();
            }

            if(e.PropertyName == BasicPicker.ItemStringConverterProperty.PropertyName)
            {
                RefreshSpinner();
            }

            if(e.PropertyName == BasicPicker.SelectedItemProperty.PropertyName && Element.ItemsSource != null)
            {
                SelectIndex(Element.ItemsSource.IndexOf(Element.SelectedItem));
            }
            if(e.PropertyName == BasicPicker.SelectedIndexProperty.PropertyName)
            {
                SelectIndex(Element.SelectedIndex);
            }
            if(e.PropertyName == BasicPicker.IsValidProperty.PropertyName)
            {
                RefreshSpinner();
            }
        }

        /// <summary>
        /// -1, which IndexOf returns for an item not in the source, leaves the Spinner's current
        /// selection unchanged. Passing false moves the selection without animation.
        /// </summary>
        void SelectIndex(int index)
        {
            if (index != -1 && SpinnerView != null)
            {
                SpinnerView.SetSelection(index, false);
            }
        }
        
        protected void OnElementItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshSpinner();
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            // Spinner positions map straight onto ItemsSource, because the adapter serves rows in
            // source order; picking row 2 sets SelectedItem to ItemsSource[2] and SelectedIndex to
            // 2.
            Element.SelectedItem = Element.ItemsSource[position];
            Element.SelectedIndex = position;
        }

        public void OnNothingSelected(AdapterView parent)
        {
            // Only SelectedItem is cleared; SelectedIndex keeps its last value.
            Element.SelectedItem = null;
        }

        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// Row data built fresh on every indexer call: the display text and, when the source item
        /// raises PropertyChanged, the item itself.
        /// </summary>
        public class SpinnerItem
        {
            public string Text { get; set; }
            public INotifyPropertyChanged ViewModel { get; set; }
        }

        /// <summary>
        /// Count and the indexer read the picker's ItemsSource on every call, so
        /// NotifyDataSetChanged is enough to show any change to it.
        /// </summary>
        public class SpinnerAdapter : BaseAdapter<SpinnerItem>
        {
            private BasicPicker m_parentPicker;
            private readonly Context m_context;
            private int? m_defaultColor;

            public SpinnerAdapter(Context context, BasicPicker parentPicker)
            {
                m_parentPicker = parentPicker;
                m_context = context;
            }

            public override SpinnerItem this[int position]
            {
                get
                {
                    var item = m_parentPicker.ItemsSource[position];

                    SpinnerItem returnObject = new SpinnerItem();
                    INotifyPropertyChanged asViewModel = item as INotifyPropertyChanged;
                    if (asViewModel != null)
                    {
                        returnObject.ViewModel = asViewModel;
                    }

                    if (m_parentPicker.ItemStringConverter != null)
                    {
                        // A converter that returns anything other than a string or null makes this
                        // cast throw InvalidCastException.
                        returnObject.Text = (String)m_parentPicker.ItemStringConverter.Convert(item, typeof(String), null, CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        returnObject.Text = item.ToString();
                    }

                    return returnObject;
                }
            }

            public override int Count
            {
                get
                {
                    // A null source reads as zero rows, so a picker with no source shows an empty
                    // spinner.
                    if (m_parentPicker.ItemsSource == null)
                    {
                        return 0;
                    }

                    return m_parentPicker.ItemsSource.Count;
                }
            }

            public override long GetItemId(int position)
            {
                // Row ids are just positions, so an id follows the slot and not the item when the
                // source is reordered.
                return position;
            }

            /// <summary>
            /// Drop-down rows share the item layout with the closed view but never get the red
            /// invalid text color.
            /// </summary>
            public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView; // re-use an existing view, if one is available
                if (view == null)
                {
                    // otherwise create a new one
                    var inflater = (LayoutInflater)m_context.GetSystemService(Context.LayoutInflaterService);
                    view = inflater.Inflate(Resource.Layout.basic_picker_item, parent, false);
                }
                SpinnerItem item = this[position];
                var labelView = view.FindViewById<TextView>(Resource.Id.Text);
                labelView.Text = item.Text;
                return view;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView; // re-use an existing view, if one is available

                if (view == null)
                {
                    // otherwise create a new one
                    var inflater = (LayoutInflater)m_context.GetSystemService(Context.LayoutInflaterService);
                    view = inflater.Inflate(Resource.Layout.basic_picker_item, parent, false);

                    // On API levels below Lollipop, rows built for the closed spinner have their
                    // layout padding removed.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                    {
                        view.SetPadding(0, 0, 0, 0);
                    }
                }

                SpinnerItem item = this[position];
                TextView labelView = view.FindViewById<TextView>(Resource.Id.Text);
                // The text colour of the first row built is kept, so a reused row goes back to it once
                // the picker is valid again.
                m_defaultColor = m_defaultColor ?? labelView.CurrentTextColor;
                labelView.SetTextColor(m_parentPicker.IsValid ? new Android.Graphics.Color(m_defaultColor.Value) : Android.Graphics.Color.Red);
                labelView.Text = item.Text;

                return view;
            }
        }
    }
}
