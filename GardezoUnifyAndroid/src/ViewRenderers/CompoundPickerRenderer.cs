/*
 * Paints a CompoundPicker's text red while the picker is invalid and restores the native text
 * color once it is valid again. The default color is read from the native control when the element
 * is attached, before any tint is applied, and is reused for every later change. Pickers of any
 * other type get only the base behavior.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CompoundPicker), typeof(Gardezo.UnifyAndroid.ViewRenderers.CompoundPickerRenderer))]
namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class CompoundPickerRenderer : PickerRenderer
    {
        int m_defaultColor;

        public CompoundPickerRenderer(Context context) : base(context)
        {
        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Element is CompoundPicker asCompoundPicker)
            {
                m_defaultColor = Control.CurrentTextColor;

                if(!asCompoundPicker.IsValid)
                {
                    Control.SetTextColor(Android.Graphics.Color.Red);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A null or empty property name means all properties may have changed, so the color is
            // reapplied then as well.
            if( string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(CompoundPicker.IsValid))
            {
                if (Element is CompoundPicker asCompoundPicker)
                {
                    Control.SetTextColor(asCompoundPicker.IsValid ? new Android.Graphics.Color(m_defaultColor) : Android.Graphics.Color.Red);
                }
            }
        }
    }
}
