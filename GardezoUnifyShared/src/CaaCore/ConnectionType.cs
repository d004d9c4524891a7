namespace Gardezo.CaaCore
{
    /// <summary>
    /// How an instrument is reached.
    /// </summary>
    public enum ConnectionType
    {
        Bluetooth,
    }
}
