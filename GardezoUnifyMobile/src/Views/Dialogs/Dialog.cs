using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// A dialog shown in a DialogLayout: a title, a message, its body and OK/Cancel. Its editors
    /// bind the view model directly; Cancel puts the kept settings back as they were when shown.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Dialog : ContentView
    {
        private readonly DialogLayout m_layout;
        private readonly List<Tuple<object, PropertyInfo>> m_settings = new List<Tuple<object, PropertyInfo>>();
        private readonly Label m_title = new Label { FontAttributes = FontAttributes.Bold };
        private readonly Label m_message = new Label();
        private readonly ContentView m_body = new ContentView();
        private object[] m_shownValues;

        public Dialog(DialogLayout layout, object viewModel = null)
        {
            m_layout = layout;
            BindingContext = viewModel;
            SetDynamicResource(BackgroundColorProperty, "ThemeTranslucentOverlayColor");

            OkButton = new Button { Text = Strings.T("Ok") };
            OkButton.Clicked += (s, e) => Dismiss(true);
            CancelButton = new Button { Text = Strings.T("Cancel") };
            CancelButton.Clicked += (s, e) => Dismiss(false);

            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Children = { m_title, m_message, m_body, new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { CancelButton, OkButton } } },
                },
            };
            frame.SetDynamicResource(Frame.BackgroundColorProperty, "ThemeBackgroundColor");
            Content = frame;
        }

        public string Title
        {
            get => m_title.Text;
            set => m_title.Text = value;
        }

        /// <summary>
        /// A note under the title, e.g. why OK was refused.
        /// </summary>
        public string Message
        {
            get => m_message.Text;
            set => m_message.Text = value;
        }

        public Button OkButton { get; }

        public Button CancelButton { get; }

        /// <summary>
        /// OK closes the dialog only while this returns true.
        /// </summary>
        public Func<bool> Validate { get; set; }

        /// <summary>
        /// Called as the dialog closes, with whether it was confirmed.
        /// </summary>
        public Action<object, bool> Closing { get; set; }

        protected View Body
        {
            set => m_body.Content = value;
        }

        internal void Opened()
        {
            m_shownValues = m_settings.Select(setting => setting.Item2.GetValue(setting.Item1)).ToArray();
            OnOpened();
        }

        /// <summary>
        /// Called each time the dialog is shown.
        /// </summary>
        protected virtual void OnOpened()
        {
        }

        internal void Dismiss(bool confirmed)
        {
            if (confirmed && Validate != null && !Validate())
            {
                return;
            }

            if (confirmed)
            {
                OnConfirmed();
            }
            else
            {
                for (int i = 0; i < m_settings.Count; i++)
                {
                    m_settings[i].Item2.SetValue(m_settings[i].Item1, m_shownValues[i]);
                }
            }

            m_layout.Remove(this);
            Closing?.Invoke(this, confirmed);
        }

        protected virtual void OnConfirmed()
        {
        }

        /// <summary>
        /// Settings of target that Cancel puts back.
        /// </summary>
        protected void Keep(object target, params string[] names)
        {
            m_settings.AddRange(names.Select(name => Tuple.Create(target, target.GetType().GetProperty(name))));
        }

        /// <summary>
        /// A labelled row.
        /// </summary>
        protected static View Row(string key, View editor)
        {
            editor.HorizontalOptions = LayoutOptions.FillAndExpand;
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = Strings.T(key), VerticalOptions = LayoutOptions.Center }, editor } };
        }

        protected static View Check(string text, string path, object source = null)
        {
            var box = new Checkbox { Text = Strings.T(text) };
            box.SetBinding(Checkbox.IsCheckedProperty, new Binding(path, BindingMode.TwoWay, source: source));
            return box;
        }

        protected static View Number(string key, string path, bool isInteger = false)
        {
            var entry = new NumericEntryView { IsInteger = isInteger };
            entry.SetBinding(NumericEntryView.ValueProperty, path, BindingMode.TwoWay);
            return Row(key, entry);
        }

        /// <summary>
        /// A picker of the items at itemsPath of itemsSource (else of its context).
        /// </summary>
        protected static View Choice(string key, string itemsPath, string selectedPath, IValueConverter itemText = null, object itemsSource = null)
        {
            var picker = new CompoundPicker { ItemStringConverter = itemText };
            picker.SetBinding(CompoundPicker.ItemsSourceProperty, new Binding(itemsPath, source: itemsSource));
            picker.SetBinding(CompoundPicker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            return Row(key, picker);
        }

        /// <summary>
        /// A button running the command at path of source (else of its context) with its context.
        /// </summary>
        protected static Button CommandButton(string key, string path, object source = null)
        {
            var button = new Button { Text = Strings.T(key) };
            button.SetBinding(Button.CommandProperty, new Binding(path, source: source));
            button.SetBinding(Button.CommandParameterProperty, ".");
            return button;
        }

        /// <summary>
        /// One row per item, each from the template that its own selector (made by newSelector)
        /// picks for it; the rows are built again when the items or a template change.
        /// </summary>
        protected static View Rows(IEnumerable items, Func<IDataTemplateSelector> newSelector)
        {
            var rows = new StackLayout();
            var selectors = new Dictionary<object, IDataTemplateSelector>();

            void Fill()
            {
                rows.Children.Clear();
                foreach (var item in items ?? new object[0])
                {
                    if (!selectors.TryGetValue(item, out var selector))
                    {
                        selectors[item] = selector = newSelector();
                        selector.TemplateChanged += (s, e) => Fill();
                    }

                    var row = (View)selector.SelectTemplate(item)?.CreateContent() ?? new Label { Text = item.ToString() };
                    row.BindingContext = item;
                    rows.Children.Add(row);
                }
            }

            if (items is INotifyCollectionChanged collection)
            {
                collection.CollectionChanged += (s, e) => Fill();
            }

            Fill();
            return rows;
        }
    }
}
