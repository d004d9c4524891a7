/*
 * A Picker driven by an arbitrary list of objects: it keeps the Picker's string Items as the text
 * of each ItemsSource entry and maps SelectedItem to and from SelectedIndex. Changing ItemsSource,
 * its contents or ItemStringConverter rebuilds the strings through OnCollectionChanged, then
 * re-selects SelectedItem by index. A user pick flows through OnSelectedIndexChanged into the
 * two-way SelectedItem, with IndexChanging keeping the callback from writing the index back.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public partial class CompoundPicker : Picker
    {
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(CompoundPicker),
                    default(IEnumerable),
                    BindingMode.OneWay,
                    null,
                    OnItemsSourceChanged);

        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
                nameof(SelectedItem),
                typeof(object),
                typeof(CompoundPicker),
                    default(object),
                    BindingMode.TwoWay,
                    null,
                    OnSelectedItemChanged);

        /// <summary>
        /// When set, converts each item to its displayed text; otherwise the item's ToString is
        /// used.
        /// </summary>
        public static BindableProperty ItemStringConverterProperty = BindableProperty.Create(
                nameof(ItemStringConverter),
                typeof(IValueConverter),
                typeof(CompoundPicker),
                    default(IValueConverter),
                    BindingMode.OneWay,
                    null,
                    OnItemStringConverterChanged);

        public static BindableProperty IsValidProperty = BindableProperty.Create(
                nameof(IsValid),
                typeof(bool),
                typeof(CompoundPicker),
                    true,
                    BindingMode.OneWay,
                    null,
                    null);

        public CompoundPicker()
        {
            InitializeComponent();
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        { 
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        
        public IValueConverter ItemStringConverter
        {
            get => (IValueConverter)GetValue(ItemStringConverterProperty);
            set => SetValue(ItemStringConverterProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = bindable as CompoundPicker;

            var old = oldValue as INotifyCollectionChanged;
            if (old != null)
            {
                old.CollectionChanged -= picker.OnCollectionChanged;
            }

            var newCollection = newValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += picker.OnCollectionChanged;
            }

            // Call function directly; otherwise, newly added
            // pickers don't get their indexers set.
            picker.OnCollectionChanged(null, null);
        }

        /// <summary>
        /// True only while OnSelectedIndexChanged writes SelectedItem, so OnSelectedItemChanged
        /// does not set SelectedIndex again in the middle of that change.
        /// </summary>
        bool IndexChanging { get; set; }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = bindable as CompoundPicker;

            if (picker.IndexChanging)
            {
                return;
            }

            // Example: with items A, B, C and SelectedItem B the index becomes 1; an item not in
            // the list, or a null ItemsSource, gives -1, which leaves nothing selected.
            picker.SelectedIndex = picker.ItemsSource != null ? picker.ItemsSource.IndexOf(newValue) : -1;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 (nothing picked) leaves SelectedItem as it was.
            if (SelectedIndex < 0)
            {
                return;
            }

            // An index past the end of ItemsSource also leaves SelectedItem unchanged.
            if (SelectedIndex >= ItemsSource.Count)
            {
                return;
            }

            IndexChanging = true;
            SelectedItem = ItemsSource[SelectedIndex];
            IndexChanging = false;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New strings are appended after the old ones, then the first oldItemCount entries are
            // removed from the end backwards, leaving only the new strings. Example: 2 old and 3
            // new strings give 5 entries, then indexes 1 and 0 are removed.
            var oldItemCount = Items.Count;
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    Items.Add(GetText(item));
                }
            }
            for (var index = oldItemCount - 1; index >= 0; index--)
            {
                Items.RemoveAt(index);
            }

            // Rebuilding Items can change SelectedIndex, so the selection is derived again from
            // SelectedItem.
            OnSelectedItemChanged(this, SelectedItem, SelectedItem);
        }

        /// <summary>
        /// The event args are not inspected; any converter change rebuilds the text of every item.
        /// </summary>
        private static void OnItemStringConverterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CompoundPicker).OnCollectionChanged(bindable as CompoundPicker, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private string GetText(object item)
        {
            if (ItemStringConverter != null)
            {
                // The converter's result is cast directly, so it has to be a string.
                return (string)ItemStringConverter.Convert(item, typeof(string), null, CultureInfo.CurrentCulture);
            }

            return item.ToString();
        }
    }
}
