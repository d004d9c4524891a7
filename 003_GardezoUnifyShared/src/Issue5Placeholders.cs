// Temporary placeholders until the measurement and report view models land; the lead deletes this file at merge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Gardezo.CaaCommon;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.Models.Calibration;

namespace Gardezo.Report.Version2
{
    public class Bundle
    {
    }
}

namespace Gardezo.UnifyShared.Models
{
    public enum TraceKind
    {
        Live,
        MaxHold,
        MinHold,
    }

    public class TraceModel : ObservableObject
    {
        public TraceKind Kind { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; }
    }

    public class MarkerModel : ObservableObject
    {
        public MarkerType Type { get; set; }
        public double FrequencyHz { get; set; }
    }

    public class ChannelModel
    {
        public OxyPlot.PlotModel Plot { get; set; }
    }
}

namespace Gardezo.UnifyShared.Models.Calibration
{
    public class CalCollection : ObservableObject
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
        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand<CalCollection> IdentifyCommand { get; set; }
    }
}

namespace Gardezo.UnifyShared.Generic.ViewModels
{
    public class ExperimentalSettingsViewModel : ViewModelBase
    {
        public bool IsTraceSmoothingEnabled { get; set; }
        public bool IsHighResolutionSweepEnabled { get; set; }
    }
}

namespace Gardezo.UnifyShared.ViewModels
{
    public class TestTagsViewModel : ViewModelBase
    {
        public ObservableCollection<string> Tags { get; set; }
        public event EventHandler<NotificationMessageAction<Tuple<string, bool>>> EditTagRequest;
        public RelayCommand AddTagCommand { get; set; }
    }

    public class ReportTagsViewModel : ViewModelBase
    {
        public ObservableCollection<string> Tags { get; set; }
        public event EventHandler<NotificationMessageAction<string>> EditTagRequest;
        public RelayCommand AddTagCommand { get; set; }
    }

    public partial class ModeViewModel
    {
        public event EventHandler ChannelsConfigurationRequest;
        public event EventHandler TracesConfigurationRequest;
        public event EventHandler ExperimentalSettingsRequest;
        public event EventHandler TraceHoldConfigurationRequest;
        public event EventHandler MarkersConfigurationRequest;
        public event EventHandler LimitsConfigurationRequest;
        public ChannelViewModel SelectedChannel { get; set; }
        public TestTagsViewModel TagsViewModel { get; set; }
        public RelayCommand ChannelsConfigurationCommand { get; set; }
        public RelayCommand TracesConfigurationCommand { get; set; }
        public RelayCommand ExperimentalSettingsCommand { get; set; }
        public RelayCommand TraceHoldConfigurationCommand { get; set; }
        public RelayCommand MarkersConfigurationCommand { get; set; }
        public RelayCommand LimitsConfigurationCommand { get; set; }
        public RelayCommand RunCommand { get; set; }
        public void RefreshAxes() { }
    }

    public class ChannelViewModel : ViewModelBase
    {
        public ChannelModel Model { get; set; }
        public string Title { get; set; }
        public IList<TraceModel> Traces { get; set; }
        public ObservableCollection<MarkerViewModel> Markers { get; set; }
        public ObservableCollection<LimitViewModel> Limits { get; set; }
        public double StartFrequency { get; set; }
        public double StopFrequency { get; set; }
        public int Points { get; set; }
        public bool IsLogY { get; set; }
        public double TraceSelectorTotalWidth { get; set; }
        public double TraceSelectorDefaultColumnWidth { get; set; }
        public RelayCommand TogglePolarityCommand { get; set; }
        public RelayCommand ResetHoldCommand { get; set; }
        public RelayCommand AddMarkerCommand { get; set; }
        public RelayCommand<MarkerViewModel> RemoveMarkerCommand { get; set; }
        public RelayCommand AddLimitCommand { get; set; }
        public RelayCommand<LimitViewModel> RemoveLimitCommand { get; set; }
    }

    public class MarkerViewModel : ViewModelBase
    {
        public MarkerModel Model { get; set; }
        public string FullText { get; set; }
    }

    public class LimitViewModel : ViewModelBase
    {
        public LimitType Type { get; set; }
        public double Value { get; set; }
        public double Tolerance { get; set; }
    }

    public class AddTestViewModel : ViewModelBase
    {
        public IList Instruments { get; set; }
        public object SelectedInstrument { get; set; }
        public IList TestTypes { get; set; }
        public object SelectedTestType { get; set; }
        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand AddCommand { get; set; }
    }

    public class DevicesViewModel : ViewModelBase
    {
        public IList Instruments { get; set; }
        public bool IsRefreshing { get; set; }
        public RelayCommand RefreshCommand { get; set; }
        public ICommand ConnectCommand { get; set; }
        public ICommand DisconnectCommand { get; set; }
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
        public ReportTagsViewModel TagsViewModel { get; set; }
        public ICommand SaveCommand { get; set; }
        public bool IsModified { get; set; }
        public bool IsLoading { get; set; }
        public object EditingPlot { get; set; }
        public ChannelViewModel Channel { get; set; }
        public void Dispose() { }
    }
}
