namespace Gardezo.Platform.Plots
{
    /// <summary>
    /// Kinds of plot marker.
    /// </summary>
    public enum MarkerType
    {
        Value,
        Max,
        Min,
        Absolute,
    }
}
