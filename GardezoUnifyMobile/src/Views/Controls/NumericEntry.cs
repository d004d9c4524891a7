/*
 * An Entry that requests the numeric on-screen keyboard when constructed.
 */
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public class NumericEntry : Entry
    {
        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
