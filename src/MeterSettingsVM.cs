/*
 * Backs a settings panel for the meter in HardwareTarget, scoped to its own child window. It can
 * remove that meter, and it can fetch a per-meter profile file named after the meter serial plus
 * "f.xml" from a configured connection. A background worker downloads the file to a temporary name
 * in the user's profiles folder, replaces the real file with it, removes the meter and runs USB
 * detection again. The completion handler then points HardwareTarget at the newly detected meter
 * with the same serial. IsCheckingForProfiles stays true from the start of the worker until its
 * completion handler runs.
 */
using System.Linq;
using System.Net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public class MeterSettingsVM : HardwareVMBase
    {
        private bool _IsCheckingForProfile;
        private string meterMessage = "";
        /// <summary>
        /// Runs DoSearchForCalTables off the UI thread; its handlers are hooked in the constructor
        /// and unhooked in Dispose.
        /// </summary>
        private BackgroundWorker findEnhancedProfileWorker = new BackgroundWorker();
        /// <summary>
        /// Button choices for the meter: label plus button number, 0 for disabled, then 4 through
        /// 10.
        /// </summary>
        private readonly MeterButtonOption[] _MeterButtonOptions = new MeterButtonOption[]{
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_DISABLED"), 0),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F4"), 4),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F5"), 5),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F6"), 6),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F7"), 7),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F8"), 8),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F9"), 9),
            new MeterButtonOption(Localizer.LOC("METER_BUTTON_F10"), 10),
       };

        public MeterSettingsVM(ChildWindowBaseVM childWindowContext) : base(childWindowContext)
        {
            // Local scope makes the base class use this child window's context rather than the
            // shared IO context.
            this.contextscope = ContextScopes.Local;
            findEnhancedProfileWorker.DoWork += DoSearchForCalTables;
            findEnhancedProfileWorker.RunWorkerCompleted += FindeEnhancedCompleted;
        }

        public Cal.CalIO.ContextManager TheContextManager
        {
            get { return this.childWindowContext.TheContextManager; }
        }






        public string MeterMessage
        {
            get
            {
                return meterMessage;
            }
        }

        public bool IsCheckingForProfiles
        {
            get
            {
                return this._IsCheckingForProfile;
            }
            set
            {
                // Notifies only on an actual change; set true just before the worker starts and
                // false in its completion handler.
                if (value != this._IsCheckingForProfile)
                {
                    this._IsCheckingForProfile = value;
                    this.OnPropertyChange("IsCheckingForProfiles");
                }
            }
        }


        public void RemoverCurrentMeter()
        {
            MeterHardwareResponse meterResponse = this.HardwareTarget.MeterResponse;
            // The removal goes through the child window's context manager, the same one the
            // profile search later searches for re-detected meters.
            this.childWindowContext.TheContextManager.RemoveMeter(this.HardwareTarget.MeterResponse);
        }

        public void SearchForCalTable()
        {
            // A request made while the worker is busy is ignored, so only one download runs at a
            // time.
            if (!findEnhancedProfileWorker.IsBusy)
            {
                IsCheckingForProfiles = true;
                findEnhancedProfileWorker.RunWorkerAsync();
            }
        }

        private void DoSearchForCalTables(object sender, DoWorkEventArgs e)
        {
            Connection con = null;
            // Without a matching connection the method returns before setting e.Result, which
            // stays null, so the completion handler only clears the busy flag.
            if (childWindowContext.TheAppContext.Connections.Keys.Contains(ConnectionTypes.Argyll.ToString()))
            {
                con = childWindowContext.TheAppContext.Connections[ConnectionTypes.Argyll.ToString()];
            }
            if (con == null)
            {
                return;
            }

            // The serial and "f.xml" are appended straight to the connection URI, so the URI must
            // end with its own separator. Example: URI base/ and serial S1 give base/S1f.xml.
            string url = con.URI + this.HardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml";
            //download file to CalMAN Data
            FileInfo tempFile = new FileInfo(Path.Combine(this.childWindowContext.TheConfigurationManager.UsersFileInfo.ProfilesDirPath,
                "temp_" + this.HardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml"));
            FileInfo newFile = new FileInfo(Path.Combine(this.childWindowContext.TheConfigurationManager.UsersFileInfo.ProfilesDirPath,
                this.HardwareTarget.MeterResponse.Meter.MeterSerial + "f.xml"));
            // The download goes to the temporary file first, so a failed download leaves the
            // existing profile in place.
            bool downloaded = false;
            using (var wb = new WebClient())
            {
                try
                {
                    if (tempFile.Exists)
                    {
                        tempFile.Delete();
                    }
                    wb.DownloadFile(url, tempFile.FullName);
                    downloaded = true;
                }
                catch (WebException)
                {
                    downloaded = false;
                }
            }

            if (downloaded)
            {
                if (newFile.Exists)
                {
                    newFile.Delete();
                }
                // CopyTo overwrites any file at the destination; the temporary file is deleted
                // once the copy is made.
                tempFile.CopyTo(newFile.FullName, true);
                tempFile.Delete();
                MeterHardwareResponse oldResponse = HardwareTarget.MeterResponse;
                // The serial is returned as the result because the old response is removed next,
                // and the completion handler needs the serial to find the re-detected meter.
                e.Result = oldResponse.Meter.MeterSerial;
                this.childWindowContext.TheContextManager.RemoveMeter(oldResponse);
                this.childWindowContext.TheContextManager.GetMetersUSB();
                return;
            }
            e.Result = null;
        }

        private void FindeEnhancedCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first, so the busy state ends even when the worker failed or found nothing.
            IsCheckingForProfiles = false;
            string meterSerial = "";
            if (e.Error == null && e.Result != null)
            {
                meterSerial = e.Result.ToString();
                if (!String.IsNullOrEmpty(meterSerial))
                {
                    // find the new instance
                    MeterHardwareResponse newResponse = null;
                    // Takes the first connected response whose serial matches; if none matches,
                    // HardwareTarget keeps pointing at the removed response.
                    newResponse = this.childWindowContext.TheContextManager.ConnectedMeterResponses.FirstOrDefault(MeterHardwareResponse => MeterHardwareResponse.Meter.MeterSerial == meterSerial);
                    if (newResponse != null)
                    {
                        this.HardwareTarget.MeterResponse = newResponse;
                    }
                }
            }
        }

        public MeterButtonOption[] MeterButtonOptions
        {
            get { return _MeterButtonOptions; }
        }

        /// <summary>
        /// The worker handlers are unhooked and the worker disposed only when disposing; the base
        /// class is then disposed and the flag set, so a second call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    findEnhancedProfileWorker.DoWork -= DoSearchForCalTables;
                    findEnhancedProfileWorker.RunWorkerCompleted -= FindeEnhancedCompleted;
                    findEnhancedProfileWorker.Dispose();
                }
                base.Dispose(disposing);
                this.disposedValue = true;
            }
        }
    }
}
