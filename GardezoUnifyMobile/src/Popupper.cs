/*
 * Shows dialogs in DialogContainer and returns a task that completes when the dialog closes: true
 * for OK, false for cancel. Dialog setup runs on the main thread through MainThreadDispatcher,
 * while the caller awaits a TaskCompletionSource that the dialog's Closing handler completes. The
 * text prompt adds a validator whose warning replaces the message.
 */
using System;
using System.Threading.Tasks;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyMobile.Views.Dialogs;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Interfaces;

namespace Gardezo.UnifyMobile
{
    /// <summary>
    /// Shows alerts and prompts as dialogs in DialogContainer; every text goes through Strings.T.
    /// </summary>
    public class Popupper : IPopupper
    {
        public DialogLayout DialogContainer { get; set; }

        public async Task Alert(string title, string message, string ok)
        {
            await Show(new Dialog(DialogContainer), title, message, ok, null);
        }

        public Task<bool> Prompt(string title, string message, string ok, string cancel)
        {
            return Show(new Dialog(DialogContainer), title, message, ok, cancel);
        }

        public async Task<string> PromptSingleLineTextInput(string title, string message, string ok, string cancel, Func<string, string> validator, string initialText)
        {
            EntryDialog<string> dialog = null;
            await AppResources.MainThreadDispatcher.Invoke(() =>
            {
                dialog = new EntryDialog<string>(DialogContainer) { Value = initialText };
                // Runs the caller's validator on the current text. A non-null warning is shown as
                // the message and makes this return false; null restores the translated original
                // message.
                dialog.Validate = () =>
                {
                    string warning = validator?.Invoke(dialog.Value);
                    dialog.Message = warning ?? Strings.T(message);
                    return warning == null;
                };
            });

            // Returns null when the dialog is cancelled, so a confirmed empty string stays
            // distinct from a cancel.
            return await Show(dialog, title, message, ok, cancel) ? dialog.Value : null;
        }

        private async Task<bool> Show(Dialog dialog, string title, string message, string ok, string cancel)
        {
            var closed = new TaskCompletionSource<bool>();
            await AppResources.MainThreadDispatcher.Invoke(() =>
            {
                dialog.Title = Strings.T(title);
                dialog.Message = Strings.T(message);
                dialog.OkButton.Text = Strings.T(ok);
                dialog.CancelButton.Text = Strings.T(cancel);
                // A null cancel text hides the cancel button; this is how Alert shows an OK-only
                // dialog.
                dialog.CancelButton.IsVisible = cancel != null;
                // TrySetResult makes any later Closing call harmless, so only the first result
                // counts.
                dialog.Closing = (s, confirmed) => closed.TrySetResult(confirmed);
                DialogContainer.Show(dialog);
            });

            return await closed.Task;
        }
    }
}
