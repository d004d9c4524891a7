/*
 * Adds space after each RecyclerView item and draws the theme's list divider there, for lists
 * using a LinearLayoutManager. The constructor reads the divider drawable from the listDivider
 * theme attribute. GetItemOffsets and OnDrawOver both ask GetOrientation which way the list runs.
 * They add room below items in vertical lists and to their right in horizontal ones, and hand
 * drawing to DrawVertical or DrawHorizontal.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using Android.Views;

namespace Gardezo.UnifyAndroid
{
    public partial class SimpleDividerItemDecoration : RecyclerView.ItemDecoration
    {
		readonly Drawable m_divider;
        public SimpleDividerItemDecoration(Context context)
        {
			// The drawable is read before the attribute array is recycled, since the array must
			// not be used after Recycle.
			Android.Content.Res.TypedArray styledAttributes = context.ObtainStyledAttributes(new int[] { Android.Resource.Attribute.ListDivider});
			m_divider = styledAttributes.GetDrawable(0);
            styledAttributes.Recycle();

            // A theme without listDivider fails here at construction instead of later during
            // layout.
            if(m_divider == null)
            {
                throw new NotSupportedException("Missing 'listDivider' resource attribute.");
            }
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var orientation = GetOrientation(parent);
            switch (orientation)
            {
                case LinearLayoutManager.Vertical:
                    // Only the bottom edge grows, by the divider's intrinsic height, leaving a gap
                    // between each item and the next.
                    outRect.Set(0, 0, 0, m_divider.IntrinsicHeight);
                    break;
                case LinearLayoutManager.Horizontal:
                    outRect.Set(0, 0, m_divider.IntrinsicWidth, 0);
                    break;
            }
        }

        public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            var orientation = GetOrientation(parent);
            switch (orientation)
            {
                case LinearLayoutManager.Vertical:
                    DrawVertical(canvas, parent);
                    break;
                case LinearLayoutManager.Horizontal:
                    DrawHorizontal(canvas, parent);
                    break;
                default:
                    base.OnDrawOver(canvas, parent, state);
                    break;
            }
        }

        int GetOrientation(RecyclerView parent)
        {
            // Any other layout manager throws, so both callbacks require a LinearLayoutManager.
            if (!(parent.GetLayoutManager() is LinearLayoutManager))
                throw new NotSupportedException("SimpleDividerItemDecoration can only be used with LinearLayoutManager");
            return ((LinearLayoutManager)parent.GetLayoutManager()).Orientation;
		}
    }
}
