using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The tags of a test. Adding or editing a tag asks the page for the text through
    /// EditTagRequest; the answer carries the text and whether report items follow a rename.
    /// </summary>
    public class TestTagsViewModel : ViewModelBase
    {
        public TestTagsViewModel()
        {
            AddTagCommand = new RelayCommand(() => RequestTag("", result => Rename(null, result.Item1, false)));
            EditTagCommand = new RelayCommand<string>(tag => RequestTag(tag, result => Rename(tag, result.Item1, result.Item2)), tag => tag != null);
        }

        public ObservableCollection<string> Tags { get; } = new ObservableCollection<string>();

        public event EventHandler<NotificationMessageAction<Tuple<string, bool>>> EditTagRequest;

        public RelayCommand AddTagCommand { get; }

        public RelayCommand<string> EditTagCommand { get; }

        private void RequestTag(string tag, Action<Tuple<string, bool>> answer)
        {
            EditTagRequest?.Invoke(this, new NotificationMessageAction<Tuple<string, bool>>(tag, answer));
        }

        /// <summary>
        /// Puts the new tag in place of the old one (or adds it) here and in the state's tag set;
        /// the old tag leaves the tag set only when report items follow.
        /// </summary>
        private void Rename(string oldTag, string newTag, bool updateReports)
        {
            int index = oldTag == null ? -1 : Tags.IndexOf(oldTag);
            if (index < 0)
            {
                Tags.Add(newTag);
            }
            else
            {
                Tags[index] = newTag;
            }

            var tagset = AppResources.ConfigurationManager.UserState.Tagset;
            int setIndex = oldTag == null ? -1 : tagset.IndexOf(oldTag);
            if (updateReports && setIndex >= 0)
            {
                tagset[setIndex] = newTag;
                AppResources.ConfigurationManager.UserState.RenameReportTag(oldTag, newTag);
            }
            else if (!tagset.Contains(newTag))
            {
                tagset.Add(newTag);
            }
        }
    }
}
