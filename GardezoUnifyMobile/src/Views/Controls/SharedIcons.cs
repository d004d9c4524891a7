namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// Icon glyph names shared by the controls.
    /// </summary>
    public static class SharedIcons
    {
        public const string ArrowRight = "solid:arrow-right";
        public const string GraphLinLogY = "solid:chart-line";
    }
}
