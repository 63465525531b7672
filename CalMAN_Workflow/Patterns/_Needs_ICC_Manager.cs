using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Finds the colour profiles patterns are converted between (the pattern area's need of the
    /// ICC area's type).
    /// </summary>
    public class ICC_Manager
    {
        /// <summary>
        /// The profile of the monitor the window is on, and the sRGB profile patterns are encoded
        /// in; null for one that can't be found.
        /// </summary>
        public void GetICCs(Window window, IOptions options, double minY, double maxY, out Uri deviceICC, out Uri sourceICC)
        {
            deviceICC = null;
            IntPtr dc = GetDC(new WindowInteropHelper(window).Handle);
            uint size = 260;
            var path = new StringBuilder((int)size);
            if (GetICMProfile(dc, ref size, path))
                deviceICC = new Uri(path.ToString());
            ReleaseDC(new WindowInteropHelper(window).Handle, dc);
            size = 260;
            path = new StringBuilder((int)size);
            string srgb = GetColorDirectory(null, path, ref size) ? Path.Combine(path.ToString(), "sRGB Color Space Profile.icm") : null;
            sourceICC = srgb != null && File.Exists(srgb) ? new Uri(srgb) : null;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr dc);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetICMProfile(IntPtr dc, ref uint size, StringBuilder fileName);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetColorDirectory(string machine, StringBuilder path, ref uint size);
    }
}
