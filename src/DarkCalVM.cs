/*
 * Runs a dark calibration on a meter from the UI and shows the meter's picture. Calibrate picks
 * the meter response for the current scope and sends a dark-calibration command through the IO
 * manager asynchronously. NotCalibrating is false while the command runs and true again once its
 * callback fires, so bound controls can react. InitImage resolves the meter's image path against
 * the folder of the configured images XML.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Cal.CalIO;
using CalMAN_Workflow;
using System.IO;
using System;
using System.Windows;

namespace CalUI
{
    public class DarkCalVM : HardwareVMBase
    {
        /// <summary>
        /// Folder of the images XML, or empty when it could not be resolved; with an empty folder
        /// Path.Combine returns the meter image path unchanged, and new Uri then needs that path to
        /// be absolute.
        /// </summary>
        protected string imagesFolderPath;
        private bool _NotCalibrating = true;

        public DarkCalVM(ChildWindowBaseVM appContext) : base(appContext)
        {
            // Any exception while reading the configured path is caught, so construction still
            // succeeds with an empty folder.
            try
            {
                 FileInfo LoaderFileInfo = new FileInfo(appContext.TheConfigurationManager.LoaderFileInfo.ImagesXmlPath);
                 imagesFolderPath = LoaderFileInfo.DirectoryName;
            }
            catch
            {
                imagesFolderPath = "";
            }
        }

        /// <summary>
        /// Turns any property change into a change notice for InitImage, so a binding reads the
        /// getter again and gets a newly built bitmap.
        /// </summary>
        void HackForRootedImageUpdate(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChange("InitImage"); // A hack to make the adornment image update properly.
        }

        public BitmapImage InitImage
        {
            get
            {
                // A new bitmap is built on every read, and UriSource is assigned between BeginInit
                // and EndInit. For example, folder C:\imgs and image path m.png load
                // C:\imgs\m.png.
                var InitImage = new BitmapImage();
                InitImage.BeginInit();
                InitImage.UriSource = new Uri(Path.Combine(imagesFolderPath, this.HardwareTarget.MeterResponse.Meter.ImagePath));
                InitImage.EndInit();
                return InitImage;
            }
        }

        public bool NotCalibrating
        {
            get { return _NotCalibrating; }
            set
            {
                if (_NotCalibrating != value)
                {
                    _NotCalibrating = value;
                    OnPropertyChange("NotCalibrating");
                }
            }
        }

        /// <summary>
        /// Local scope takes the meter response from the child window's context manager; any other
        /// scope takes it from the current IO context, and only if that context is a CalContext.
        /// With no response the call does nothing and NotCalibrating stays true.
        /// </summary>
        public void Calibrate()
        {
            MeterCommand cmd = new MeterCommand(RunType.Meter, MeterCommandTypes.DarkCal);

            MeterHardwareResponse selectedresponse = null;

            if (this.contextscope == ContextScopes.Local)
            {
                selectedresponse = this.childWindowContext.TheContextManager.MeterResponse;
            }
            else
            {
                CalContext ctx = this.CurrentIOContext as CalContext;
                if (ctx != null)
                    selectedresponse = ctx.MeterResponse;
            }

            if (selectedresponse != null)
            {
                NotCalibrating = false;
                IIOHardwareAction action = new DoDarkCalCommand(selectedresponse);
                // The completion callback ignores its state argument and only restores
                // NotCalibrating.
                DirectHardwareCommand cs = new DirectHardwareCommand(action, state => CalibrationComplete(), null);
                IOManager.Instance.ExecuteAsyncCommand(cs);
            }
        }

        private void CalibrationComplete()
        {
            NotCalibrating = true;
        }
    }
}
