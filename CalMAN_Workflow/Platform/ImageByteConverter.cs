using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CalAppPlatform
{
    /// <summary>
    /// Turns images into the bytes they are stored as (PNG).
    /// </summary>
    public static class ImageByteConverter
    {
        public static byte[] GetBytes(Image image)
        {
            if (image == null)
            {
                return new byte[0];
            }
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
