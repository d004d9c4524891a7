/*
 * Holds the icon glyph names used by the views as constants, each written as a style, a colon and
 * a glyph name.
 */
namespace Gardezo.UnifyMobile.Views
{
    /// <summary>
    /// Icon glyph names of the views.
    /// </summary>
    public static class Icons
    {
        public const string Tag = "solid:tag";
        public const string ReorderList = "solid:list-ol";
        public const string SearchZoom = "solid:magnifying-glass-plus";
        public const string Pencil = "solid:pencil";
        public const string GraphSpec = "solid:chart-area";
        public const string SignalHorizontal = "solid:arrows-left-right";
        public const string SignalTraces = "solid:wave-square";
        public const string SignalMarkers = "solid:location-dot";
        public const string SignalLimits = "solid:ruler-horizontal";
        public const string TagPlus = "solid:tags";
    }
}
