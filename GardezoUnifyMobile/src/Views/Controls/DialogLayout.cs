using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Dialogs;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// Hosts the page views in ContentLayout, its own content, and a stack of dialogs shown over
    /// them, the last shown on top.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DialogLayout : Grid
    {
        private readonly List<Dialog> m_dialogs = new List<Dialog>();

        public DialogLayout()
        {
            ContentLayout = new AbsoluteLayout();
            Children.Add(ContentLayout);
        }

        public AbsoluteLayout ContentLayout { get; }

        /// <summary>
        /// Shows the dialog on top; a dialog already shown moves to the top.
        /// </summary>
        public Task Show(Dialog dialog)
        {
            Remove(dialog);
            m_dialogs.Add(dialog);
            Children.Add(dialog);
            dialog.Opened();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Cancels the top dialog.
        /// </summary>
        public Task Close()
        {
            m_dialogs.LastOrDefault()?.Dismiss(false);
            return Task.CompletedTask;
        }

        public async Task CloseAll()
        {
            while (m_dialogs.Count > 0)
            {
                await Close();
            }
        }

        /// <summary>
        /// Takes the dialog away without closing it; null is allowed.
        /// </summary>
        public void Remove(Dialog dialog)
        {
            if (dialog != null && m_dialogs.Remove(dialog))
            {
                Children.Remove(dialog);
            }
        }
    }
}
