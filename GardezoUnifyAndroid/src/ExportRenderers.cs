using Gardezo.UnifyAndroid.Renderers;
using Gardezo.UnifyAndroid.ViewRenderers;
using Gardezo.UnifyMobile.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(AdvancedListView), typeof(AdvancedListViewRenderer))]
[assembly: ExportRenderer(typeof(BasicButton), typeof(BasicButtonRenderer))]
[assembly: ExportRenderer(typeof(BasicPicker), typeof(BasicPickerRenderer))]
[assembly: ExportRenderer(typeof(BindableScrollView), typeof(ClippingScrollViewRenderer))]
[assembly: ExportRenderer(typeof(CustomPlotView), typeof(CustomPlotViewRenderer))]
[assembly: ExportRenderer(typeof(NumericEntry), typeof(NumericEntryRenderer))]
[assembly: ExportRenderer(typeof(Wheel), typeof(WheelRenderer))]
[assembly: ExportCell(typeof(AdvancedViewCell), typeof(AdvancedViewCellRenderer))]
