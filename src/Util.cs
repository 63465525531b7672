/*
 * Shared helpers for the WPF front end. Static fields hold the brand and error XML navigators and
 * the licensing data read by the branding, auto-update, online and error-text methods, which fall
 * back to null, empty or generic text when their source is null. Image helpers convert between
 * System.Drawing and WPF bitmaps by encoding and decoding, and build WPF images on the application
 * dispatcher. Visual-tree helpers search, enumerate and unbind descendants or find ancestors.
 * Clipboard helpers retry up to ten times before logging and telling the user, and the rest are
 * small extensions and XAML value converters.
 */
using Cal.CalIO;
using Cal.CalDB;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.XPath;
using CalAppPlatform;
using CalBinding;
using CalMAN_Workflow;
using MessageBox = System.Windows.MessageBox;
using Image = System.Drawing.Image;
using Brush = System.Windows.Media.Brush;
using Binding = System.Windows.Data.Binding;
using Clipboard = System.Windows.Clipboard;
using WindowState = System.Windows.WindowState;

namespace CalUI
{
    public static class Util
    {
        public static ContextManager contextmanager;

        /// <summary>
        /// Read by CanConnectOnline; a null object, or one with null Licenses, counts as no
        /// restriction.
        /// </summary>
        public static ApplicationLicensing licensedFeatures;


        /// <summary>
        /// Branding XML, null until assigned; while null, the brand lookups return null or empty.
        /// </summary>
        public static XPathNavigator navBrandInfo;
        /// <summary>
        /// XML of Error elements with Value and Name attributes, queried by GetErrorDescription.
        /// </summary>
        public static XPathNavigator navError;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static string GetBrandImage(string key)
        {
            string pic;
            if (navBrandInfo != null)
            {
                try
                {
                    pic = (string)navBrandInfo.Evaluate("string(//@" + key + ")");
                    return System.IO.Path.Combine(Directory.GetCurrentDirectory(), pic);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetBrandImage but returns the raw text. A missing attribute yields an
        /// empty string, and unlike GetBrandImage, XPath errors propagate to the caller.
        /// </summary>
        public static string GetBrandKey(string key)
        {
            if (navBrandInfo != null)
            {
                return (string)navBrandInfo.Evaluate("string(//@" + key + ")");
            }
            return string.Empty;
        }

        public static bool IsAutoUpdate()
        {
            // True only when the brand ProductKey exactly matches one of the listed keys,
            // case-sensitively; a null navigator gives an empty key and so false.
            return (new string[] {"CalMAN_FenraNor", "CalMAN_POWER", "CalMAN_RETAIL", "Calman_NAY", "Calman_Syvetia", "Calman_PelteVel", "Calman_Elrator", "Calman_CaaS"}).Any(v => v == GetBrandKey("ProductKey"));
        }

        /// <summary>
        /// Denies online access only when both conditions hold: the process command line contains
        /// the given path fragment, and some license entry has Value 73. Every other case,
        /// including missing licensing data, returns true.
        /// </summary>
        public static bool CanConnectOnline()
        {
            if (!Environment.CommandLine.Contains(@"Vendor Studio\Calman GEO")) return true;
            if (licensedFeatures == null || licensedFeatures.Licenses == null) return true;

            if (licensedFeatures.Licenses.Any(d => d.Value == 73)) return false;
            return true;
        }

        /// <summary>
        /// Reads the IconFile attribute of the first Images element and returns the raw text,
        /// without resolving a path as GetBrandImage does.
        /// </summary>
        public static string GetIconPath()
        {
            if (navBrandInfo != null)
            {
                return (string)navBrandInfo.Evaluate("string(//Images/@IconFile)");
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false for an empty path, a missing file or an image that fails to load. fileName
        /// is filled as soon as the file exists, so it can be set even when the result is false.
        /// Image.FromFile keeps the file locked until the caller disposes the returned image.
        /// </summary>
        public static bool TryLoadImageFromPath(string path, out string fileName, out Image image)
        {
            fileName = string.Empty;
            image = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            FileInfo changeFile = new FileInfo(path);

            if (changeFile.Exists)
            {
                fileName = changeFile.Name;
                try
                {
                    Image temp = Image.FromFile(path, false);
                    image = temp;
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty Name, or the text False, becomes the localized unknown-code text. For error 42
        /// named Timeout, the result is the ERROR_NUMBER text, a space, 42, a line break, then
        /// Timeout. Any evaluation error gives the same layout with the unknown-code text.
        /// </summary>
        public static string GetErrorDescription(int errorNum)
        {
            string result;
            if (navError == null)
            {
                return Localizer.LOC("ERROR_OCCOURED");
            }

            try
            {
                string name = (string)navError.Evaluate("string(//Error[@Value='" + errorNum + "']/@Name)");

                if (name == false.ToString() || string.IsNullOrEmpty(name))
                {
                    name = Localizer.LOC("UNKOWN_ERROR_CODE");
                }


                result = string.Format("{1} {2}\r\n{0}", name, Localizer.LOC("ERROR_NUMBER"), errorNum);
            }
            catch
            {
                result = string.Format("{1} {2}\r\n{0}", Localizer.LOC("UNKOWN_ERROR_CODE"), Localizer.LOC("ERROR_NUMBER"), errorNum);
            }

            return result;
        }

        public static System.Windows.Media.Color GetWPF_Color(this System.Drawing.Color color)
        {
            // Copies alpha, red, green and blue one to one.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Any state other than the three mapped ones throws instead of picking a fallback.
        /// </summary>
        public static WindowState GetUI_WindowState(this CalMAN_Workflow.WindowState state)
        {
            switch (state)
            {
                case CalMAN_Workflow.WindowState.Maximized:
                    return WindowState.Maximized;
                case CalMAN_Workflow.WindowState.Minimized:
                    return WindowState.Minimized;
                case CalMAN_Workflow.WindowState.Normal:
                    return WindowState.Normal;
                default:
                    throw new Exception(string.Format("State {0} not accounted for", state.ToString()));
            }
        }

        public static System.Windows.Media.Imaging.BitmapSource BitmapSource(this System.Drawing.Bitmap image)
        {
            return GetBitmapSource(image);
        }

        /// <summary>
        /// Encodes the bitmap to bytes and decodes them as a WPF image.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetBitmapSource(Bitmap image)
        {
            byte[] data = ImageByteConverter.GetBytes(image);


            return GetBitmapSource(data);
        }

        /// <summary>
        /// Null or empty input gives null. Decoding runs synchronously on the application
        /// dispatcher through Invoke, so the image is created on the UI thread. With no current
        /// Application the lambda never runs and null is returned.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetBitmapSource(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0)
                return null;

           System.Windows.Media.Imaging.BitmapImage bitmapImage = null;
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData))
                {
                    ms.Position = 0;
                    bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    // OnLoad makes EndInit read all pixel data immediately, so disposing the
                    // MemoryStream when the using block ends leaves the image intact. Embedded
                    // colour profiles are ignored during decoding.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
                    bitmapImage.EndInit();
                }
            });
            return bitmapImage;
        }

        /// <summary>
        /// Maps the three listed GDI+ formats to the WPF formats with the same byte layout; any
        /// other format gives a default PixelFormat.
        /// </summary>
        private static PixelFormat ConvertPixelFormat(System.Drawing.Imaging.PixelFormat sourceFormat)
        {
            switch (sourceFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return PixelFormats.Bgr24;

                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return PixelFormats.Bgra32;

                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    return PixelFormats.Bgr32;
            }

            return new PixelFormat();
        }

        /// <summary>
        /// true maps to OK, false to Cancel and null to Ignore.
        /// </summary>
        public static System.Windows.Forms.DialogResult Convert_WPF_ShowDiaglog(bool? input)
        {
            if (input.HasValue)
            {
                if (input.Value)
                    return System.Windows.Forms.DialogResult.OK;
                else
                    return System.Windows.Forms.DialogResult.Cancel;
            }
            return System.Windows.Forms.DialogResult.Ignore;
        }

        /// <summary>
        /// Only Path and Source are copied; mode, converter and every other binding setting stay at
        /// their defaults.
        /// </summary>
        public static Binding GetBinding(this SeriesBindingInfo series)
        {
            Binding result = new Binding(series.DataBinding.Path)
            {
                Source = series.DataBinding.Source,
            };
            return result;
        }

        /// <summary>
        /// Only solid brushes are converted; every other brush type gives null.
        /// </summary>
        public static Brush GetBrush(CalMAN_Workflow.IBrushInfo brushInfo)
        {
            if (brushInfo.BrushType == CalMAN_Workflow.BrushTypes.Solid)
                return new SolidColorBrush((brushInfo as CalMAN_Workflow.SolidBrushInfo).Color.GetWPF_Color());
            return null;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when ExitFrame runs at priority dp, so all
        /// queued work of higher priority is processed first. The caller blocks until then.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoAllDrawEvents(Dispatcher uiDispatcher, DispatcherPriority dp)
        {
            var frame = new DispatcherFrame();
            uiDispatcher.BeginInvoke(dp, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Same aim at SystemIdle, the lowest priority: Invoke waits until the callback has run,
        /// which happens after all higher-priority work.
        /// </summary>
        public static void DoAllDrawEvents(Dispatcher uiDispatcher)
        {
            var frame = new DispatcherFrame();
            uiDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Clearing Continue makes PushFrame return once control comes back to that frame.
        /// </summary>
        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// Encodes the WPF image as BMP in memory, then copies it into a fresh Bitmap. The copy is
        /// needed because a GDI+ Bitmap built from a stream needs that stream for its whole life,
        /// and this stream is disposed on return.
        /// </summary>
        public static System.Drawing.Bitmap GetNativeImage(BitmapSource bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        public static void RecenterWindow(Window window)
        {
            //If the window is hidden or hasn't been opened, we don't center here
            if (window.RestoreBounds.IsEmpty)
            {
                return;
            }

            // Going to Manual, widening by 5 and returning to WidthAndHeight makes WPF measure
            // again and fit the window to its current content.
            window.SizeToContent = SizeToContent.Manual;
            window.Width = window.Width + 5;
            window.SizeToContent = SizeToContent.WidthAndHeight;

            // Without an owner the window is resized but keeps its position.
            var windowOwner = window.Owner;
            if (windowOwner != null)
            {
                // Dividing the spare space by 2.5 rather than 2 puts the window above and left of
                // true center. The result is offset from the owner's screen position. Example:
                // owner 1000 wide, window 500 gives left 200 past the owner's left edge.
                double left = windowOwner.Left + Math.Round((windowOwner.Width - window.Width) / 2.5, 0);
                double top = windowOwner.Top + Math.Round((windowOwner.Height - window.Height) / 2.5, 0);

                window.Left = left;
                window.Top = top;
            }
        }

        /// <summary>
        /// Returns working height for the screen where the window is open.
        /// </summary>
        public static double GetScreenWorkingAreaHeight(this Window window)
        {                      
            // The primary screen's work area, in WPF units, is the fallback result.
            double resultHeight = SystemParameters.WorkArea.Height;

            // Getting handle for the screen where our window inside   
            var currentScreen = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);            
            if (currentScreen != null)
            {                
                var currentScreenWorkngArea = currentScreen.WorkingArea;

                // getting source to convert H to physical form (for HiDPI display)
                var src = PresentationSource.FromVisual(window);
                if (src?.CompositionTarget?.TransformToDevice  != null)
                {
                     var transform = src.CompositionTarget.TransformToDevice;

                    if (transform.M22 > 0)
                    {
                        // Screen reports physical pixels, and dividing by the vertical DPI scale
                        // gives WPF units: 2160 pixels at M22 1.5 gives 1440. Without a
                        // presentation source the fallback stays.
                        resultHeight = currentScreenWorkngArea.Height / transform.M22;
                    }
                }
            }           

            return resultHeight;
        }

        /// <summary>
        /// Scales the value into the range 0.1 up to 1 and rounds it there. Example: 1234.5 with 2
        /// digits gives floor(log10)+1 = 4, scale 10000, 0.12345 rounded to 0.12, result 1200. Zero
        /// returns early because log10 of 0 is negative infinity. Math.Round sends midpoints to the
        /// even digit.
        /// </summary>
        public static double RoundToSignificantDigits(this double d, int digits)
        {
            if (d == 0)
                return 0;

            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
            return scale * Math.Round(d / scale, digits);
        }

        /// <summary>
        /// Depth-first search that returns the first element whose runtime type equals targetType
        /// exactly, so subclasses do not match, and whose Name equals ControlName. A null parent or
        /// no match gives null.
        /// </summary>
        public static T FindControl<T>(UIElement parent, Type targetType, string ControlName) where T : FrameworkElement
        {
            if (parent == null) return null;

            if (parent.GetType() == targetType && ((T)(object)parent).Name == ControlName)
            {
                return (T)(object)parent;
            }
            T result = null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                UIElement child = (UIElement)(VisualTreeHelper.GetChild(parent, i));

                if (FindControl<T>(child, targetType, ControlName) != null)
                {
                    result = FindControl<T>(child, targetType, ControlName);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lazy; the child count is read again on each step.
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateVisualChildren(this DependencyObject dependencyObject)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                yield return VisualTreeHelper.GetChild(dependencyObject, i);
            }
        }

        /// <summary>
        /// Yields the object itself first, then every visual descendant in depth-first pre-order.
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateVisualDescendents(this DependencyObject dependencyObject)
        {
            yield return dependencyObject;

            foreach (var child in EnumerateVisualChildren(dependencyObject))
            {
                foreach (var descendent in EnumerateVisualDescendents(child))
                {
                    yield return descendent;
                }
            }
        }

        /// <summary>
        /// Clears bindings on the object and every visual descendant; only the visual tree is
        /// walked.
        /// </summary>
        public static void ClearBindings(this DependencyObject dependencyObject)
        {
            foreach (var child in EnumerateVisualDescendents(dependencyObject))
            {
                BindingOperations.ClearAllBindings(child);
            }
        }

        /// <summary>
        /// Starts at the visual parent, so child itself is never returned even when it is a T.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }


            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }

            //use recursion to proceed with next level
            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Attempts to retrieve object from the clipboard
        /// </summary>
        /// <returns>Data object if retrieved, <c>null</c> otherwise</returns>
        public static System.Windows.DataObject GetClipboardObjectWithRetryAndPrompt()
        {
            Exception err = null;

            // Up to ten reads with a 10 ms pause after each failure, since another process can
            // hold the clipboard open; a success returns at once.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    err = null;
                    return (System.Windows.DataObject)Clipboard.GetDataObject();
                }
                catch (Exception e)
                {
                    err = e;
                    System.Threading.Thread.Sleep(10);
                }
            }

            // Reached only when all ten attempts failed: the last exception is logged and shown to
            // the user, and null is returned.
            var message = $"Failed to copy object from Clipboard.{Environment.NewLine}Error: {err?.Message}";

            if (err != null)
            {
                AppLogger.WriteExceptionMessage(err);
            }
            UI_IUserInteraction.ShowUserMessage(
                message, 
                string.Empty, 
                MessageBoxIcon.Error);
            return null;
        }


        /// <summary>
        /// Attempts data object to the clipboard
        /// </summary>
        public static bool SetClipboardObjectWithRetryAndPrompt(System.Windows.DataObject data)
        {
            Exception err = null;

            for (int i = 0; i < 10; i++)
            {
                try
                {
                    err = null;
                    // Passing true to SetDataObject keeps the data on the clipboard after this
                    // application exits. Uses the same ten tries as the getter and returns false
                    // after logging and showing the last error.
                    Clipboard.Clear();
                    Clipboard.SetDataObject(data, true);
                    return true;
                }
                catch (Exception e)
                {
                    err = e;
                    System.Threading.Thread.Sleep(10);
                }
            }

            var message = string.Format("Failed to copy object to Clipboard.{1}Error: {0}", err?.Message, Environment.NewLine);

            if (err != null)
            {
                AppLogger.WriteExceptionMessage(err);
            }
            UI_IUserInteraction.ShowUserMessage(
                message,
                string.Empty,
                System.Windows.Forms.MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// Gets localized value from String table with language support
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class StringLocalizerConverter : IValueConverter
    {
        /// <summary>
        /// Ignores the bound value and localizes the converter parameter as a key; with no
        /// parameter it returns an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string paramString = "";
            if (parameter != null)
            {
                paramString = Localizer.LOC(parameter.ToString());
            }
            return paramString;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns the fixed text error instead of a source value.
            return "error";
        }
    }

    /// <summary>
    /// Gets localized value for binding string
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringLocalizerBindingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string bindingValue = value.ToString();

            // Empty or whitespace-only text is passed through without a lookup.
            return string.IsNullOrWhiteSpace(bindingValue) ? bindingValue : Localizer.LOC(bindingValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return "error";
        }
    }

    /// <summary>
    /// Converts any object to a localized string (using ToString)
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToStringConverter : IValueConverter
    {
        /// <summary>
        /// A null value gives an empty string; any other value, enum or not, is looked up by its
        /// ToString text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            string paramString = "";
            if (value != null)
            {
                paramString = Localizer.LOC(value.ToString());
            }
            return paramString;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return "error";
        }
    }

    [ValueConversion(typeof(double), typeof(double))]
    public class WidthDivideConverter : IValueConverter
    {
        /// <summary>
        /// Divides the bound width by the parameter and subtracts a 10-unit margin, clamping at 0.
        /// For example, 300 with parameter 2 gives 140, and 15 with 2 gives 0. A NaN width, such as
        /// an Auto width, gives 0.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double newWidth = (double)value;
            double paramDiv = System.Convert.ToDouble(parameter);

            if (double.IsNaN(newWidth) || double.IsNaN(paramDiv))
            {
                return 0;
            }

            var final = (newWidth / paramDiv) - 10;
            return final > 0 ? final : 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return 0;
        }
    }

    [ValueConversion(typeof(double), typeof(double))]
    public class MultiplyParamConverter : IValueConverter
    {
        /// <summary>
        /// Multiplies the bound value by the parameter, so 20 with parameter 1.5 gives 30; NaN in
        /// either gives 0. The value must be a boxed double, or the cast throws.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double newHeight = (double)value;
            double paramDiv = System.Convert.ToDouble(parameter);

            if (double.IsNaN(newHeight) || double.IsNaN(paramDiv))
            {
                return 0;
            }

            return newHeight * paramDiv;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return 0;
        }
    }
}
