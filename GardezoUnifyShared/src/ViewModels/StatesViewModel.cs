namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// Hands the current state file on to another app.
    /// </summary>
    public class StatesViewModel
    {
        public void ShareState()
        {
            AppResources.FileBrowser.ShareFile(AppResources.ConfigurationManager.UserState.Path);
        }
    }
}
