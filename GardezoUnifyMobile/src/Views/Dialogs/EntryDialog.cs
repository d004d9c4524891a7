/*
 * A dialog with a single text entry whose text is read and written as a T; subclasses add their
 * own controls to Fields, below the entry.
 */
using System;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// Asks for one value as text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EntryDialog<T> : Dialog
    {
        private readonly Entry m_entry = new Entry();

        public EntryDialog(DialogLayout layout) : base(layout)
        {
            Fields = new StackLayout { Children = { m_entry } };
            Body = Fields;
        }

        public string Placeholder
        {
            get => m_entry.Placeholder;
            set => m_entry.Placeholder = value;
        }

        public T Value
        {
            // The text is converted on each read using the current culture, so text that is not a
            // valid T, or no text at all for a value type, throws.
            get => (T)Convert.ChangeType(m_entry.Text, typeof(T));
            set => m_entry.Text = value?.ToString();
        }

        protected StackLayout Fields { get; }
    }
}
