/*
 * Backs the meter settings view: it exposes the context manager, a fixed list of meter button
 * choices and a flag for an ongoing profile search. SearchForCalTable runs a BackgroundWorker that
 * downloads a profile file, named from the current meter's serial, through the configured meter
 * connection into the user's profiles folder, then removes that meter from the context manager and
 * calls GetMetersUSB. The completion handler clears the busy flag and, when the worker returned a
 * serial, points the inherited hardwareTarget at the connected meter response with that serial.
 * Disposing releases the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Net;
using System.IO;

using CalMAN_Workflow;
using Cal.CalIO;
using CalAppPlatform;
using System.Net.NetworkInformation;


namespace CalUI
{
    /// <summary>
    /// Provides functionality for performing prelim activities such as connect to hardware, etc.
    /// </summary>
    public class UI_MeterSettingsVM : UI_HardwareVMBase, IDisposable
    {
        private String meterMessage = "";
        /// <summary>
        /// Its handlers are attached once in the constructor; the worker hands the meter serial to
        /// the completion handler through e.Result.
        /// </summary>
        private BackgroundWorker findEnhancedProfileWorker = new BackgroundWorker();

        public UI_MeterSettingsVM(CalAppContext appContext)
            : base(appContext)
        {
            findEnhancedProfileWorker.DoWork += DoSearchForCalTables;
            findEnhancedProfileWorker.RunWorkerCompleted += FindeEnhancedCompleted;
        }

        public ContextManager TheContextManager
        {
            get { return MainAppContext.TheContextManager; }
        }

        public String MeterMessage
        {
            get { return meterMessage; }
        }

        /// <summary>
        /// Value 0 pairs with the disabled entry; each other entry's Value matches the F number in
        /// its label key.
        /// </summary>
        private MeterButtonOption[] _MeterButtonOptions = new MeterButtonOption[]{new MeterButtonOption(Localizer.LOC("METER_BUTTON_DISABLED"),0), 
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F4"), 4), 
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F5"), 5),
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F6"), 6),
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F7"), 7),
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F8"), 8),
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F9"), 9),
                                                                                  new MeterButtonOption(Localizer.LOC("METER_BUTTON_F10"), 10)
                                                                                   }
                                                                                   ;

        public MeterButtonOption[] MeterButtonOptions { get { return _MeterButtonOptions; } }

        private bool _IsCheckingForProfile;

        /// <summary>
        /// Raised only on an actual change; set true before the worker starts and false in its
        /// completion handler, whatever the outcome.
        /// </summary>
        public bool IsCheckingForProfiles
        {
            get { return _IsCheckingForProfile; }
            set 
            {
                if (value != _IsCheckingForProfile)
                {
                    _IsCheckingForProfile = value;
                    OnPropertyChanged("IsCheckingForProfiles");
                } 
            }
        }

        public void RemoverCurrentMeter()
        {
            MeterHardwareResponse response = hardwareTarget.MeterResponse;
            MainAppContext.TheContextManager.RemoveMeter(response);
        }

        /// <summary>
        /// A call while a search is running is ignored rather than queued, and the flag is left as
        /// it is.
        /// </summary>
        public void SearchForCalTable()
        {
            if (!findEnhancedProfileWorker.IsBusy)
            {
                IsCheckingForProfiles = true;
                findEnhancedProfileWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the worker thread. Without a meter connection it returns with e.Result unset, so
        /// the completion handler only clears the flag.
        /// </summary>
        private void DoSearchForCalTables(object sender, DoWorkEventArgs e)
        {
            Connection conn = null;

            if (MainAppContext.Connections.Keys.Contains(ConnectionTypes.Meter.ToString()))
                conn = MainAppContext.Connections[ConnectionTypes.Meter.ToString()];

            if (conn == null)
                return;

            // The URI and serial are joined directly, so conn.URI must already end with its
            // separator; serial 123 requests conn.URI followed by 123f.xml.
            String requestURI = conn.URI + hardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml";

            // Downloading under a temp name means an existing profile at the final path is
            // replaced only after a complete download.
            String tempDownloadLocation = Path.Combine(MainAppContext.ConfigManager.UsersFileInfo.ProfilesDirPath, "temp_" + hardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml");
            String finalDownloadlocation = Path.Combine(MainAppContext.ConfigManager.UsersFileInfo.ProfilesDirPath, hardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml");

            WebClient webClient = new WebClient();
            
            bool wasSuccessful = false;

            // Only WebException counts as a miss; any other exception leaves DoWork and reaches
            // the completion handler as e.Error.
            try
            {
                webClient.DownloadFile(requestURI, tempDownloadLocation);
                wasSuccessful = true;
            }
            catch (WebException)
            {
                wasSuccessful = false;
            }

            if (wasSuccessful)
            {
                FileInfo file = new FileInfo(tempDownloadLocation);

                file.CopyTo(finalDownloadlocation, true);
                file.Delete();

                // The old response is removed before GetMetersUSB runs, so the serial, not that
                // response object, is passed on for the completion handler to look the meter up
                // again.
                MeterHardwareResponse response = hardwareTarget.MeterResponse;
                e.Result = response.Meter.MeterSerial;
                MainAppContext.TheContextManager.RemoveMeter(response);
                MainAppContext.TheContextManager.GetMetersUSB();
            }
            else
                e.Result = null;
        }

        /// <summary>
        /// Clears the busy flag first, so it resets after errors and misses too. If no connected
        /// response carries the serial, hardwareTarget keeps its previous meter.
        /// </summary>
        private void FindeEnhancedCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsCheckingForProfiles = false;
            String meterSerial = "";

            if (e.Error == null && e.Result != null)
            {
                meterSerial = e.Result.ToString();

                if (!String.IsNullOrEmpty(meterSerial))
                {
                    MeterHardwareResponse response = null;
                    response = MainAppContext.TheContextManager.ConnectedMeterResponses.FirstOrDefault(MeterHardwareResponse => MeterHardwareResponse.Meter.MeterSerial == meterSerial);

                    if (response != null)
                    {
                        hardwareTarget.MeterResponse = response;
                    }
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The worker is disposed only on the Dispose() path; the finalizer path just marks the
        /// object disposed, and later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    findEnhancedProfileWorker.Dispose();
                }

                disposedValue = true;
            }
        }

        ~UI_MeterSettingsVM()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }

    /// <summary>
    /// Fixed label/value pair for the meter button choices; both are set only by the constructor.
    /// </summary>
    public class MeterButtonOption
    {
        private String _DisplayName;

        public String DisplayName
        {
            get { return _DisplayName; }
        }

        private int _Value;

        public int Value
        {
            get { return _Value; }
        }

        public MeterButtonOption(String Name, int Val)
        {
            _DisplayName = Name;
            _Value = Val;
        }
    }
}
