/*
 * Adapts MediaPicker to ICamera. TakePhoto captures a photo and copies it into the cache
 * directory, while ChoosePhoto returns the picked file's own path. Both return null when the user
 * cancels or anything throws, and log the exception message to the console.
 */
using Gardezo.UnifyShared.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Gardezo.UnifyMobile
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/xamarin/essentials/media-picker
    /// </summary>
    public class Camera : ICamera
    {
        public async Task<String> TakePhoto()
        {
            try
            {
                var photo = await MediaPicker.CapturePhotoAsync();
                if (photo?.FileName != null)
                {
                    // The copy keeps the captured photo's file name, so the returned path is
                    // inside FileSystem.CacheDirectory.
                    string newFile = System.IO.Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                    using (var stream = await photo.OpenReadAsync())
                    {
                        using var newStream = System.IO.File.OpenWrite(newFile);
                        await stream.CopyToAsync(newStream);
                    }

                    return newFile;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Camera.TakePhoto THREW: " + e.Message);
            }

            return null;
        }

        public async Task<String> ChoosePhoto()
        {
            try
            {
                // No copy is made here; the caller gets the picker's FullPath as it is.
                return (await MediaPicker.PickPhotoAsync())?.FullPath;
            }
            catch (Exception e)
            {
                Console.WriteLine("Camera.ChoosePhoto THREW: " + e.Message);
            }

            return null;
        }
    }
}
