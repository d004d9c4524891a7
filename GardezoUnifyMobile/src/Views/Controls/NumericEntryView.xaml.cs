/*
 * Wraps an entry and a sign button in a stack layout and keeps a bindable double Value in step
 * with the entry's text. Typing only parses the text. The value is committed when the entry loses
 * focus or completes, or after the sign button flips a leading minus. Each commit parses the text,
 * optionally truncates it, reformats it with Format and writes Value. Setting Value or Format from
 * outside rewrites the text through the same formatter, so text and Value meet in FormatValue from
 * both directions.
 */
using Gardezo.Platform;
using Gardezo.UnifyShared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public partial class NumericEntryView : StackLayout
    {

        /// <summary>
        /// Two-way by default, so a commit in UpdateValidatedValue flows back to the bound source,
        /// and each change rewrites the entry text through OnValueChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create
                          (propertyName: "Value",
                           returnType: typeof(double),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: 0.0,
                           defaultBindingMode: BindingMode.TwoWay,
                           validateValue: null,
                           propertyChanged: OnValueChanged
                          );
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create
                          (propertyName: "Label",
                           returnType: typeof(string),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: string.Empty);

        public static readonly BindableProperty PrefixProperty =
            BindableProperty.Create
                          (propertyName: "Prefix",
                           returnType: typeof(string),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: string.Empty);

        /// <summary>
        /// Registered with propertyChanging rather than propertyChanged, so the handler has to read
        /// the incoming format from its argument; Format still holds the old one at that moment.
        /// </summary>
        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create
                          (propertyName: "Format",
                           returnType: typeof(string),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: string.Empty,
                           defaultBindingMode: BindingMode.OneWay,
                           validateValue: null,
                           propertyChanging: OnFormatChanged
                          );

        public static readonly BindableProperty IsSignEnabledProperty =
            BindableProperty.Create
                          (propertyName: "IsSignEnabled",
                           returnType: typeof(bool),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: false);

        /// <summary>
        /// When true, parsed values are truncated toward zero before they are stored.
        /// </summary>
        public static readonly BindableProperty IsIntegerProperty =
            BindableProperty.Create
                          (propertyName: "IsInteger",
                           returnType: typeof(bool),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: false);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create
                          (propertyName: "Unit",
                           returnType: typeof(string),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: string.Empty);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create
                          (propertyName: "IsValid",
                           returnType: typeof(bool),
                           declaringType: typeof(NumericEntryView),
                           defaultValue: true);

        public NumericEntryView()
        {
            // Must run before the handlers below are attached, because it creates m_entry and
            // m_button.
            InitializeComponent();
            m_entry.TextChanged += (s,e) => 
            {
                // The parsed result is not stored here; Value changes only on unfocus, on
                // completion or after a sign flip.
                Validate(e.NewTextValue);
            };
            m_entry.Unfocused += UpdateValidatedValue;
            m_entry.Completed += UpdateValidatedValue;
            m_button.Clicked += InvertEntrySign;
        }
        /// <summary>
        /// Forwards subscriptions straight to the inner entry's Focused event, so handlers receive
        /// the entry as sender.
        /// </summary>
        public event EventHandler<FocusEventArgs> EntryFocused
        {
            add => m_entry.Focused += value;
            remove => m_entry.Focused -= value;
        }
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
        public string Prefix
        {
            get => (string)GetValue(PrefixProperty);
            set => SetValue(PrefixProperty, value);
        }
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }
        public bool IsSignEnabled
        {
            get => (bool)GetValue(IsSignEnabledProperty);
            set => SetValue(IsSignEnabledProperty, value);
        }
        public bool IsInteger
        {
            get => (bool)GetValue(IsIntegerProperty);
            set => SetValue(IsIntegerProperty, value);
        }
        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }
        /// <summary>
        /// Raw text of the entry, which can differ from Value while the user is still typing.
        /// </summary>
        public string EntryText => m_entry.Text;
        public bool IsValid 
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        private double Validate(string text)
        {
            // Text that fails to parse, including null, yields 0 because TryParse sets its out
            // value to zero; parsing follows the current culture's number format.
            double value = 0.0;
            if (double.TryParse(text,out value))
            {
                // Truncation goes toward zero: 3.7 becomes 3 and -3.7 becomes -3.
                if (IsInteger)
                    value = Math.Truncate(value);
                
            }

            return value;
        }
        private void UpdateValidatedValue(object sender,EventArgs e)
        {
            // InvertEntrySign passes m_entry as sender so that its edits go through this same
            // commit path.
            Entry entry = sender as Entry;
            if (string.IsNullOrWhiteSpace(entry.Text))
                entry.Text = "0";
            double value = Validate(entry.Text);
            // The text is reformatted before Value is set. With Format F2, typing 3.456 shows 3.46
            // while Value keeps 3.456, and unparseable text becomes 0 shown through the format.
            entry.Text = FormatValue(Format, value);
            // If Value changes, OnValueChanged formats the same number again, which gives the same
            // text.
            Value = value;

        }
        /// <summary>
        /// Flips a leading minus on the raw text: 5 becomes -5, -5 becomes 5, and blank text
        /// becomes 0. The edited text is then committed as on unfocus.
        /// </summary>
        private void InvertEntrySign(object sender,EventArgs e)
        {
            string text = m_entry.Text;
            if (string.IsNullOrWhiteSpace(text))
                m_entry.Text = "0";
            else
            {
                if (text[0] == '-')
                    m_entry.Text = text.Substring(1);
                else
                    m_entry.Text = "-" + text;

            }
            UpdateValidatedValue(m_entry, null);
        }
        private static void OnValidatorChanged(BindableObject b, NumericRangeValidator oldvalue, NumericRangeValidator newvalue)
        {
            if (b is NumericEntryView nv)
                nv.Validate(nv.m_entry.Text);
        }

        /// <summary>
        /// Reformats the entry from the new value, so programmatic or bound changes show up in the
        /// text with the current Format.
        /// </summary>
        private static void OnValueChanged(BindableObject b, object oldvalue, object newvalue)
        {
            if (b is NumericEntryView nv)
                nv.m_entry.Text = FormatValue(nv.Format, (double)newvalue);
        }
        private static void OnFormatChanged(BindableObject b, object oldvalue, object newvalue)
        {
            // Uses newvalue rather than nv.Format because this runs before the new format is
            // stored.
            if (b is NumericEntryView nv)
                nv.m_entry.Text = FormatValue((string)newvalue, nv.Value);
        }

        /// <summary>
        /// A null or empty format falls back to plain {0}; otherwise the format becomes a composite
        /// item, so F2 and 3.456 give {0:F2} and 3.46, formatted with the current culture.
        /// </summary>
        private static string FormatValue(string format, double value)
        {
            return string.Format(string.IsNullOrEmpty(format) ? "{0}" : "{0:" + format + "}",value);
        }
         
    }
}
