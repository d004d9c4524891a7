using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// Lays out ItemsSource items in rows of ColumnCount columns, filled left to right, and
    /// rebuilds every item view whenever the collection, template or column count changes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GridRepeaterView : ContentView
    {
        #region Properties

        /// <summary>
        /// The ItemsSource property can be bound to an ObservableCollection&lt;T&gt; or other
        /// collection that implements INotifyCollectionChanged.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(IList),
            typeof(GridRepeaterView),
            default(IList),
            BindingMode.OneWay,
            null,
            OnItemsSourceChanged);

        /// <summary>
        /// The selected item.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
            "SelectedItem",
            typeof(object),
            typeof(GridRepeaterView),
            null,
            BindingMode.TwoWay,
            null,
            OnSelectedItemChanged);

        /// <summary>
        /// When set to true, user can select only one item at a time. Selecting a new item will unselect the previously selected item.
        /// </summary>
        public static BindableProperty IsSingleSelectionProperty = BindableProperty.Create(
            "IsSingleSelection",
            typeof(bool),
            typeof(GridRepeaterView),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// Specifies the data template used for each item in the grid.
        /// </summary>
        public static BindableProperty ItemTemplateProperty = BindableProperty.Create(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(GridRepeaterView),
            null,
            BindingMode.OneWay,
            null,
            OnItemTemplateChanged);

        /// <summary>
        /// Specifies a command to execute when a grid item is tapped.
        /// </summary>
        public static BindableProperty ItemCommandProperty = BindableProperty.Create(
            "ItemCommand",
            typeof(ICommand),
            typeof(GridRepeaterView),
            null,
            BindingMode.OneWay,
            null,
            OnItemCommandChanged);

        /// <summary>
        /// Specifies number of columns in the grid.
        /// </summary>
        public static BindableProperty ColumnCountProperty = BindableProperty.Create(
            "ColumnCount",
            typeof(int),
            typeof(GridRepeaterView),
            1,
            BindingMode.OneWay,
            null,
            OnColumnCountChanged);

        #endregion

        #region Constructor

        public GridRepeaterView()
        {
            // Starts with one star-width column, which matches the default ColumnCount of 1,
            // because the column-count handler only runs when the value changes.
            Grid = new Grid();
            Grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            Content = Grid;

            // One recognizer instance is shared by every item view, so the tapped view arrives as
            // the sender.
            ItemSelectionGestureRecognizer = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            ItemSelectionGestureRecognizer.Tapped += OnItemViewTapped;
        }

        #endregion

        #region Item Selection Handling

        /// <summary>
        /// Gesture recognizer for grid item selection.
        /// </summary>
        private TapGestureRecognizer ItemSelectionGestureRecognizer { get; set; }


        /// <summary>
        /// Item selection handler.
        /// </summary>
        private void OnItemViewTapped(object sender, EventArgs e)
        {
            // The sender is the view that was tapped, which can be the template root or any nested
            // child, because AddCascadingGesture attaches the recognizer to each of them. Each of
            // these carries the item as its BindingContext through inheritance.
            var view = sender as View;
            if (view.BindingContext != null)
            {
                // Items without a readable IsSelected property count as unselected.
                var selected = TryGetValue(view.BindingContext, "IsSelected") as bool? ?? false;
                // In single selection mode, going through SelectedItem makes its change handler
                // clear the previous item's IsSelected flag. Tapping the selected item again
                // clears the selection.
                if (IsSingleSelection)
                {
                    // Toggle item selection.
                    if (selected)
                    {
                        // The previous item is cleared only by OnSelectedItemChanged, which runs
                        // only when the value really changes.
                        SelectedItem = null;
                    }
                    else
                    {
                        SelectedItem = view.BindingContext;
                    }
                }
                else
                {
                    // Toggle item selection.
                    TrySetValue(view.BindingContext, "IsSelected", !selected);
                }
            }
        }

        /// <summary>
        /// Attempts to set a property of an object.
        /// </summary>
        /// <param name="target">Object that might (or might not) have the requested property.</param>
        /// <param name="propertyName">The property to set.</param>
        /// <param name="value">Value to be set.</param>
        /// <returns>True: if the property exists and the set operation was successful.
        /// false: if the property does not exist or is not writable.</returns>
        private static bool TrySetValue(object target, string propertyName, object value)
        {
            // The match ignores case, so a property named isSelected on an item is found too.
            var property = target.GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempts to get properties on a other objects
        /// </summary>
        /// <param name="target">Object that might (or might not) have the requested property.</param>
        /// <param name="propertyName">The property to get.</param>
        /// <returns>The value of the property or null if the property does not exist
        /// or the get operation was not successful.</returns>
        private static object TryGetValue(object target, string propertyName)
        {
            // A getter that throws is not caught here, so the exception reaches the caller.
            var property = target.GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanRead)
            {
                return property.GetValue(target);
            }

            return null;
        }

        #endregion

        #region ItemsSourceProperty implementation

        /// <summary>
        /// The ItemsSource property can be bound to an ObservableCollection&lt;T&gt; or other
        /// collection that implements INotifyCollectionChanged.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// ItemsSource property changed event handler.
        /// 
        /// Set up data binding on the collection items.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as GridRepeaterView;
            if (self == null) return;

            // Detach previous event handler (if any).
            var old = oldValue as INotifyCollectionChanged;
            if (old != null)
            {
                // Unhooks the old collection so its later changes no longer rebuild this grid.
                old.CollectionChanged -= self.OnItemsCollectionChanged;
            }

            // Attach new event handler (if available).
            var collection = newValue as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += self.OnItemsCollectionChanged;
            }

            // Forces a full rebuild straight away, including when the new value is null, which
            // just clears the grid.
            self.OnItemsCollectionChanged(self, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Handle ItemsSource collection changes.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of collection change, even a single add, rebuilds all item views from
            // scratch.
            Grid.Children.Clear();
            if (ItemsSource != null)
            {
                for (int i = 0; i < ItemsSource.Count; i++)
                {
                    // Fills the grid row by row; for example, with ColumnCount 3, item 4 goes to
                    // row 1, column 1. A ColumnCount of 0 would make this division throw.
                    int rowIndex = i / ColumnCount;
                    int colIndex = i % ColumnCount;
                    Grid.Children.Add(CreateItemView(ItemsSource[i]), colIndex, rowIndex);
                }
            }
        }
        #endregion

        #region SelectedItemProperty implementation

        /// <summary>
        /// The selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// SelectedItem property changed event handler.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Runs only when the value really changes, so a repeated assignment of the same item
            // leaves its flag untouched.
            if (oldValue != null)
            {
                // Clear previously selected item.
                TrySetValue(oldValue, "IsSelected", false);
            }

            if (newValue != null)
            {
                // Highlight new selection.
                TrySetValue(newValue, "IsSelected", true);
            }
        }

        #endregion

        #region IsSingleSelectionProperty implementation

        /// <summary>
        /// When set to true, user can select only one item at a time. Selecting a new item will unselect the previously selected item.
        /// Default value is false.
        /// </summary>
        public bool IsSingleSelection
        {
            get { return (bool)GetValue(IsSingleSelectionProperty); }
            set { SetValue(IsSingleSelectionProperty, value); }
        }

        #endregion

        #region ItemTemplateProperty implementation

        /// <summary>
        /// Specifies the data template used for each item in the grid.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// ItemTemplate property changed event handler.
        /// 
        /// Regenerate grid controls whenever item template changes.
        /// </summary>
        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (bindable as GridRepeaterView);
            // Rebuilds the children with the new template; the call after it detaches and
            // reattaches the same handler and then rebuilds once more.
            self.OnItemsCollectionChanged(self, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            // re-create children when item template change happens at runtime.
            OnItemsSourceChanged(self, self.ItemsSource, self.ItemsSource);
        }
        #endregion

        #region ItemCommandProperty implmentation

        /// <summary>
        /// Specifies a command to execute when a grid item is tapped.
        /// </summary>
        public ICommand ItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        /// <summary>
        /// ItemCommand property changed event handler.
        /// 
        /// Regenerate grid controls so every item view taps the new command.
        /// </summary>
        private static void OnItemCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (bindable as GridRepeaterView);
            self.OnItemsCollectionChanged(self, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion

        #region ColumnCountProperty implementation

        /// <summary>
        /// Specifies number of columns in the grid.
        /// </summary>
        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        /// <summary>
        /// ColumnCount property changed event handler.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private static void OnColumnCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as GridRepeaterView;
            if (self != null)
            {
                // Regenerate grid columns.
                self.Grid.ColumnDefinitions.Clear();
                // Row definitions are never added, so the grid creates rows on its own as children
                // are placed in them.
                for (int i = 0; i < (int)newValue; i++)
                {
                    self.Grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                }
                // Children are placed again because each one's column index depends on
                // ColumnCount.
                self.OnItemsCollectionChanged(self, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
        #endregion
        #region Public properties

        /// <summary>
        /// When set to false, item selection will be turned OFF. Setting it regenerates the grid
        /// controls.
        /// </summary>
        public bool IsSelectable
        {
            get { return m_isSelectable; }
            set
            {
                m_isSelectable = value;
                OnItemsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private bool m_isSelectable;

        /// <summary>
        /// Spacing between the rows of the grid.
        /// </summary>
        public double RowSpacing
        {
            // Forwarded directly to the inner grid, so this value is not bindable.
            get { return Grid.RowSpacing; }
            set { Grid.RowSpacing = value; }
        }

        #endregion

        #region Private properties and methods

        private Grid Grid { get; set; }

        /// <summary>
        /// Creates a container to hold an item.
        /// This container will have event handler to handle item selection events and data binding to handle multiple selection.
        /// </summary>
        /// <returns>The container.</returns>
        private View CreateItemView(object item)
        {
            if (ItemTemplate == null)
            {
                // A placeholder label is shown for each item until a template is set; it gets no
                // gestures.
                return new Label() { Text = "No Template set" };
            }

            // A template whose root is not a View makes content null, and the next line then
            // throws.
            var content = ItemTemplate.CreateContent() as View;
            content.BindingContext = item;

            if (IsSelectable)
            {
                AddCascadingGesture(content, ItemSelectionGestureRecognizer);
            }

            if (ItemCommand != null)
            {
                // A new recognizer is created for each item so that the command receives that item
                // as its parameter.
                AddCascadingGesture(content, new TapGestureRecognizer { Command = ItemCommand, CommandParameter = item });
            }

            return content;
        }

        private void AddCascadingGesture(View view, TapGestureRecognizer gesture)
        {
            // Buttons handle their own taps, so they and their subtree are left without the
            // gesture.
            if (view is BasicButton)
            {
                return;
            }

            view.GestureRecognizers.Add(gesture);

            // Walks down through single-content and multi-child containers so a tap on any nested
            // child reaches the same handler.
            if (view is ContentView contentView && contentView.Content != null)
            {
                AddCascadingGesture(contentView.Content, gesture);
            }
            else if (view is IViewContainer<View> container)
            {
                foreach (var child in container.Children)
                {
                    AddCascadingGesture(child, gesture);
                }
            }

        }
        #endregion
    }
}
