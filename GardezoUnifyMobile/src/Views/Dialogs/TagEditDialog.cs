/*
 * An entry dialog for a tag's text with a checkbox added under the entry; callers read Value and
 * UpdateReports once it closes.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// Edits a tag, optionally in the report items too.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TagEditDialog : EntryDialog<string>
    {
        private readonly Checkbox m_updateReports = new Checkbox { Text = Strings.T("UpdateReports") };

        public TagEditDialog(DialogLayout layout) : base(layout)
        {
            Fields.Children.Add(m_updateReports);
        }

        /// <summary>
        /// Only an IsChecked of exactly true counts; any other state reads as false.
        /// </summary>
        public bool UpdateReports => m_updateReports.IsChecked == true;
    }
}
