namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Platform sign-in for the model.
    /// </summary>
    public interface IAuthenticator
    {
    }
}
