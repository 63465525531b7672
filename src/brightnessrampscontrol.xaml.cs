/*
 * Renders a dark luminance ramp into a 32-bit ARGB bitmap and shows it in myImage. The constructor
 * draws it at 1920x1080. After that, each size change restarts a 500 ms timer, and the pattern is
 * redrawn at the control's actual size only when the timer elapses. Pixels are generated on a
 * thread-pool thread and applied back on the UI thread, where a request counter drops any image
 * older than one already shown. Each generator fills a B,G,R,A byte buffer from GetColorValue and
 * optional DisplayLUT correction, then copies it into a locked bitmap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Drawing.Imaging;
using System.Windows.Threading;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for BrightnessRampsControl.xaml
    /// </summary>
    public partial class BrightnessRampsControl : System.Windows.Controls.UserControl
    {
        private CalMAN_Workflow.CalAppContext appContext;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default;
        /// starting disabled means nothing fires before the first resize.
        /// </summary>
        private System.Timers.Timer resizeTimer = new System.Timers.Timer(500) { Enabled = false };

        public BrightnessRampsControl(CalMAN_Workflow.CalAppContext appContext)
        {
            this.appContext = appContext;

            InitializeComponent();

            // Fixed size for the first image, drawn before the control has a layout size.
            var width = 1920;
            var height = 1080;

            Bitmap brightnessRamps = GetPatternCubeSlices(width, height);
            myImage.Source = Util.BitmapSource(brightnessRamps);
			
			resizeTimer.Elapsed += resizeTimer_Elapsed;
        }

		private void resizeTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stopping here makes the timer fire once per resize burst instead of every 500 ms.
			resizeTimer.Stop();
			// The draw reads the control's size, which only the UI thread may do.
			Dispatcher.BeginInvoke(new System.Action(DrawBackgroundAsync));
		}

        private void controlTop_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
			// Restarting on each SizeChanged delays the redraw until 500 ms pass with no further
			// resizing.
			resizeTimer.Stop();
			resizeTimer.Start();
        }

		/// <summary>
		/// lastDraw numbers each redraw request and lastUpdate holds the highest number already
		/// shown; both are read and written only under lock(this).
		/// </summary>
		private ulong lastDraw = 0;
		private ulong lastUpdate = 0;
		private void DrawBackgroundAsync()
		{
			ulong thisDraw;
			// Taking the number under the lock gives each request a unique, increasing value, for
			// example 1, 2, 3 for three timer firings.
			lock (this)
			{
				lastDraw++;
				thisDraw = lastDraw;
			}
            
			//We really really need the loaded events to fire before we can take actual width/heights
            Util.DoAllDrawEvents(myImage.Dispatcher);

            // The rounded sizes are captured here and passed to the worker as plain values.
            var width = (int)Math.Round(ActualWidth);
            var height = (int)Math.Round(ActualHeight);

            ThreadPool.QueueUserWorkItem(a => DoDrawWork(thisDraw, width, height));
		}

        private void DoDrawWork(ulong thisDraw, int width, int height)
        {
            var nativeImage = GetPatternCubeSlices(width, height);
            UpdateImage(thisDraw, width, height, nativeImage);
        }

        private void UpdateImage(ulong thisDraw, int width, int height, Bitmap nativeImage)
        {
            // Invoke blocks the worker until the UI thread has handled the result.
            this.Dispatcher.Invoke(new System.Action(()=>{
                lock (this)
                {
                    // Results can finish out of order: if request 5 is applied first, request 4
                    // then fails this test and its bitmap is dropped.
                    if (thisDraw > lastUpdate)
                    {
                        lastUpdate = thisDraw;
                        myImage.Height = height;
                        myImage.Width = width;
                        myImage.Source = Util.BitmapSource(nativeImage);
                        Util.DoAllDrawEvents(myImage.Dispatcher);
                    }
                }
            }));
        }

		private Bitmap GetPatternCubeSlices(int width, int height)
		{
			// Four bytes per pixel with no padding, for example 7680 bytes per row at width 1920.
			var stride = (width * 32 + 7) / 8;
			var currentData = new byte[stride * height];

			// A zero width or height yields null instead of a bitmap.
			if ((width < 1) || (height < 1))
			{
				return null;
			}

			// Four vertical bands across the width, for example 480 pixels each at width 1920; the
			// rows run from luminance 0x30 at the top down toward 0.
			int lumSegments = 4;
			byte maxLum = 0x30;
			byte minLum = 0x00;
            double segmentWidth = ((double)width) / (double)lumSegments;

			var previousSegment = 0;

			for (int i = 0; i < height; i++)
			{
				// Luminance falls linearly with the row: at row 540 of 1080 the fraction is 0.5,
				// giving round(0.5 * 48) = 24.
				double currentLumPercent = ((double)i) / (double)height;
				byte currentLum = (byte)Math.Round((1.0 - currentLumPercent) * (maxLum - minLum) + minLum);
				// With minLum at 0, the range equals currentLum, so Increasing runs from 0 up to
				// the row's level.
				byte lumRange = (byte)(currentLum - minLum);
				for (int j = 0; j < width; j++)
				{
					// jSeg is the band index and fSeg the position inside that band, from 0 up to
					// just below 1; for example, column 600 with 480-pixel bands gives band 1 at
					// 0.25.
					var jSeg = (int)Math.Floor(j/segmentWidth);
					var fSeg = (double)(j - jSeg * segmentWidth) / segmentWidth;
					
					//For position jSeg, poisition values for each channel
					var r = RampState.On1;
					var g = RampState.On1;
					var b = RampState.On1;

					//Actual state/displayed values
					r = RampState.On1;
					// Red takes the row level, green rises across each band from 0 to that level,
					// and blue stays fixed within each band.
					g = RampState.Increasing;
					b = RampState.On1;

                    // Blue level per band is 16, 24, 32 and 40 for bands 0 to 3. At row 540,
                    // column 600 the pixel is red 24, green round(24 * 0.25) = 6, blue 24.
                    var level = (byte)(jSeg * 8 + 16);
					var redValue = GetColorValue(r, fSeg, minLum, lumRange, currentLum);
					var grnValue = GetColorValue(g, fSeg, minLum, lumRange, currentLum);
					var bluValue = GetColorValue(b, fSeg, minLum, lumRange, level);

                    // When DisplayLUT is not unity, its 8-bit interpolation replaces the three
                    // values in place.
                    if (!DisplayLUT.IsUnity)
                    {
                        DisplayLUT.Interpolate_RGB_8Bit(ref redValue, ref grnValue, ref bluValue, false);                        
                    }
					
					//For position i, j, set the color values RGB8 
					WriteRawBytes(currentData, stride, j, i, redValue, grnValue, bluValue, 255);
				}
			}

			//Create the default bitmap that the image will be attatched to
			var pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			// Format32bppArgb rows are width*4 bytes and store each pixel as B,G,R,A, matching
			// WriteRawBytes, so one Marshal.Copy fills the locked bitmap.
			var nativeImage = new Bitmap(width, height, pixelFormat);
			var bmpData = nativeImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
			System.Runtime.InteropServices.Marshal.Copy(currentData, 0, bmpData.Scan0, currentData.Length);
			nativeImage.UnlockBits(bmpData);

			return nativeImage;
		}

        /// <summary>
        /// Builds nine full-range bands, each sweeping one channel between two colors, with row
        /// luminance falling from 255 at the top toward 0.
        /// </summary>
        private Bitmap GetPatternGamutEdge(int width, int height)
		{
			var stride = (width * 32 + 7) / 8;
			var currentData = new byte[stride * height];

			if ((width < 1) || (height < 1))
			{
				return null;
			}

			int lumSegments = 9;
			byte maxLum = 0xFF;
			byte minLum = 0x00;
			double segmentWidth = ((double) width)/(double) lumSegments;

			var previousSegment = 0;

			for (int i = 0; i < height; i++)
			{
				double currentLumPercent = ((double)i) / (double) height;
				byte currentLum = (byte)Math.Round((1.0 - currentLumPercent) * (maxLum - minLum) + minLum);
				byte lumRange = (byte)(currentLum - minLum);
				for (int j = 0; j < width; j++)
				{
					var jSeg = (int) Math.Floor(j/segmentWidth);
					var fSeg = (double) (j - jSeg*segmentWidth)/segmentWidth;

					//For position jSeg, poisition values for each channel
					var r = RampState.On1;
					var g = RampState.On1;
					var b = RampState.On1;
					// jSeg stays between 0 and 8 because j is below width. Bands 0 to 5 go red to
					// yellow, yellow to green, green to cyan, cyan to blue, blue to magenta, and
					// magenta to red; bands 6 to 8 go from yellow, cyan and magenta to white.
					switch (jSeg)
					{
						case 0:
							//Red ramp
							r = RampState.On1;
							g = RampState.Increasing;
							b = RampState.Off1;
							break;	
						case 1:
							//Yellow ramp
							r = RampState.Decreasing;
							g = RampState.On1;
							b = RampState.Off1;
							break;
						case 2:
							//Green ramp
							r = RampState.Off1;
							g = RampState.On1;
							b = RampState.Increasing;
							break;
						case 3:
							//Teal ramp
							r = RampState.Off1;
							g = RampState.Decreasing;
							b = RampState.On1;
							break;
						case 4:
							//Blue ramp
							r = RampState.Increasing;
							g = RampState.Off1;
							b = RampState.On1;
							break;
						case 5:
							//Purple ramp
							r = RampState.On1;
							g = RampState.Off1;
							b = RampState.Decreasing;
							break;
						case 6:
							//White ramp
							r = RampState.On1;
							g = RampState.On1;
							b = RampState.Increasing;
							break;
						case 7:
							//Inverse white ramp
							r = RampState.Increasing;
							g = RampState.On1;
							b = RampState.On1;
							break;
						case 8:
							//Check - White ramp
							r = RampState.On1;
							g = RampState.Increasing;
							b = RampState.On1;
							break;
					}

					var redValue = GetColorValue(r, fSeg, minLum, lumRange, currentLum);
					var grnValue = GetColorValue(g, fSeg, minLum, lumRange, currentLum);
                    var bluValue = GetColorValue(b, fSeg, minLum, lumRange, currentLum);	

                    if (!DisplayLUT.IsUnity)
                    {						
						DisplayLUT.Interpolate_RGB_8Bit(ref redValue, ref grnValue, ref bluValue, false);
                    }
					
					//For position i, j, set the color values RGB8 
					WriteRawBytes(currentData, stride, j, i, redValue, grnValue, bluValue, 255);
				}
			}

			//Create the default bitmap that the image will be attatched to
			var pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			var nativeImage = new Bitmap(width, height, pixelFormat);
			var bmpData = nativeImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
			System.Runtime.InteropServices.Marshal.Copy(currentData, 0, bmpData.Scan0, currentData.Length);
			nativeImage.UnlockBits(bmpData);

			return nativeImage;
		}

		/// <summary>
		/// Draws a grey ramp that darkens from 0x20 at the left edge to 0 at the right, the same in
		/// every row, with black marker pixels at each level step.
		/// </summary>
		private Bitmap GetLRGSRamp(int width, int height)
		{
			var stride = (width * 32 + 7) / 8;
			var currentData = new byte[stride * height];

			if ((width < 1) || (height < 1))
			{
				return null;
			}

			byte maxLum = 0x20;
			byte minLum = 0x00;
			// The value carries across rows, so when a row ends at a level other than 0x20, the
			// next row's first pixel is also marked black.
			var previousIntensity = -1;

			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					double currentPercent = ((double)j) / (double)width;
					// Luminance depends only on the column: at width 320, column 160 gives
					// round(0.5 * 32) = 16.
					byte currentLum = (byte)Math.Round((1.0 - currentPercent) * (maxLum - minLum) + minLum);
					byte lumRange = (byte)(currentLum - minLum);
					//Current State - White ramp

					var r = RampState.On1;
					var g = RampState.On1;
					var b = RampState.On1;

					var redValue = GetColorValue(r, currentPercent, minLum, lumRange, currentLum);
					var grnValue = GetColorValue(g, currentPercent, minLum, lumRange, currentLum);
					var bluValue = GetColorValue(b, currentPercent, minLum, lumRange, currentLum);

					//Draws a black pixel where the intensity changes
					if (redValue != previousIntensity)
					{
						previousIntensity = redValue;
						redValue = 0;
						grnValue = 0;
						bluValue = 0;
					}

					if (!DisplayLUT.IsUnity)
					{
						DisplayLUT.Interpolate_RGB_8Bit(ref redValue, ref grnValue, ref bluValue, false);
					}

					//For position i, j, set the color values RGB8 
					WriteRawBytes(currentData, stride, j, i, redValue, grnValue, bluValue, 255);
				}
			}

			//Create the default bitmap that the image will be attatched to
			var pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			var nativeImage = new Bitmap(width, height, pixelFormat);
			var bmpData = nativeImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
			System.Runtime.InteropServices.Marshal.Copy(currentData, 0, bmpData.Scan0, currentData.Length);
			nativeImage.UnlockBits(bmpData);

			return nativeImage;
		}

		/// <summary>
		/// Writes one pixel as B,G,R with a zero fourth byte, through a 1x1 rectangle with a 4-byte
		/// stride.
		/// </summary>
		private static void DrawPixel(WriteableBitmap image, byte r, byte g, byte b, int col, int row)
		{
			var pixelData = new byte[] { b, g, r, 0 };
			var pixelRect = new Int32Rect(col, row, 1, 1);
			image.WritePixels(pixelRect, pixelData, 4, 0);

		}

		/// <summary>
		/// Pixel (x, y) starts at stride*y + 4*x; for example, x 2 and y 1 at stride 7680 is byte
		/// 7688. The caller must keep x and y inside the buffer.
		/// </summary>
		private static void WriteRawBytes(byte[] currentData, int stride, int x, int y, byte r, byte g, byte b, byte a)
		{
			currentData[stride * y + 4 * x] = b;
			currentData[stride * y + 4 * x + 1] = g;
			currentData[stride * y + 4 * x + 2] = r;
			currentData[stride * y + 4 * x + 3] = a;
		}

		/// <summary>
		/// On states return currentLum and Off states return 0. Increasing and Decreasing scale
		/// lumRange by the in-band fraction from minLum: lumRange 48 at 0.25 gives 12 rising or 36
		/// falling. Any other value throws.
		/// </summary>
		private byte GetColorValue(RampState state, double segmentPercent, byte minLum, byte lumRange, byte currentLum)
		{
			switch (state)
			{
				case RampState.On1:
				case RampState.On2:
					return currentLum;
				case RampState.Off1:
				case RampState.Off2:
					return 0;
				case RampState.Increasing:
					return (byte)Math.Round(lumRange * segmentPercent + minLum);
				case RampState.Decreasing:
					return (byte)Math.Round(lumRange * (1.0 - segmentPercent) + minLum);
				default:
					throw new ArgumentOutOfRangeException("state");
			}
		}

		/// <summary>
		/// GetColorValue treats On1 and On2 alike, and Off1 and Off2 alike.
		/// </summary>
		private enum RampState
		{
			On1,
			Decreasing,
			Off1,
			Off2,
			Increasing,
			On2
		}
	}
}
