namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Sound playback for the model.
    /// </summary>
    public interface IAudio
    {
    }
}
