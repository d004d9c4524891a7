using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The tags of a report item. Adding a tag asks the page for its text through EditTagRequest;
    /// a new tag also goes into the state's tag set.
    /// </summary>
    public class ReportItemTagsViewModel
    {
        public ReportItemTagsViewModel(IEnumerable<string> tags)
        {
            Tags = new ObservableCollection<string>(tags);
            AddTagCommand = new RelayCommand(() => EditTagRequest?.Invoke(this, new NotificationMessageAction<string>("", Add)));
        }

        public ObservableCollection<string> Tags { get; }

        public event EventHandler<NotificationMessageAction<string>> EditTagRequest;

        public RelayCommand AddTagCommand { get; }

        private void Add(string tag)
        {
            Tags.Add(tag);

            var tagset = AppResources.ConfigurationManager.UserState.Tagset;
            if (!tagset.Contains(tag))
            {
                tagset.Add(tag);
            }
        }
    }
}
