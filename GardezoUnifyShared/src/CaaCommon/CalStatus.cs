namespace Gardezo.CaaCommon
{
    /// <summary>
    /// Status of a calibration collection.
    /// </summary>
    public enum CalStatus
    {
        Uncalibrated,
        Calibrated,
        Failed,
        Aborted,
        Skipped,
        Warning,
    }
}
