/*
 * Shows one radio button per item of a bound ObservableCollection<T> and keeps a two-way
 * SelectedItem in step with which button is checked. When ItemsSource is replaced or its
 * collection raises CollectionChanged, RefreshAllItems discards every button and builds a new one
 * per item from ItemTemplate, giving each its item index as ButtonId. Checking a button unchecks
 * the rest and writes the matching item to SelectedItem. Setting SelectedItem, from either side,
 * re-derives the checked state by index and raises SelectedIndexChanged.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class BindableRadioGroup<T> : StackLayout
    {
        public BindableRadioGroup()
        {
            // RefreshAllItems, OnPropertyChanged and both selection handlers enumerate this list.
            Items = new ObservableCollection<View>();
        }

        /// <summary>
        /// Replacing the collection moves the CollectionChanged subscription to the new one and
        /// rebuilds the buttons; a null collection leaves the group empty.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: nameof(ItemsSource),
            returnType: typeof(ObservableCollection<T>),
            declaringType: typeof(BindableRadioGroup<T>),
            defaultValue: default(ObservableCollection<T>),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnItemsSourceChanged);

        public ObservableCollection<T> ItemsSource
        {
            get { return (ObservableCollection<T>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Holds the same buttons as Children, in ItemsSource order, so position i holds the button
        /// with ButtonId i; the casts to RadioButton elsewhere rely on it holding only buttons.
        /// </summary>
        public ObservableCollection<View> Items;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A null or empty name means any property may have changed, so that case is handled
            // like an IsEnabled change and each button takes the group's current IsEnabled.
            if (string.IsNullOrEmpty(propertyName) || propertyName == nameof(IsEnabled))
            {
                // Page / parent element was disabled/enabled, reset radio enabled to match
                foreach (var view in Items)
                {
                    var radio = (RadioButton)view;
                    radio.IsEnabled = IsEnabled;
                }
            }
        }

        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: nameof(SelectedItem),
            returnType: typeof(T),
            declaringType: typeof(BindableRadioGroup<T>),
            defaultValue: default(T),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemChanged);

        public T SelectedItem
        {
            get { return (T)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The default builds a plain RadioButton per item; a custom template must still produce a
        /// RadioButton, or RefreshAllItems throws.
        /// </summary>
        public static BindableProperty ItemTemplateProperty = BindableProperty.Create(
            propertyName: nameof(ItemTemplate),
            returnType: typeof(DataTemplate),
            declaringType: typeof(BindableRadioGroup<T>),
            defaultValue: new DataTemplate(typeof(RadioButton)),
            defaultBindingMode: BindingMode.OneWay);

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Raised with the index of the new SelectedItem in ItemsSource, or -1 when it is null or
        /// not found.
        /// </summary>
        public event EventHandler<int> SelectedIndexChanged;

        private void OnCheckedChanged(object sender, Platform.EventArgs<bool> e)
        {
            // Unchecking also fires this handler, including the unchecks made just below, so only
            // a button turning checked drives the selection.
            if (e.Value == false)
            {
                return;
            }

            var radioButton = sender as RadioButton;

            if (radioButton == null)
            {
                return;
            }

            // uncheck all of the other radio buttons
            foreach (var view in Items)
            {
                var radio = (RadioButton)view;

                if (radio.ButtonId != radioButton.ButtonId)
                {
                    radio.Checked = false;
                }
            }

            // ButtonId equals the item's position because the buttons are rebuilt on every
            // collection change. Example: tapping the third button (ButtonId 2) selects
            // ItemsSource[2], and OnSelectedItemChanged then re-checks buttons by that index.
            SelectedItem = ItemsSource[radioButton.ButtonId];
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioGroup = bindable as BindableRadioGroup<T>;

            if (radioGroup == null || radioGroup.ItemsSource == null)
            {
                return;
            }

            // IndexOf finds the first equal item, so with duplicates the first matching button is
            // the one checked; a value not in the list gives -1, which unchecks every button.
            int index = newValue != null ? radioGroup.ItemsSource.IndexOf((T)newValue) : -1;

            foreach (var view in radioGroup.Items)
            {
                var radio = (RadioButton)view;
                radio.Checked = radio.ButtonId == index;
            }

            radioGroup.SelectedIndexChanged?.Invoke(radioGroup, index);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioGroup = bindable as BindableRadioGroup<T>;
            if (radioGroup == null)
            {
                return;
            }
            if (oldValue != null)
            {
                ((ObservableCollection<T>)oldValue).CollectionChanged -= radioGroup.OnItemCollectionChanged;
            }
            if (newValue != null)
            {
                ((ObservableCollection<T>)newValue).CollectionChanged += radioGroup.OnItemCollectionChanged;
            }

            radioGroup.RefreshAllItems();
        }

        private void RefreshAllItems()
        {
            Items.Clear();
            Children.Clear();

            if (ItemsSource == null)
            {
                return;
            }

            // Read once before the loop; -1 when SelectedItem is absent, so no button starts
            // checked.
            var selectedIndex = ItemsSource.IndexOf(SelectedItem);

            int i = 0;
            foreach (var item in ItemsSource)
            {
                var button = ItemTemplate.CreateContent() as RadioButton;

                if (button == null)
                {
                    throw new InvalidCastException("ItemTemplate must extend RadioButton");
                }

                // each button is bound to its own item
                button.BindingContext = item;

                // assign button id based on index
                button.ButtonId = i++;

                // assign checked state based on item selected
                button.Checked = button.ButtonId == selectedIndex;

                // watch for checked events
                button.CheckedChanged += this.OnCheckedChanged;

                // New buttons copy the group's enabled state, since OnPropertyChanged only updates
                // buttons that already exist.
                button.IsEnabled = IsEnabled;

                Items.Add(button);
                Children.Add(button);
            }
        }

        private void OnItemCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any kind of change, even a single add or move, rebuilds every button, so ButtonId
            // stays equal to the item's index.
            RefreshAllItems();
        }
    }
}
