// Temporary placeholders until the measurement and report view models land; the lead deletes this file at merge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Gardezo.CaaCommon;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared.Models.Calibration;

namespace Gardezo.Report.Version2
{
    public class Bundle
    {
    }
}

namespace Gardezo.UnifyShared.Models.Calibration
{
    public class CalCollection
    {
        public string Name { get; set; }
        public CalStatus Status { get; set; }
    }
}

namespace Gardezo.UnifyShared.ViewModels.Calibration
{
    public class CalibrationViewModel : ViewModelBase
    {
        public ObservableCollection<CalCollection> Collections { get; set; }
        public ICommand IdentifyCommand { get; set; }
    }
}

namespace Gardezo.UnifyShared.Generic.ViewModels
{
    public class ExperimentalSettingsViewModel : ViewModelBase
    {
        public int SweepPoints { get; set; }
    }
}

namespace Gardezo.UnifyShared.ViewModels
{
    public class TagsViewModel<T>
    {
        public event EventHandler<NotificationMessageAction<T>> EditTagRequest;
        public IList Tags { get; set; }
        public ICommand AddTagCommand { get; set; }
    }

    public partial class ModeViewModel
    {
        public event EventHandler ChannelsConfigurationRequest;
        public event EventHandler TracesConfigurationRequest;
        public event EventHandler ExperimentalSettingsRequest;
        public event EventHandler TraceHoldConfigurationRequest;
        public event EventHandler MarkersConfigurationRequest;
        public event EventHandler LimitsConfigurationRequest;
        public TagsViewModel<Tuple<string, bool>> TagsViewModel { get; set; }
        public IList<ChannelViewModel> Channels { get; set; }
        public ChannelViewModel SelectedChannel { get; set; }
        public ICommand ChannelsConfigCommand { get; set; }
        public ICommand TracesConfigCommand { get; set; }
        public ICommand TraceHoldConfigCommand { get; set; }
        public ICommand MarkersConfigCommand { get; set; }
        public ICommand LimitsConfigCommand { get; set; }
        public ICommand ExperimentalSettingsCommand { get; set; }
        public ICommand AddToReportCommand { get; set; }
        public void RefreshAxes() { }
    }

    public class ChannelModel
    {
        public OxyPlot.PlotModel Plot { get; set; }
    }

    public class ChannelViewModel : ViewModelBase
    {
        public string Title { get; set; }
        public ChannelModel Model { get; set; }
        public double TraceSelectorTotalWidth { get; set; }
        public double TraceSelectorDefaultColumnWidth { get; set; }
        public ICommand TogglePolarityCommand { get; set; }
        public bool IsLiveTraceVisible { get; set; }
        public bool IsLogY { get; set; }
        public bool IsMaxHoldEnabled { get; set; }
        public bool IsMinHoldEnabled { get; set; }
        public ObservableCollection<MarkerViewModel> Markers { get; set; }
        public ICommand AddMarkerCommand { get; set; }
        public ObservableCollection<LimitViewModel> Limits { get; set; }
        public ICommand AddLimitCommand { get; set; }
    }

    public class MarkerModel : ObservableObject
    {
        public MarkerType Type { get; set; }
        public double Frequency { get; set; }
    }

    public class MarkerViewModel : ViewModelBase
    {
        public MarkerModel Model { get; set; }
        public string FullText { get; set; }
        public ICommand RemoveCommand { get; set; }
    }

    public class LimitViewModel : ViewModelBase
    {
        public LimitType Type { get; set; }
        public double Value { get; set; }
        public double Tolerance { get; set; }
        public ICommand RemoveCommand { get; set; }
    }

    public class AddTestViewModel : ViewModelBase
    {
        public IList Instruments { get; set; }
        public object SelectedInstrument { get; set; }
        public IList TestTypes { get; set; }
        public object SelectedTestType { get; set; }
        public ICommand AddCommand { get; set; }
    }

    public class DevicesViewModel : ViewModelBase
    {
        public IList Devices { get; set; }
    }

    public class ReportViewModel : ViewModelBase
    {
        public event EventHandler<ReportItemViewModel> EditItemRequest;
        public bool IsLoading { get; set; }
        public ObservableCollection<ReportItemViewModel> Items { get; set; }
        public ICommand ReorderCommand { get; set; }
        public void Save() { }
    }

    public class ReportItemViewModel : ViewModelBase
    {
        public ICommand EditCommand { get; set; }
        public object Model { get; set; }
        public object FormatOptions { get; set; }
    }

    public class ReportItemEditViewModel : ViewModelBase, IDisposable
    {
        public ReportItemEditViewModel(object model, object formatOptions) { }
        public event EventHandler MarkersConfigurationRequest;
        public event EventHandler TracesConfigurationRequest;
        public event EventHandler LimitsConfigurationRequest;
        public event EventHandler CloseRequest;
        public TagsViewModel<string> TagsViewModel { get; set; }
        public ICommand SaveCommand { get; set; }
        public bool IsModified { get; set; }
        public bool IsLoading { get; set; }
        public object EditingPlot { get; set; }
        public ChannelViewModel Channel { get; set; }
        public void Dispose() { }
    }
}
