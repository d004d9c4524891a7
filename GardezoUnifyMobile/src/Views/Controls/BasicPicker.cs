/*
 * Defines a picker view whose list, selection, validity flag and item converter are bindable
 * properties. When ItemsSource is replaced, the change handler moves the collection-change
 * subscription from the old list to the new one. Each change the list then raises is re-raised as
 * ItemsCollectionChanged through the main-thread dispatcher. Selection and validity bind two-way,
 * so values set on the control flow back to the bound source.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class BasicPicker : View
    {
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(BasicPicker), propertyChanged: OnItemsSourceChanged);
        public IList ItemsSource
        {
            get
            {
                return (IList)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }
        /// <summary>
        /// The old subscription is removed before the new one is added, so a replaced list stops
        /// raising events into this picker. A null value, or a list that does not implement
        /// INotifyCollectionChanged, passes both checks with no effect, so later changes to such a
        /// list are not forwarded.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BasicPicker picker = bindable as BasicPicker;

            if (picker == null)
            {
                return;
            }

            var oldObservableCollection = oldValue as INotifyCollectionChanged;
            if (oldObservableCollection != null)
            {
                oldObservableCollection.CollectionChanged -= picker.OnItemsCollectionChanged;
            }

            var newObservableCollection = newValue as INotifyCollectionChanged;
            if (newObservableCollection != null)
            {
                newObservableCollection.CollectionChanged += picker.OnItemsCollectionChanged;
            }
        }

        public event NotifyCollectionChangedEventHandler ItemsCollectionChanged;
        /// <summary>
        /// This has an event-handler signature, so it is async void. It awaits the dispatcher call,
        /// then raises the event with the original sender and arguments. Nothing happens when no
        /// listener is attached.
        /// </summary>
        private async void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            await AppResources.MainThreadDispatcher.Invoke(() =>
            {
                ItemsCollectionChanged?.Invoke(sender, e);
            });
        }

        public BasicPicker()
        {
        }

        public static BindableProperty ItemStringConverterProperty = BindableProperty.Create("ItemStringConverter", typeof(IValueConverter), typeof(BasicPicker));
        public IValueConverter ItemStringConverter
        {
            get { return (IValueConverter)GetValue(ItemStringConverterProperty); }
            set { SetValue(ItemStringConverterProperty, value); }
        }

        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(BasicPicker), null, BindingMode.TwoWay);
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The default is 0, the first item, and it holds even before ItemsSource is set.
        /// </summary>
        public static BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(BasicPicker), 0, BindingMode.TwoWay);
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// This starts as true, so the picker counts as valid until something sets it to false.
        /// </summary>
        public static BindableProperty IsValidProperty = BindableProperty.Create("IsValid", typeof(bool), typeof(BasicPicker), true, BindingMode.TwoWay);
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
    }
}
