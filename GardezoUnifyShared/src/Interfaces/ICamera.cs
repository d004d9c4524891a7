using System.Threading.Tasks;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Takes or picks a photo and returns the path of its file, or null when cancelled.
    /// </summary>
    public interface ICamera
    {
        Task<string> TakePhoto();

        Task<string> ChoosePhoto();
    }
}
