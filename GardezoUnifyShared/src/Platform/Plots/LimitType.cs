namespace Gardezo.Platform.Plots
{
    /// <summary>
    /// Kinds of plot limit line.
    /// </summary>
    public enum LimitType
    {
        Maximum,
        Minimum,
        Tolerance,
        Bandwidth,
    }
}
