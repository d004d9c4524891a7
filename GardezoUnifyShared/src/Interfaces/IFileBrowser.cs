using System.Threading.Tasks;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// The app's files folder, and handing a file on to another app.
    /// </summary>
    public interface IFileBrowser
    {
        /// <summary>
        /// The folder under which the model keeps its settings, states and reports.
        /// </summary>
        string AppDataFolder { get; }

        Task ShareFile(string path);
    }
}
