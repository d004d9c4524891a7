#pragma warning disable 1591

namespace Gardezo.UnifyAndroid
{
	public partial class Resource
	{
		public partial class Color
		{
			public const int appColorSecondary = 2131034176;
		}

		public partial class Dimension
		{
			public const int popup_height = 2131099776;
			public const int popup_width = 2131099777;
		}

		public partial class Id
		{
			public const int create_state = 2131230976;
			public const int deleteItemButton = 2131230977;
			public const int description = 2131230978;
			public const int Description = 2131230979;
			public const int DeviceBandLabel = 2131230980;
			public const int DeviceBandSpinner = 2131230981;
			public const int DeviceModelLabel = 2131230982;
			public const int DeviceModelSpinner = 2131230983;
			public const int DoneMenuItem = 2131230984;
			public const int FragmentContainer = 2131230985;
			public const int Label = 2131230986;
			public const int my_toolbar = 2131230987;
			public const int OptionsList = 2131230988;
			public const int rename_state = 2131230989;
			public const int share_state = 2131230990;
			public const int SpinnerView = 2131230991;
			public const int stateList = 2131230992;
			public const int StateTitleEditor = 2131230994;
			public const int Text = 2131230995;
			public const int Title = 2131230996;
			public const int Toolbar = 2131230997;
			public const int topLabel = 2131230998;
		}
	}
}
#pragma warning restore 1591
