/*
 * Checks pattern image processing and pattern windows. It covers Dolby mode mapping, conversion of
 * bitmaps to 12-bit Rec. 709 YCbCr with luma statistics, packing of those values into BGRA
 * tunneling pixels, and the metadata a Dolby frame carries. It also covers the LUT pass and its 3D
 * spline, stimulus unit conversion, and how floating and layout pattern windows follow the
 * source's last pattern. Solid fills a 32-bit ARGB bitmap with one colour, and Word reads one
 * 16-bit value at a byte offset.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class PatternTests
    {
        private static Bitmap Solid(int width, int height, Color color)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, color);
            }
            return bitmap;
        }

        private static ushort Word(byte[] data, int index)
        {
            // BitConverter uses the machine's byte order.
            return BitConverter.ToUInt16(data, index);
        }

        [Fact]
        public void OnlyTheDolbyModesMapToATunnelingMode()
        {
            Assert.Equal(DV_Mapping_Mode.LittleEndianShift, PatternImageProcessor.HDR_Mode_To_DV_Mode(HDRMetadataModes.Dolby_Power_Optimizer));
            Assert.Equal(DV_Mapping_Mode.ClipHigh, PatternImageProcessor.HDR_Mode_To_DV_Mode(HDRMetadataModes.Dolby_Scene_Detect_ClipHigh));
            // HDR10 has no tunneling mode and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => PatternImageProcessor.HDR_Mode_To_DV_Mode(HDRMetadataModes.HDR10));
        }

        [Fact]
        public void PixelsBecomeTwelveBitRec709YCbCrWithLumaStatistics()
        {
            Bitmap image = Solid(4, 1, Color.Red);
            image.SetPixel(2, 0, Color.White);
            // The four pixels are red, red, white and black.
            image.SetPixel(3, 0, Color.Black);
            ushort min, max, avg;
            byte[] yuv = PatternImageProcessor.BitmapToYUV(image, YCbCr_Matrix.Rec709, false, out min, out max, out avg);

            // Each pixel takes four bytes, two 16-bit words, with its luma in the second word.
            // Red's luma is 870 (about 0.2126 × 4095), white's is 4094 and black's is 0. The
            // white/black pair has 2048, the midpoint, at offset 8.
            Assert.Equal(1579, Word(yuv, 0));
            Assert.Equal(870, Word(yuv, 2));
            Assert.Equal(4095, Word(yuv, 4));
            Assert.Equal(4094, Word(yuv, 10));
            Assert.Equal(2048, Word(yuv, 8));
            Assert.Equal(0, Word(yuv, 14));
            Assert.Equal(0, min);
            Assert.Equal(4094, max);
            // The average is the luma mean, truncated: (870 + 870 + 4094 + 0) / 4 = 1458.5 gives
            // 1458.
            Assert.Equal(1458, avg);

            PatternImageProcessor.BitmapToYUV(Solid(2, 1, Color.FromArgb(128, 128, 128)), YCbCr_Matrix.Rec709, true, out min, out max, out avg);
            // With the flag set to true, mid-grey gives a minimum of 2094.
            Assert.Equal(2094, min);
        }

        [Fact]
        public void TunnelingSplitsEachTwelveBitPairOverThreeBytes()
        {
            byte[] yuv = new byte[8];
            BitConverter.GetBytes((ushort)0x123).CopyTo(yuv, 0);
            BitConverter.GetBytes((ushort)0xABC).CopyTo(yuv, 2);
            BitConverter.GetBytes((ushort)0x456).CopyTo(yuv, 4);
            BitConverter.GetBytes((ushort)0xDEF).CopyTo(yuv, 6);
            byte[] bgra = PatternImageProcessor.PackYUVToTunneling(yuv, new Bitmap(2, 1));

            // Each pair of 12-bit values becomes one pixel. Blue takes the low nibbles of both
            // values (0x3 and 0xC), green the top eight bits of the second (0xAB), red the top
            // eight bits of the first (0x12), and alpha is 0xFF.
            Assert.Equal(new byte[] { 0x3C, 0xAB, 0x12, 0xFF, 0x6F, 0xDE, 0x45, 0xFF }, bgra);
        }

        [Fact]
        public void DolbyFrameCarriesItsMetadataInTheChromaLowBits()
        {
            var config = new DolbySourceConfig { MinNits = 0, MaxNits = 10000, Diagonal = 55 };
            Bitmap frame = PatternImageProcessor.ApplyDolbyTunneling(Solid(64, 8, Color.Gray), DV_Mapping_Mode.ClipLow, config, false);

            // Bit k is bit 4 of the blue channel of pixel k, counted row by row across the
            // 64-pixel width.
            Func<int, int> bit = k => (frame.GetPixel(k % 64, k / 64).B >> 4) & 1;
            // Byte n is built from bits 8n to 8n+7, most significant first.
            Func<int, byte> read = n => (byte)Enumerable.Range(0, 8).Aggregate(0, (b, i) => (b << 1) | bit(n * 8 + i));
            // The first two bytes give the body length, high byte first.
            int length = read(0) << 8 | read(1);
            byte[] body = Enumerable.Range(2, length).Select(read).ToArray();
            Assert.Equal(new byte[] { 0, 12, 1, 1, 0, 0, 0x0F, 0xFF, 0, 55, 2, 6, 1, 0, 0, 0x0F, 0xFF, 0x07, 0xFF, 1, 255, 1 }, body);

            // This is a standard CRC-32 (reflected polynomial, all-ones start, complemented
            // result) over the length bytes and the body. It is stored in the four bytes after the
            // body, high byte first.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in new[] { read(0), read(1) }.Concat(body))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            Assert.Equal(~crc, Enumerable.Range(2 + length, 4).Aggregate(0u, (c, n) => c << 8 | read(n)));
            // An 8×2 frame is rejected; its 16 pixels give 16 bits, against the 224 bits this
            // 28-byte payload occupies.
            Assert.Throws<ArgumentException>(() => PatternImageProcessor.ApplyDolbyTunneling(Solid(8, 2, Color.Gray), DV_Mapping_Mode.ClipLow, config, false));
        }

        [Fact]
        public void LutCooksA24BitImageIntoOpaque32BitPixels()
        {
            // Four pixels a row: 12 bytes in, 16 out. The public overloads wrap the result in a
            // WPF image, so the LUT pass is called directly.
            var image = new Bitmap(4, 2, PixelFormat.Format24bppRgb);
            image.SetPixel(3, 1, Color.FromArgb(200, 100, 50));
            MethodInfo update = typeof(PatternImageProcessor).GetMethod("UpdateImage", BindingFlags.NonPublic | BindingFlags.Static);
            // The private UpdateImage is called through reflection with a default (unity) LUT.
            var cooked = (Bitmap)update.Invoke(null, new object[] { new PatternAdaptive3D_Spline(), image, false });

            Assert.Equal(PixelFormat.Format32bppArgb, cooked.PixelFormat);
            Assert.Equal(Color.FromArgb(255, 200, 100, 50), cooked.GetPixel(3, 1));
            // Pixel values pass through unchanged and come out opaque.
            Assert.Equal(Color.FromArgb(255, 0, 0, 0), cooked.GetPixel(0, 0));
        }

        [Fact]
        public void PatternLutInterpolatesBetweenItsNodesAndKeepsVideoLevels()
        {
            Assert.True(new PatternAdaptive3D_Spline().IsUnity);
            // Builds the 8 nodes of a 2×2×2 grid, three values each. Node i/3 takes its red, green
            // and blue corner bits from bits 0, 1 and 2 of the node number, scaled by 0.5, so the
            // LUT halves every channel.
            double[] half = Enumerable.Range(0, 24).Select(i => ((i / 3 >> (i % 3)) & 1) * 0.5).ToArray();
            var lut = new PatternAdaptive3D_Spline(2, half);
            Assert.False(lut.IsUnity);

            byte r = 255, g = 102, b = 0;
            lut.Interpolate_RGB_8Bit(ref r, ref g, ref b, false);
            // Halving 255, 102 and 0 gives 127.5 (rounded to 128), 51 and 0.
            Assert.Equal(new byte[] { 128, 51, 0 }, new[] { r, g, b });
            r = 235; g = 16; b = 255;
            lut.Interpolate_RGB_8Bit(ref r, ref g, ref b, true);
            // With video levels, 16 stays 16, 235 becomes 16 + 219 × 0.5 = 125.5 (126), and 255
            // gives 126 as well.
            Assert.Equal(new byte[] { 126, 16, 126 }, new[] { r, g, b });
        }

        [Fact]
        public void StimulusInIreAddsTheSetup()
        {
            Assert.Equal(7.5, Utility.ConvertBitToUnit(16, StimulusUnits.N_A_IRE, true, true));
            // Code 126 in video range is (126 − 16) / 219 = 50.2% of the device range.
            Assert.Equal(50.2, Utility.ConvertBitToUnit(126, StimulusUnits.PercentDevice, true, true));
        }

        [Fact]
        public void FloatingPatternWindowFollowsTheSourcesLastPattern()
        {
            var app = new TestAppContext();
            ContextManager manager = app.TheContextManager;
            // The source driver is chosen by its Value, 61.
            SourceDeviceInfo info = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == 61);
            manager.SourceResponse = manager.AddSource(new SourceInitObject(info.Key, 1, info));
            CalPatternSource source = manager.SourceResponse.Source;
            var vm = new FloatingPatternWindowVM(app);

            source.ShowPattern(new ANSI_Pattern());
            Assert.Equal(PatternWindowTypes.AnsiChecker, vm.PatternWindowType);
            source.ShowPattern(new SourcePattern { MetaCommand = "CCRA_WHITE" });
            Assert.Equal(PatternWindowTypes.CornerContrast, vm.PatternWindowType);
            var rgb = new RGB_SourcePattern { RedLevel = 200 };
            source.ShowPattern(rgb);
            Assert.Equal(PatternWindowTypes.FieldControl, vm.PatternWindowType);
            Assert.Same(rgb, vm.CurrentPattern);
            // Each shown pattern sets the window type. The RGB pattern is handed on as the same
            // object, and no HDR metadata mode is set.
            Assert.Equal(HDRMetadataModes.None, vm.MetadataMode);
        }
        [Fact]
        public void LayoutPatternWindowFollowsTheSourceAndKeepsItsOptions()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            ContextManager manager = app.TheContextManager;
            SourceDeviceInfo info = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == 61);
            manager.SourceResponse = manager.AddSource(new SourceInitObject(info.Key, 1, info));
            var window = new PatternWindow();
            // The option is set before the window joins the layout.
            window.ExpandLevelsProp.IsRequested = true;
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);

            manager.SourceResponse.Source.ShowPattern(new SourcePattern { MetaCommand = "GRADIENT" });
            // A GRADIENT meta command switches the window to grayscale ramps.
            Assert.Equal(PatternWindowTypes.GrayscaleRamps, window.PatternWindowType);
            string path = Path.GetTempFileName();
            WorkflowLoadSave.WriteWorkflow(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.Full, true);
            var loaded = (PatternWindow)WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.Full).LayoutCategories[0].Layouts[0].ChildWindows.Single();
            Assert.True(loaded.ExpandLevelsProp.EffectiveCheck);
            // After a Full write and read, the option is still on and the window reports that it
            // is for calibration.
            Assert.True(loaded.IsForCalibration.EffectiveCheck);
        }
    }
}
