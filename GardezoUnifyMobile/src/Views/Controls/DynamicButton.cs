/*
 * Gives a button a Label built from its bindable properties, unless some other view has been set
 * as its Content. Every change to one of these properties reruns OnLookChanged. That handler
 * creates the label once, refreshes its text, colors and margin from the current values, and sets
 * it as Content. The label shows Text, else Symbol, else BadgeText.
 */
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// A button showing its Text, else its Symbol, with an optional badge, unless it is given
    /// other Content.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DynamicButton : BasicButton
    {
        /// <summary>
        /// All the look properties share one change handler, so setting any one of them rebuilds
        /// the label from all current values.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DynamicButton), propertyChanged: OnLookChanged);
        public static readonly BindableProperty SymbolProperty = BindableProperty.Create(nameof(Symbol), typeof(string), typeof(DynamicButton), propertyChanged: OnLookChanged);
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(DynamicButton), propertyChanged: OnLookChanged);
        public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(DynamicButton), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(DynamicButton), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty ContentMarginProperty = BindableProperty.Create(nameof(ContentMargin), typeof(Thickness), typeof(DynamicButton), default(Thickness), propertyChanged: OnLookChanged);

        /// <summary>
        /// The label this button created; comparing it with Content tells the button's own label
        /// apart from content set from outside.
        /// </summary>
        private Label m_label;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Symbol
        {
            get => (string)GetValue(SymbolProperty);
            set => SetValue(SymbolProperty, value);
        }

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public Color BadgeColor
        {
            get => (Color)GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }

        public Thickness ContentMargin
        {
            get => (Thickness)GetValue(ContentMarginProperty);
            set => SetValue(ContentMarginProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable, so changing it does not refresh the label.
        /// </summary>
        public int BorderRadius { get; set; }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (DynamicButton)bindable;
            // Content set from outside wins, and later property changes leave it alone. Before any
            // change Content is null, so the label gets created.
            if (button.Content != null && button.Content != button.m_label)
            {
                return;
            }

            button.m_label = button.m_label ?? new Label { HorizontalTextAlignment = TextAlignment.Center };
            // For example, with Text and Symbol null and BadgeText "3", the label shows "3"; with
            // Text "OK" and BadgeText "3", it shows "OK".
            button.m_label.Text = button.Text ?? button.Symbol ?? button.BadgeText;
            button.m_label.TextColor = button.ForegroundColor;
            // The badge color is used whenever BadgeText is set, even when Text is the text shown,
            // so "OK" with BadgeText "3" still sits on BadgeColor.
            button.m_label.BackgroundColor = button.BadgeText != null ? button.BadgeColor : Color.Default;
            button.m_label.Margin = button.ContentMargin;
            button.Content = button.m_label;
        }
    }
}
