/*
 * Edits a copy of a report item so that nothing reaches the stored item until Save. The serialized
 * form of the last saved item is kept and compared with the copy's to give IsModified. Watch
 * follows property changes on the channel, its traces, and its marker and limit models, and
 * collection changes on markers, limits and tags. Every such change refreshes IsModified and the
 * Save command. Save writes the copy into the user state by its Id and then asks to close. Dispose
 * unhooks the handlers.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.Report;
using Gardezo.UnifyShared.Data;
using Gardezo.UnifyShared.Models;
using OxyPlot;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// Edits a copy of a report item: its channel's display, traces, markers, limits, form factor,
    /// tags and photo; Save writes the copy back to the item.
    /// </summary>
    public class ReportItemEditViewModel : ViewModelBase, IDisposable
    {
        private readonly ReportItemModel m_item;
        /// <summary>
        /// The serialized item as last saved; IsModified compares the copy with it.
        /// </summary>
        private string m_saved;
        private bool m_isLoading;

        public ReportItemEditViewModel(ReportItemModel model, PlotFormFactor formatOptions)
        {
            m_item = model.Copy();
            // Set on the copy after the baseline is taken from the original, so a form factor
            // different from the stored one already counts as a change.
            m_item.FormFactor = formatOptions;
            m_saved = model.Serialize();

            Channel = new ChannelViewModel(m_item.Channel);
            TagsViewModel = new ReportItemTagsViewModel(m_item.Tags);

            // Save is enabled only when the copy differs from the baseline and no save is under
            // way.
            SaveCommand = new RelayCommand(Save, () => IsModified && !IsLoading);
            ChangeSpecsCommand = new RelayCommand(() =>
            {
                // Moves to the next form factor and wraps around: with three values, the third
                // goes back to the first.
                m_item.FormFactor = (PlotFormFactor)(((int)m_item.FormFactor + 1) % Enum.GetValues(typeof(PlotFormFactor)).Length);
                OnChanged(this, null);
            });
            TracesConfigCommand = new RelayCommand(() => TracesConfigurationRequest?.Invoke(this, EventArgs.Empty));
            MarkersConfigCommand = new RelayCommand(() => MarkersConfigurationRequest?.Invoke(this, EventArgs.Empty));
            LimitsConfigCommand = new RelayCommand(() => LimitsConfigurationRequest?.Invoke(this, EventArgs.Empty));
            TakePhotoCommand = new RelayCommand(() => AttachPhoto(AppResources.Camera.TakePhoto()).ReportFailure());
            ChoosePhotoCommand = new RelayCommand(() => AttachPhoto(AppResources.Camera.ChoosePhoto()).ReportFailure());

            Watch(true);
        }

        public event EventHandler TracesConfigurationRequest;

        public event EventHandler MarkersConfigurationRequest;

        public event EventHandler LimitsConfigurationRequest;

        /// <summary>
        /// Raised once the item has been saved.
        /// </summary>
        public event EventHandler CloseRequest;

        public ChannelViewModel Channel { get; }

        public PlotModel EditingPlot => Channel.Model.Plot;

        public ReportItemTagsViewModel TagsViewModel { get; }

        public bool IsModified => m_item.Serialize() != m_saved;

        public bool IsLoading
        {
            get => m_isLoading;
            private set => Set(ref m_isLoading, value);
        }

        /// <summary>
        /// The photo as base-64 text, or null.
        /// </summary>
        public string Image => m_item.Image;

        public RelayCommand SaveCommand { get; }

        public RelayCommand ZoomCommand => Channel.ZoomCommand;

        public RelayCommand ToggleLogYCommand => Channel.ToggleLogYCommand;

        public RelayCommand ChangeSpecsCommand { get; }

        public RelayCommand TracesConfigCommand { get; }

        public RelayCommand MarkersConfigCommand { get; }

        public RelayCommand LimitsConfigCommand { get; }

        public RelayCommand TakePhotoCommand { get; }

        public RelayCommand ChoosePhotoCommand { get; }

        /// <summary>
        /// A null path means no photo was given, and the item stays as it was.
        /// </summary>
        public async Task AttachPhoto(Task<string> photo)
        {
            string path = await photo;
            if (path != null)
            {
                // The file is stored in the item as encoded text, not as a path.
                m_item.Image = Base64File.FromFile(path).Encode();
                RaisePropertyChanged(nameof(Image));
                OnChanged(this, null);
            }
        }

        /// <summary>
        /// Stops following the channel's changes.
        /// </summary>
        public void Dispose()
        {
            Watch(false);
        }

        private void Save()
        {
            IsLoading = true;
            string data = m_item.Serialize();
            AppResources.ConfigurationManager.UserState.UpdateReportItem(m_item.Id, data);
            // The new baseline makes IsModified false, and OnChanged then tells the bindings and
            // the Save command.
            m_saved = data;
            IsLoading = false;

            OnChanged(this, null);
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        private void Watch(bool watch)
        {
            // Markers and limits are followed through their models, and the channel's traces
            // directly.
            var changeables = new INotifyPropertyChanged[] { Channel }
                .Concat(Channel.Traces)
                .Concat(Channel.Markers.Select(m => m.Model))
                .Concat(Channel.Limits.Select(l => l.Model));

            foreach (var changeable in changeables)
            {
                // Each handler is removed before it is added, so calling Watch(true) again does
                // not attach it twice.
                changeable.PropertyChanged -= OnChanged;
                if (watch)
                {
                    changeable.PropertyChanged += OnChanged;
                }
            }

            foreach (var collection in new INotifyCollectionChanged[] { Channel.Markers, Channel.Limits, TagsViewModel.Tags })
            {
                collection.CollectionChanged -= OnCollectionChanged;
                if (watch)
                {
                    collection.CollectionChanged += OnCollectionChanged;
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The tag list is copied into the item whenever any followed collection changes, not
            // only the tags.
            m_item.Tags = TagsViewModel.Tags.ToList();
            // Hooks the handlers onto items that have just been added, such as a new marker or
            // limit.
            Watch(true);
            OnChanged(sender, null);
        }

        private void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsModified is computed on each read, so only its change needs raising, together with
            // the Save command's enabled state.
            RaisePropertyChanged(nameof(IsModified));
            SaveCommand.RaiseCanExecuteChanged();
        }
    }
}
