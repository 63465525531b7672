using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Cal.CalDB
{
    /// <summary>
    /// Turns images (logos) into the bytes they are stored and sent as.
    /// </summary>
    public static class ImageByteConverter
    {
        /// <summary>
        /// The image as PNG bytes; null for no image.
        /// </summary>
        public static byte[] GetBytes(Image image)
        {
            if (image == null)
            {
                return null;
            }
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
