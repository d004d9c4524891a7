/*
 * Lays out one child view per item of ItemsSource, each built from ItemTemplate with the item as
 * its BindingContext. When the source raises collection change events, the children are kept in
 * step by index. Selection state lives on the items, in a public IsSelected property read and
 * written through reflection. In single selection that state goes through SelectedItem, and
 * otherwise each tap flips the item's own flag. Changing ItemsSource, ItemTemplate, ItemCommand or
 * IsSelectable rebuilds every child view.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Reflection;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using Gardezo.Platform;
using Gardezo.UnifyShared;

using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
	[Preserve(AllMembers = true)]
	public class RepeaterView : StackLayout
	{
		public static BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(RepeaterView), default(IList), BindingMode.OneWay, propertyChanged: OnItemsSourceChanged);
		/// <summary>
		/// TwoWay, so a selection made by a tap flows back to the bound source.
		/// </summary>
		public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(RepeaterView), default(object), BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
		public static BindableProperty IsSingleSelectionProperty = BindableProperty.Create("IsSingleSelection", typeof(bool), typeof(RepeaterView), false, BindingMode.OneWay);
		public static BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(RepeaterView), default(DataTemplate), BindingMode.OneWay, propertyChanged: OnItemTemplateChanged);
		public static BindableProperty ItemCommandProperty = BindableProperty.Create("ItemCommand", typeof(ICommand), typeof(RepeaterView), default(ICommand), BindingMode.OneWay, propertyChanged: OnItemTemplateChanged);

		public RepeaterView()
		{
			// One recognizer instance is shared by all item views. The tapped view arrives as
			// sender, and its BindingContext identifies the item.
			ItemSelectionGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			ItemSelectionGestureRecognizer.Tapped += OnItemViewTapped;
		}
		TapGestureRecognizer ItemSelectionGestureRecognizer { get; set; }
		void OnItemViewTapped(object sender, EventArgs e)
		{
			// The recognizer is also attached to descendants of the item view. These inherit the
			// item as BindingContext unless it is set separately.
			var view = sender as View;
			// Single selection, set the selected item which cause the other view to change look
			if (view.BindingContext != null)
			{
				// The cast requires the item to expose a public readable bool IsSelected.
				var isSelected = (bool)TryGetValue(view.BindingContext, "IsSelected");
				// For example, when A is selected and B is tapped, SelectedItem becomes B, and
				// OnSelectedItemChanged sets A.IsSelected false and B.IsSelected true.
				if (IsSingleSelection)
				{
					// Set it to null because it wont change if you tried to set to same item
					if (isSelected)
					{
						SelectedItem = null;
					}
					else
					{
						SelectedItem = view.BindingContext;
					}
				}
				else
				{
					// Multiple selection leaves SelectedItem untouched and only flips this item's
					// flag.
					TrySetValue(view.BindingContext, "IsSelected", !isSelected);
				}
			}
		}

		/// <summary>
		/// Looks for a public instance property by name. It returns false, writing nothing, when
		/// the property is absent or read-only.
		/// </summary>
		static bool TrySetValue(object target, string propertyName, object value)
		{
			var property = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
			if (property != default(PropertyInfo) && property.CanWrite)
			{
				property.SetValue(target, value);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns null when the property is absent or has no getter.
		/// </summary>
		static object TryGetValue(object target, string propertyName)
		{
			var property = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
			if (property != default(PropertyInfo) && property.CanRead)
			{
				return property.GetValue(target);
			}
			return default(object);
		}

		#region ItemsSource
		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}
		/// <summary>
		/// Fully rebuilds the children on the main thread, then moves the collection-change
		/// subscription from the old source to the new one.
		/// </summary>
		static async void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as RepeaterView;
			if (view == null)
				return;

			await AppResources.MainThreadDispatcher.Invoke(() =>
			{
				view.Children.Clear();
				if (newValue != null)
				{
					foreach (var item in (IList)newValue)
					{
						view.Children.Add(view.CreateItemView(item));
					}
				}
			});

			// Rebuild calls pass the same collection as old and new value. Removing the handler
			// before adding it leaves exactly one subscription instead of stacking duplicates.
			var oldObservableCollection = oldValue as System.Collections.Specialized.INotifyCollectionChanged;
			if (oldObservableCollection != null)
			{
				oldObservableCollection.CollectionChanged -= view.OnItemsCollectionChanged;
			}
			var newObservableCollection = newValue as System.Collections.Specialized.INotifyCollectionChanged;
			if (newObservableCollection != null)
			{
				newObservableCollection.CollectionChanged += view.OnItemsCollectionChanged;
			}
		}

		/// <summary>
		/// Non-reset changes are applied by index. For example, two items added at index 1 give
		/// Insert(1, view of NewItems[0]) and then Insert(2, view of NewItems[1]). A Move or
		/// Replace carries both old and new items, so the affected views are removed first and then
		/// rebuilt at the new index.
		/// </summary>
		async void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{
				// A reset carries no item lists, so every view is rebuilt from the current
				// ItemsSource.
				await Task.Run(() => { OnItemsSourceChanged(this, ItemsSource, ItemsSource); });
			}
			else
			{
				await AppResources.MainThreadDispatcher.Invoke(() =>
				{
					if (e.OldItems != null && e.OldItems.Count > 0)
					{
						for (var i = e.OldStartingIndex; i < e.OldStartingIndex + e.OldItems.Count; i++)
						{
							// The later views move down as each one is removed, so every removal
							// takes the view at the starting index.
							Children.RemoveAt(e.OldStartingIndex);
						}
					}
					if (e.NewItems != null && e.NewItems.Count > 0)
					{
						for (var i = e.NewStartingIndex; i < e.NewStartingIndex + e.NewItems.Count; i++)
						{
							Children.Insert(i, CreateItemView(e.NewItems[i - e.NewStartingIndex]));
						}
					}
				});
			}
		}
		#endregion

		#region SelectedItem
		public object SelectedItem
		{
			get
			{
				return GetValue(SelectedItemProperty);
			}
			set
			{
				SetValue(SelectedItemProperty, value);
			}
		}
		/// <summary>
		/// Keeps the items' IsSelected flags matching SelectedItem: the previous item is cleared
		/// and the new one set. Items without a writable IsSelected are skipped.
		/// </summary>
		static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (oldValue != null)
			{
				TrySetValue(oldValue, "IsSelected", false);
			}
			if (newValue != null)
			{
				TrySetValue(newValue, "IsSelected", true);
			}
		}
		public bool IsSingleSelection
		{
			get { return (bool)GetValue(IsSingleSelectionProperty); }
			set
			{
				SetValue(IsSingleSelectionProperty, value);
			}
		}
		#endregion

		#region ItemTemplateProperty
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}
		/// <summary>
		/// Also serves as the change callback for ItemCommandProperty.
		/// </summary>
		static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as RepeaterView;
			// A new template, or a new item command, must be applied to existing items, so all item
			// views are rebuilt from the current source.
			OnItemsSourceChanged(view, view.ItemsSource, view.ItemsSource);
		}

		#endregion

		#region ItemCommand
		public ICommand ItemCommand
		{
			get { return (ICommand)GetValue(ItemCommandProperty); }
			set { SetValue(ItemCommandProperty, value); }
		}
		#endregion

		/// <summary>
		/// A plain field, not a bindable property, so it cannot be data-bound.
		/// </summary>
		bool m_isSelectable;
		/// <summary>
		/// Setting it rebuilds the item views, so those already built take the new value too.
		/// </summary>
		public bool IsSelectable
		{
			get { return m_isSelectable; }
			set
			{
				m_isSelectable = value;
				OnItemsSourceChanged(this, ItemsSource, ItemsSource);
			}
		}

		/// <summary>
		/// The template content must be a View. The selection recognizer is added only when
		/// IsSelectable is true. A separate command recognizer is made for each item, with that
		/// item as CommandParameter.
		/// </summary>
		View CreateItemView(object item)
		{
			if (ItemTemplate == null)
			{
				// A placeholder stands in for each item until a template is set.
				return new Label { Text = "No Template set" };
			}
			else
			{
				var item_view = ItemTemplate.CreateContent() as View;
				item_view.BindingContext = item;

				if (IsSelectable)
				{
					AddCascadingGesture(item_view, ItemSelectionGestureRecognizer);
				}
				if (ItemCommand != null)
				{
					AddCascadingGesture(item_view, new TapGestureRecognizer { Command = ItemCommand, CommandParameter = item });
				}
				return item_view;
			}
		}

		/// <summary>
		/// Walks the subtree depth first and adds the same recognizer instance to every view, so a
		/// tap anywhere inside the item triggers it. A BasicButton stops the walk, and nothing
		/// below it receives the gesture either.
		/// </summary>
		void AddCascadingGesture(View view, TapGestureRecognizer gesture)
		{
			// skip adding gesture for BasicButton
			if (view is BasicButton)
				return;
			
			view.GestureRecognizers.Add(gesture);

			if (view is ContentView && (view as ContentView).Content != null)
			{
				var contentView = (view as ContentView);
				AddCascadingGesture(contentView.Content, gesture);
			}
			// Covers layouts, whose children each get the gesture in turn.
			if (view is IViewContainer<View>)
			{
				var container = (view as IViewContainer<View>);
				foreach (var child in container.Children)
				{
					AddCascadingGesture(child, gesture);
				}
			}
		}
	}
}
