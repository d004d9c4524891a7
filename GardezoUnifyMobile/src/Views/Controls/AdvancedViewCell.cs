/*
 * A view cell that carries its row index, written by AdvancedListView.SetupContent.
 */
using System;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class AdvancedViewCell : ViewCell
    {
        public int Index { get; set; }
    }
}
