/*
 * Limits an Entry's native EditText to signed decimal numbers. The key listener filters typed
 * characters, and the input type asks the soft keyboard for a numeric layout with sign and decimal
 * keys.
 */
using Android.Content;
using Android.Text.Method;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class NumericEntryRenderer : EntryRenderer
    {
        public NumericEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.KeyListener = DigitsKeyListener.GetInstance(true, true);
                Control.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal;
            }
        }
    }
}
