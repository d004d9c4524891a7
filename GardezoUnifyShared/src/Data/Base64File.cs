using System;

namespace Gardezo.UnifyShared.Data
{
    /// <summary>
    /// A file kept as base-64 text, such as a report item's photo.
    /// </summary>
    public class Base64File
    {
        public Base64File(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        public static Base64File Decode(string text)
        {
            return new Base64File(Convert.FromBase64String(text));
        }

        public static Base64File FromFile(string path)
        {
            return new Base64File(System.IO.File.ReadAllBytes(path));
        }

        public string Encode()
        {
            return Convert.ToBase64String(Data);
        }
    }
}
