using System;
using System.Threading.Tasks;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Modal alerts, yes/no prompts and a one-line text prompt.
    /// </summary>
    public interface IPopupper
    {
        Task Alert(string title, string message, string ok);

        Task<bool> Prompt(string title, string message, string ok, string cancel);

        /// <summary>
        /// The entered text, or null when cancelled. The validator returns null for a valid text,
        /// else the warning to show.
        /// </summary>
        Task<string> PromptSingleLineTextInput(string title, string message, string ok, string cancel, Func<string, string> validator, string initialText);
    }
}
