namespace Gardezo.UnifyShared.Enums
{
    /// <summary>
    /// The kind of an instrument.
    /// </summary>
    public enum InstrumentType
    {
        Unknown,
        CableAntennaAnalyzer,
        PimAnalyzer,
        SpectrumAnalyzer,
    }

    public static class InstrumentTypeExtensions
    {
        /// <summary>
        /// The display name of the instrument kind.
        /// </summary>
        public static string LongName(this InstrumentType type)
        {
            return Strings.T("InstrumentType_" + type);
        }
    }
}
