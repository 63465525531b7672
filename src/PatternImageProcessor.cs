using Cal.CalIO;
using CalAppPlatform;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;
using BmpBitmapEncoder = System.Windows.Media.Imaging.BmpBitmapEncoder;

namespace CalUI
{
    /// <summary>
    /// Converts 8-bit pattern images through a virtual 3D LUT, and encodes images as 12-bit 4:2:2
    /// YCbCr tunneled in 32bpp RGB pixels with Dolby metadata attached.
    /// </summary>
    public static class PatternImageProcessor
    {
        /// <summary>
        /// This converts the UI enumeration into the Calibration DV Mode one
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static DV_Mapping_Mode HDR_Mode_To_DV_Mode(HDRMetadataModes mode)
        {
            // Only the four Dolby modes have a mapping; any other HDRMetadataModes value throws.
            switch (mode)
            {
                case HDRMetadataModes.Dolby_Power_Optimizer:
                    return DV_Mapping_Mode.LittleEndianShift;
                case HDRMetadataModes.Dolby_Scene_Detect_ClipLow:
                    return DV_Mapping_Mode.ClipLow;
                case HDRMetadataModes.Dolby_Scene_Detect_ClipHigh:
                    return DV_Mapping_Mode.ClipHigh;
                case HDRMetadataModes.Dolby_Scene_Detect_Active_Mapping:
                    return DV_Mapping_Mode.ActiveMapping;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }

        /// <summary>
        /// A BitmapSource is first re-encoded as BMP to get a GDI+ Bitmap, so the LUT runs on the
        /// same byte layouts as the Bitmap overload.
        /// </summary>
        public static BitmapSource CookVirtualLUT(BitmapSource source, PatternAdaptive3D_Spline virtualLUT, bool isVideo)
        {
            Bitmap nativeImage = GetNativeImage(source);
            return CalUI.Util.BitmapSource(UpdateImage(virtualLUT, nativeImage, isVideo));
        }

        public static BitmapSource CookVirtualLUT(Bitmap sourceNative, PatternAdaptive3D_Spline virtualLUT, bool isVideo)
        {
            Bitmap nativeImage = sourceNative;
            return CalUI.Util.BitmapSource(UpdateImage(virtualLUT, nativeImage, isVideo));
        }

        public static bool SaveHDR = false;
        public static string SaveHDR_Path = "c:\\HDR_Patterns\\";
        static private int HDR_Count = 0;

        /// <summary>
        /// Packages the up image data for Dolby SDK
        /// Performing the appropriate color conversions from RGB to YUV
        /// Adding the static metadata
        /// Performing the clipping if necessary
        /// packing the data in the right structure for tunneling
        /// Returns the tunneling image to the DQLUT for post processing OR directly to the graphics card if no DQLUT
        /// </summary>
        /// <param name="source"></param>
        /// <param name="mode"></param>
        /// <param name="sourceMD"></param>
        /// <param name="isVideo"></param>
        /// <returns></returns>
        public static BitmapSource AddDolbyHDR(BitmapSource source, DV_Mapping_Mode mode, DolbySourceConfig sourceMD, bool isVideo)
        {
            if (source != null)
                return CalUI.Util.BitmapSource(ApplyDolbyTunneling(GetNativeImage(source), mode, sourceMD, isVideo));
            return null;
        }

        /// <summary>
        /// The result is always a new Format32bppArgb bitmap, whatever the input format. Alpha is
        /// passed through unchanged.
        /// </summary>
        private static Bitmap UpdateImage(PatternAdaptive3D_Spline virtualLUT, Bitmap nativeImage, bool isVideo)
        {
            int width = nativeImage.Width;
            int height = nativeImage.Height;
            int inStride;
            byte[] sourceImage = GetRawImage(nativeImage, out inStride);

            int outStride = width * 4;
            byte[] rawImage = new byte[outStride * height];
            System.Drawing.Imaging.PixelFormat format = nativeImage.PixelFormat;
            // Each iteration writes only the pixels of its own column, so the parallel loop needs
            // no locking.
            Parallel.For(0, width, x =>
            {
                for (int y = 0; y < height; y++)
                {
                    ReadRawBytes(sourceImage, inStride, x, y, format, out byte r, out byte g, out byte b, out byte a);
                    virtualLUT.Interpolate_RGB_8Bit(ref r, ref g, ref b, isVideo);
                    WriteRawBytes(rawImage, outStride, x, y, r, g, b, a);
                }
            });

            //Mode will not match the image capability here, perform conversion to pack into bitmap
            format = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            nativeImage = new Bitmap(width, height, format);
            BitmapData bitmapData = nativeImage.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
            System.Runtime.InteropServices.Marshal.Copy(rawImage, 0, bitmapData.Scan0, rawImage.Length);
            nativeImage.UnlockBits(bitmapData);
            return nativeImage;
        }

        /// <summary>
        /// Metadata is built from sourceMD, not from the pixels. HDR_Count numbers the debug files
        /// and rises by one on every call.
        /// </summary>
        public static Bitmap ApplyDolbyTunneling(Bitmap nativeImage, DV_Mapping_Mode mode, DolbySourceConfig sourceMD, bool isVideo)
        {
            if (SaveHDR)
            {
                // SaveHDR_Path must end with a separator, because file names are appended by plain
                // string concatenation.
                if (!Directory.Exists(SaveHDR_Path)) Directory.CreateDirectory(SaveHDR_Path);
                nativeImage.Save(SaveHDR_Path + "RAW_" + HDR_Count.ToString() + ".tiff", ImageFormat.Tiff);
            }

            ushort minVal;
            ushort maxVal;
            ushort avgVal;
            byte[] yuv422_12 = BitmapToYUV(nativeImage, YCbCr_Matrix.Rec709, isVideo, out minVal, out maxVal, out avgVal);

            var mdObject = new DV_MD_FullMetadata();
            var mdWrapper = new DolbyMetadataSimpleWrapper(AppUtility.GetObjectFromBytes<DV_MetadataBase>(DV_MD_FullMetadata.GetKnownMDBytes));
            mdWrapper.source_min_PQ_Nits = sourceMD.MinNits;
            mdWrapper.source_max_PQ_Nits = sourceMD.MaxNits;
            mdWrapper.source_diagonal = (ushort)sourceMD.Diagonal;
            mdObject.baseMD = mdWrapper.PrivateMD;
            var extMD = new DV_Metadata_Ext_level_1();
            extMD.min_PQ = mdWrapper.source_min_PQ;
            extMD.max_PQ = mdWrapper.source_max_PQ;
            // Midpoint of the source range. For example, min_PQ 100 and max_PQ 3000 give avg_PQ
            // 1550.
            double avg = (extMD.min_PQ + extMD.max_PQ) / 2.0;
            extMD.avg_PQ = (ushort)avg; //This would be pixel dependent
            mdObject.AddMD(extMD);
            // The level 255 block is added only for the clip and active-mapping modes. RunMode
            // carries the enum's numeric value, so renumbering DV_Mapping_Mode changes the
            // metadata.
            if (mode != DV_Mapping_Mode.LittleEndianShift)
            {
                var clipMD = new DV_Metadata_Ext_level_255();
                clipMD.RunMode = (byte)mode;
                mdObject.AddMD(clipMD);
            }
            byte[] md = mdObject.GetBytes();
            if (SaveHDR) File.WriteAllBytes(SaveHDR_Path + "MD_" + HDR_Count.ToString() + ".bin", md);
            // Runs before packing because PackYUVToTunneling copies yuv422_12 as it stands at that
            // point.
            DolbyAddMetadata.MuxMetadata(mdObject, (ushort)nativeImage.Width, (ushort)nativeImage.Height, yuv422_12);
            var temp = PackYUVToTunneling(yuv422_12, nativeImage);
            var ret = ByteArrayToImage(temp, nativeImage);
            if (SaveHDR) ret.Save(SaveHDR_Path + "HDR_" + HDR_Count.ToString() + ".tiff", ImageFormat.Tiff);
            HDR_Count++;
            return ret;
        }

        /// <summary>
        /// Assumes newImage uses the 4-bytes-per-pixel stride of a Format32bppArgb bitmap of the
        /// same size, since it is copied in one block.
        /// </summary>
        public static Bitmap ByteArrayToImage(byte[] newImage, Bitmap originalImage)
        {
            //Based upon the unpacked data format directly from WPF where it is inverted so BGR0 is the proper format identification


            //Copy data back in.  Note stride should be identical
            System.Drawing.Imaging.PixelFormat conversionFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            Bitmap ret = new Bitmap(originalImage.Width, originalImage.Height, conversionFormat);

            BitmapData bitmapData = ret.LockBits(new System.Drawing.Rectangle(0, 0, originalImage.Width, originalImage.Height), ImageLockMode.WriteOnly, conversionFormat);
            //Copy bytes back in
            Marshal.Copy(newImage, 0, bitmapData.Scan0, newImage.Length);
            ret.UnlockBits(bitmapData);

            return ret;
        }

        /// <summary>
        /// Each pair of 12-bit pixels (Cb Y1 Cr Y2, 8 bytes) becomes two BGRA pixels. Alpha is
        /// always 255.
        /// </summary>
        public static byte[] PackYUVToTunneling(byte[] uyvy12, Bitmap nativeImage)
        {
            int sourceIndex = 0;
            //RGBA
            int stride = ((nativeImage.Width * 32) + 7) / 8;
            byte[] retVal = new byte[stride * nativeImage.Height];

            for (int y = 0; y < nativeImage.Height; y++)
            {
                // Pixels go in pairs. With an odd width, the last column is not written and stays
                // zero.
                for (int x = 0; x < nativeImage.Width - 1; x += 2)
                {
                    //Convert data back and pack
                    //RRRRGGGBBBRRRGGGBBB
                    ushort Cb = BitConverter.ToUInt16(uyvy12, sourceIndex);
                    ushort Y1 = BitConverter.ToUInt16(uyvy12, sourceIndex + 2);
                    ushort Cr = BitConverter.ToUInt16(uyvy12, sourceIndex + 4);
                    ushort Y2 = BitConverter.ToUInt16(uyvy12, sourceIndex + 6);
                    sourceIndex += sizeof(UInt16) * 4;

                    byte R1, G1, B1;
                    byte R2, G2, B2;
                    YCC_422.GetDolbyPackedAsRGB(Y1, Cb, Y2, Cr, out R1, out G1, out B1, out R2, out G2, out B2);

                    byte a = byte.MaxValue;
                    byte b = byte.MaxValue;
                    WriteRawBytes(retVal, stride, x, y, R1, G1, B1, a);
                    WriteRawBytes(retVal, stride, x + 1, y, R2, G2, B2, b);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Produces UYVY-ordered 4:2:2 data: per pixel pair, Cb, Y1, Cr and Y2 as little-endian
        /// 16-bit words. minVal, maxVal and avgVal are 12-bit luma code values.
        /// </summary>
        public static byte[] BitmapToYUV(Bitmap nativeImage, YCbCr_Matrix matrix, bool isVideo, out ushort minVal, out ushort maxVal, out ushort avgVal)
        {
            int width = nativeImage.Width;
            int height = nativeImage.Height;

            // Get the raw pixel data (ARGB32) as 8-bits per pixel.  Will need to clip appropriately to facilitate PQ in color space linear metadata.          
            int stride;
            byte[] sourceImage = GetRawImage(nativeImage, out stride);
            byte[] retVal = new byte[nativeImage.Width * nativeImage.Height * 4];

            //Setup variables for the MD
            double minVal2 = double.MaxValue;
            double maxVal2 = 0;
            double avgVal2 = 0;

            int index = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width - 1; x += 2)
                {
                    ReadRawBytes(sourceImage, stride, x, y, nativeImage.PixelFormat, out byte r1, out byte g1, out byte b1, out byte a1);
                    ReadRawBytes(sourceImage, stride, x+1, y, nativeImage.PixelFormat, out byte r2, out byte g2, out byte b2, out byte a2);
                    //Left justify to 12.  This allows full range to occur with the bright/dim bits in 

                    ushort red_1 = r1 == 255 ? (ushort)0xffe : (ushort)(r1 << 4);
                    ushort green_1 = g1 == 255 ? (ushort)0xffe : (ushort)(g1 << 4);
                    ushort blue_1 = b1 == 255 ? (ushort)0xffe : (ushort)(b1 << 4);
                    ushort red_2 = r2 == 255 ? (ushort)0xffe : (ushort)(r2 << 4);
                    ushort green_2 = g2 == 255 ? (ushort)0xffe : (ushort)(g2 << 4);
                    ushort blue_2 = b2 == 255 ? (ushort)0xffe : (ushort)(b2 << 4);

                    //Note, forgetting to inverse order is what was causing the issues for the color and resulting in purple patterns
                    YCC_422 pixels = new YCC_422(
                          red_1
                        , green_1
                        , blue_1
                        , red_2
                        , green_2
                        , blue_2
                        , 2048
                        , YCbCr_Matrix.Rec709);
                    
                    //With this method, clipping will still occur such that it is precise
                    double p1 = pixels.Y1;
                    double p2 = pixels.Y2;
                    //If video, shift the min and max PQ appropriately
                    if (isVideo)
                    {
                        // Rescales the video luma range 256–3760 to 0–0xffe, clamping outside
                        // values. For example, Y 2008 gives 0.5, which gives 2047.
                        p1 = Math.Min(Math.Max(0, (pixels.Y1 - 256) / (3760.0 - 256.0)), 1) * 0xffe;
                        p2 = Math.Min(Math.Max(0, (pixels.Y2 - 256) / (3760.0 - 256.0)), 1) * 0xffe;
                       
                    }
                    //Min and Max Values
                    minVal2 = Math.Min(minVal2, Math.Min(p1, p2));
                    maxVal2 = Math.Max(maxVal2, Math.Max(p1, p2));
                    avgVal2 += (p1 + p2);

                    //Main Transform
                    retVal[index + 0] = YCC_422.LowByte(pixels.Cb);
                    retVal[index + 1] = YCC_422.HighByte(pixels.Cb);
                    retVal[index + 2] = YCC_422.LowByte(pixels.Y1);
                    retVal[index + 3] = YCC_422.HighByte(pixels.Y1);
                    retVal[index + 4] = YCC_422.LowByte(pixels.Cr);
                    retVal[index + 5] = YCC_422.HighByte(pixels.Cr);
                    retVal[index + 6] = YCC_422.LowByte(pixels.Y2);
                    retVal[index + 7] = YCC_422.HighByte(pixels.Y2);
                    index += 8;
                }
            }
            // Divides by every pixel in the image, including any unpaired last column.
            avgVal = (ushort)Math.Round(avgVal2 / (nativeImage.Width * nativeImage.Height));
            minVal = (ushort)Math.Round(minVal2);
            maxVal = (ushort)Math.Round(maxVal2);

            return retVal;
        }

        private struct YCC_422
        {
            public ushort Y1;
            public ushort Y2;
            public ushort Cb;
            public ushort Cr;

            public YCC_422(ushort red1, ushort green1, ushort blue1, ushort red2, ushort green2, ushort blue2, ushort CbCrOffset, YCbCr_Matrix matrix)
            {
                Y1 = 0;
                Y2 = 0;
                Cb = 0;
                Cr = 0;
                matrix.Encode422(red1, green1, blue1, red2, green2, blue2, CbCrOffset, ref Y1, ref Y2, ref Cb, ref Cr);
            }

            public static byte HighByte(UInt16 data)
            {
                return (byte)(data >> 8);
            }

            public static byte LowByte(UInt16 data)
            {
                return (byte)(data & 0xff);
            }

            /// <summary>
            /// Splits each 12-bit luma/chroma pair over three bytes. For example, Y 0xABC with Cb
            /// 0x123 gives B 0x3C, G 0xAB and R 0x12. Inputs must fit in 12 bits, or the byte casts
            /// drop the upper bits.
            /// </summary>
            public static void GetDolbyPackedAsRGB(UInt16 Y1, UInt16 Cb, UInt16 Y2, UInt16 Cr,
                out byte R1, out byte G1, out byte B1,
                out byte R2, out byte G2, out byte B2)
            {
                //Masking is done above to make sure that we don't have overflow issues
                //Biggest concern here is if we truncate or wipe out any lower order or higher order bits
                //Lower 4 bits of Y as LSB
                //Lower 4 bits of Cb as MSB
                B1 = (byte)(Y1 & 0xf | ((Cb & 0xf) << 4));
                //Upper 8 bits of Y as LSB
                G1 = (byte)(Y1 >> 4);
                //Upper 8 bits of Cb as MSB
                R1 = (byte)(Cb >> 4);

                //Lower 4 bits of Y as LSB
                //Lower 4 bits of Cr as MSB
                B2 = (byte)(Y2 & 0xf | ((Cr & 0xf) << 4));
                //Upper 8 bits of Y as LSB
                G2 = (byte)(Y2 >> 4);
                //Upper 8 bits of Cr as MSB
                R2 = (byte)(Cr >> 4);
            }
        }

        /// <summary>
        /// Memory order is B, G, R, A, which is how Format32bppArgb lays out each pixel.
        /// </summary>
        private static void WriteRawBytes(byte[] currentData, int stride, int x, int y, byte r, byte g, byte b, byte a)
        {
            currentData[stride * y + 4 * x] = b;
            currentData[stride * y + 4 * x + 1] = g;
            currentData[stride * y + 4 * x + 2] = r;
            currentData[stride * y + 4 * x + 3] = a;
        }

        /// <summary>
        /// Converts RGBA to BGRA 
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="stride"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="currentFormat"></param>
        private static void ReadRawBytes(byte[] currentData, int stride, int x, int y, PixelFormat currentFormat, out byte r, out byte g, out byte b, out byte a)
        {
            // Only 24bpp RGB and 32bpp ARGB are read. Any other format throws.
            switch (currentFormat)
            {
                case PixelFormat.Format24bppRgb: //Native Format for Bitmap Source as RGB_24
                    {
                        //R - 0, G - 1, B - 2
                        int index = stride * y + 3 * x;
                        b = currentData[index];
                        g = currentData[index + 1];
                        r = currentData[index + 2];
                        // 24bpp has no alpha channel, so alpha reads as fully opaque.
                        a = byte.MaxValue;
                        break;
                    }
                case PixelFormat.Format32bppArgb: //Used to verify and be compliant with what UYVY needs to be
                    {
                        //BGRA - 0, 1, 2, 3 (Inverted BGRA that underlying wpf/direct x does)
                        int index = stride * y + 4 * x;
                        b = currentData[index];
                        g = currentData[index + 1];
                        r = currentData[index + 2];
                        a = currentData[index + 3];
                        break;
                    }
                default:
                    r = 0;
                    g = 0;
                    b = 0;
                    a = 0;
                    throw new ArgumentOutOfRangeException(nameof(currentFormat), currentFormat + " not supported");
            }
        }

        /// <summary>
        /// Create a direct native bitmap to work with.  This bitmap source is what the process back to the pattern dims
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        private static Bitmap GetNativeImage(BitmapSource bitmapImage)
        {
            Bitmap nativeImage;
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                // The outer copy detaches the bitmap from the stream, which GDI+ otherwise needs
                // to keep open after the using block disposes it.
                nativeImage = new Bitmap(new Bitmap(outStream));
            }

            return nativeImage;
        }

        /// <summary>
        /// Get byte array for raw image
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        private static byte[] GetRawImage(BitmapImage bitmapImage)
        {
            byte[] sourceImage;
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);

                Bitmap bitmapBMP = new Bitmap(outStream);

                //Raw bitmap data
                BitmapData bitmapData = bitmapBMP.LockBits(new Rectangle(0, 0, bitmapBMP.Width, bitmapBMP.Height), ImageLockMode.ReadOnly, bitmapBMP.PixelFormat);
                int size = bitmapData.Stride * bitmapData.Height;
                sourceImage = new byte[size];
                Marshal.Copy(bitmapData.Scan0, sourceImage, 0, size);
                bitmapBMP.UnlockBits(bitmapData);
            }
            return sourceImage;
        }

        /// <summary>
        /// Raw access
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="stride"></param>
        /// <returns></returns>
        private static byte[] GetRawImage(Bitmap bmp, out int stride)
        {
            byte[] byteImage;

            //Raw bitmap data
            BitmapData bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            // Stride can include row padding. For example, a 24bpp image 3 pixels wide uses 12
            // bytes per row, not 9. All indexing must use it rather than width times bytes per
            // pixel.
            stride = bitmapData.Stride;
            int size = bitmapData.Stride * bitmapData.Height;
            byteImage = new byte[size];
            Marshal.Copy(bitmapData.Scan0, byteImage, 0, size);
            bmp.UnlockBits(bitmapData);
            return byteImage;
        }
    }
}
