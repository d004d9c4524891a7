/*
 * Template selectors that pick a DataTemplate from a limit's or marker's type and raise
 * TemplateChanged when that type later changes. The limit selector subscribes to each view model
 * it is asked about and re-selects from the sender; the marker selector tracks only the most
 * recent marker model, moving its subscription each time it is asked.
 */
using System.ComponentModel;
using System;

using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared.ViewModels;
using Gardezo.Platform.Plots;

namespace Gardezo.UnifyMobile.Selectors
{
    [Preserve(AllMembers = true)]
    public class LimitTemplateSelector : IDataTemplateSelector
	{
		public DataTemplate MaximumLimitTemplate { get; set; }
		public DataTemplate MinimumLimitTemplate { get; set; }
		public DataTemplate ToleranceLimitTemplate { get; set; }
		public DataTemplate RippleLimitTemplate { get; set; }
		public event EventHandler<DataTemplate> TemplateChanged;

        public DataTemplate SelectTemplate(object bindingContext)
		{
            if (bindingContext is LimitViewModel vm)
			{
				// Removing before adding keeps a single copy of this handler per view model, even
				// when the same view model is selected repeatedly.
				vm.PropertyChanged -= OnTypePropertyChanged;
				vm.PropertyChanged += OnTypePropertyChanged;

				switch (vm.Type)
				{
				case LimitType.Maximum:
					return MaximumLimitTemplate;
				case LimitType.Minimum:
					return MinimumLimitTemplate;
				case LimitType.Tolerance:
					return ToleranceLimitTemplate;
				case LimitType.Bandwidth:
					return RippleLimitTemplate;
				}
			}

			// Non-limit contexts and unlisted limit types get no template.
			return null;
		}

		private void OnTypePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ("Type" == e.PropertyName)
			{
				// Re-selecting also re-subscribes, which the remove-then-add above makes harmless.
				var t = SelectTemplate(sender);

				TemplateChanged?.Invoke(this, t);
			}
		}
	}

    [Preserve(AllMembers = true)]
    internal class MarkerConfigurationSelector : BindableObject, IDataTemplateSelector
	{
		public event EventHandler<DataTemplate> TemplateChanged;

		public DataTemplate ValueMarkerTemplate { get; set; }
		public DataTemplate MaxMarkerTemplate { get; set; }
		public DataTemplate MinMarkerTemplate { get; set; }
		public DataTemplate AbsMarkerTemplate { get; set; }
		public DataTemplate TrackMarkerTemplate { get; set; }
		public DataTemplate InterceptMarkerTemplate { get; set; }

		public DataTemplate SelectTemplate(object bindingContext)
		{
			// Detaching from the previous model first means only the latest marker's Type changes
			// raise TemplateChanged.
			if (m_mvm?.Model != null)
				m_mvm.Model.PropertyChanged -= OnMarkerPropertyChanged;

			m_mvm = bindingContext as MarkerViewModel;

			if (m_mvm?.Model != null)
				m_mvm.Model.PropertyChanged += OnMarkerPropertyChanged;

			return SelectTemplate();
		}

		private DataTemplate SelectTemplate()
		{
			if (m_mvm?.Model != null)
			{
				switch (m_mvm.Model.Type)
				{
				case MarkerType.Value: return ValueMarkerTemplate;
				case MarkerType.Max: return MaxMarkerTemplate;
				case MarkerType.Min: return MinMarkerTemplate;
				case MarkerType.Absolute: return AbsMarkerTemplate;
				// Marker types other than the four listed get no template.
				default: return null;
				}
			}

			return null;
		}

		private void OnMarkerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Type")
			{
				TemplateChanged?.Invoke(this, SelectTemplate());
			}
		}

		private MarkerViewModel m_mvm;
	}
}
