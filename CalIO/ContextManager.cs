/*
 * Connects meters, sources and displays and keeps the connected ones in three locked lists, plus
 * one current response of each kind. Each Add method builds a response, gets a driver from
 * DeviceDrivers and passes it to Open, which opens it, disposes it on failure or cancel, and sets
 * the response's status. If the driver opened, the method wraps it in a device object and adds the
 * response to its list. Remove disposes the driver, marks the response Disconnected and tells
 * every attached CalContext to Forget it. The IO wrappers count running operations and raise start
 * and end events, and changing a current response notifies the attached contexts through
 * ManagerChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Cal.CalIO
{
    /// <summary>
    /// Connects and disconnects meters, sources and displays through the drivers DeviceDrivers
    /// finds, holds the connected ones and the current one of each, and reports device IO.
    /// </summary>
    public partial class ContextManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Each list is locked on itself for every read and write; readers get array snapshots from
        /// the Connected…Responses properties, so they can enumerate without holding the lock.
        /// </summary>
        private readonly List<MeterHardwareResponse> meters = new List<MeterHardwareResponse>();
        private readonly List<SourceHardwareResponse> sources = new List<SourceHardwareResponse>();
        private readonly List<DisplayHardwareResponse> displays = new List<DisplayHardwareResponse>();
        /// <summary>
        /// Contexts registered by Attach and Detach; they receive ManagerChanged when a current
        /// response changes and Forget when a response is removed.
        /// </summary>
        private readonly List<CalContext> contexts = new List<CalContext>();
        private MeterHardwareResponse _MeterResponse;
        private SourceHardwareResponse _SourceResponse;
        private DisplayHardwareResponse _DisplayResponse;
        /// <summary>
        /// Count of IO wrappers running, changed only through Interlocked; nested or overlapping IO
        /// calls keep it above zero until the last one ends.
        /// </summary>
        private int ioInFlight;
        /// <summary>
        /// Volatile because a Cancel…Connect call may come from another thread while a connect
        /// runs; each Add method clears its flag when it starts, so a cancel made before that point
        /// does not carry over.
        /// </summary>
        private volatile bool meterConnectCancelled;
        private volatile bool sourceConnectCancelled;
        private volatile bool displayConnectCancelled;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<MeterIOEventArgs> StartMeterIO;
        public event EventHandler<MeterIOEventArgs> EndMeterIO;
        public event EventHandler<SourceIOEventArgs> StartSourceIO;
        public event EventHandler<SourceIOEventArgs> EndSourceIO;
        public event EventHandler StartDisplayIO;
        public event EventHandler EndDisplayIO;

        /// <summary>
        /// Setting goes through Set, which notifies listeners and attached contexts only when the
        /// reference actually changes.
        /// </summary>
        public MeterHardwareResponse MeterResponse
        {
            get { return _MeterResponse; }
            set { Set(ref _MeterResponse, value, "MeterResponse"); }
        }

        public SourceHardwareResponse SourceResponse
        {
            get { return _SourceResponse; }
            set { Set(ref _SourceResponse, value, "SourceResponse"); }
        }

        public DisplayHardwareResponse DisplayResponse
        {
            get { return _DisplayResponse; }
            set { Set(ref _DisplayResponse, value, "DisplayResponse"); }
        }

        public MeterHardwareResponse[] ConnectedMeterResponses { get { lock (meters) return meters.ToArray(); } }
        public SourceHardwareResponse[] ConnectedSourceResponses { get { lock (sources) return sources.ToArray(); } }
        public DisplayHardwareResponse[] ConnectedDisplayResponses { get { lock (displays) return displays.ToArray(); } }

        /// <summary>The folder of the meters' profile files ("&lt;serial&gt;f.xml"); null for none.</summary>
        public string ProfilesDirPath { get; set; }

        /// <summary>True while any device IO is running.</summary>
        public bool HardwareInIO { get { return ioInFlight > 0; } }

        /// <summary>A new IO context with these options, following this manager's hardware.</summary>
        public CalContext GetNewContext(IOptions options)
        {
            return new CalContext(this, options);
        }

        /// <summary>
        /// Connects a meter, or returns the connected response of the same unit. The response is
        /// kept, Connected or UNRESPONSIVE, until RemoveMeter; null when the connect was cancelled.
        /// A meter connected while none is current becomes current.
        /// </summary>
        public MeterHardwareResponse AddMeter(MeterInitObject init)
        {
            // Only a Connected response of the same type and serial is reused; an UNRESPONSIVE
            // entry for that unit does not match, so a retry adds another response.
            MeterHardwareResponse existing = ConnectedMeterResponses.FirstOrDefault(m => m.Status == HardwareConnectionStatus.Connected
                && m.XMLInit.MeterTypeID == init.MeterTypeID && m.XMLInit.MeterSerial == init.MeterSerial);
            if (existing != null)
                return existing;
            meterConnectCancelled = false;
            var response = new MeterHardwareResponse(init);
            // A null driver from Create is handled by Open, which marks the response UNRESPONSIVE;
            // on cancel Open disposes the driver, and the check below drops the response without
            // listing it.
            IMeterDriver driver = Open(DeviceDrivers.Create<IMeterDriver>(init.MeterTypeID), d => d.Open(init), response, () => meterConnectCancelled);
            if (meterConnectCancelled)
                return null;
            // An unresponsive response is still listed, with Meter left null, so callers must
            // check Status or Meter.
            if (driver != null)
                response.Meter = new CalMeter(this, response, driver);
            Add(meters, response, "ConnectedMeterResponses");
            // Only a meter whose driver opened can become current automatically.
            if (MeterResponse == null && driver != null)
                MeterResponse = response;
            return response;
        }

        /// <summary>Connects every meter attached over USB that is not connected yet; returns all connected meters.</summary>
        public MeterHardwareResponse[] GetMetersUSB()
        {
            meterConnectCancelled = false;
            // USB meters are the types with SerialMask 0 that use no IP address; a throwaway
            // driver is created only to list serials and is disposed at once.
            foreach (MeterDeviceInfo info in DeviceDrivers.SupportedMeters.Values.Where(d => d.SerialMask == 0 && !d.UsesIPAddress))
            {
                string[] serials;
                using (IMeterDriver finder = DeviceDrivers.Create<IMeterDriver>(info.Value))
                    serials = finder.FindUSB();
                // The cancel flag is checked before each serial; once it is set, the remaining
                // serials are skipped, although FindUSB still runs for each remaining type.
                foreach (string serial in serials.TakeWhile(s => !meterConnectCancelled))
                    AddMeter(new MeterInitObject(info.Value, serial, info));
            }
            return ConnectedMeterResponses;
        }

        /// <summary>Looks for serial meters whose mask bits are in the mask, on the port or, for port 0, on every port.</summary>
        public MeterHardwareResponse[] GetMetersSerial(int mask, int port)
        {
            // Port names are mapped through ConfigurationManager.PortNumber, and results of 0 or
            // less are dropped.
            int[] ports = port != 0 ? new[] { port } : SerialPort.GetPortNames().Select(ConfigurationManager.PortNumber).Where(n => n > 0).ToArray();
            // Each port becomes an action that sets CommPort on a new init object, so every
            // matching meter type is tried on every port.
            return SearchMeters(mask, d => !d.UsesIPAddress, ports.Select(p => (Action<MeterInitObject>)(init => init.CommPort = p)));
        }

        /// <summary>Looks for network meters whose mask bits are in the mask, at the address.</summary>
        public MeterHardwareResponse[] GetMetersIpAddress(int mask, string ipAddress)
        {
            return SearchMeters(mask, d => d.UsesIPAddress, new Action<MeterInitObject>[] { init => init.IpAddress = ipAddress });
        }

        public void RemoveMeter(MeterHardwareResponse response)
        {
            // Remove returns false when the response is not listed, and then the current meter is
            // left alone; when the current meter is removed, the last one still connected becomes
            // current, or null when none remains.
            if (Remove(meters, response, "ConnectedMeterResponses", response != null && response.Meter != null ? response.Meter.Driver : null) && MeterResponse == response)
                MeterResponse = ConnectedMeterResponses.LastOrDefault();
        }

        /// <summary>Stops the meter search or connect in progress.</summary>
        public void CancelMeterConnect()
        {
            // Open checks this flag after the driver's open call returns, and the search loops
            // check it before each attempt; an open already in progress runs to its end.
            meterConnectCancelled = true;
        }

        /// <summary>Connects a source. The response is kept until RemoveSource; null when the connect was cancelled.</summary>
        public SourceHardwareResponse AddSource(SourceInitObject init)
        {
            // Unlike AddMeter, nothing here looks for an existing response (FindSource does that),
            // and a new source never becomes current automatically.
            sourceConnectCancelled = false;
            var response = new SourceHardwareResponse(init);
            ISourceDriver driver = Open(DeviceDrivers.Create<ISourceDriver>(init.SourceInfo.Value), d => d.Open(init), response, () => sourceConnectCancelled);
            if (sourceConnectCancelled)
                return null;
            if (driver != null)
                response.Source = new CalPatternSource(this, response, driver);
            Add(sources, response, "ConnectedSourceResponses");
            return response;
        }

        /// <summary>The connected response of the source type the init object names, or null.</summary>
        public SourceHardwareResponse FindSource(SourceInitObject init)
        {
            // The match is by SourceKey alone, whatever the Status, so an UNRESPONSIVE entry can
            // be returned.
            return ConnectedSourceResponses.FirstOrDefault(s => s.XMLInit.SourceKey == init.SourceKey);
        }

        public void RemoveSource(SourceHardwareResponse response)
        {
            if (Remove(sources, response, "ConnectedSourceResponses", response != null && response.Source != null ? response.Source.Driver : null) && SourceResponse == response)
                SourceResponse = ConnectedSourceResponses.LastOrDefault();
        }

        /// <summary>Stops the source connect in progress.</summary>
        public void CancelSourceConnect()
        {
            sourceConnectCancelled = true;
        }

        /// <summary>Connects a display. The response is kept until RemoveDisplay; null when the connect was cancelled.</summary>
        public DisplayHardwareResponse AddDisplay(DisplayInitObject init)
        {
            displayConnectCancelled = false;
            var response = new DisplayHardwareResponse(init);
            IDisplayDriver driver = Open(DeviceDrivers.Create<IDisplayDriver>(init.DisplayInfo.Value), d => d.Open(init), response, () => displayConnectCancelled);
            if (displayConnectCancelled)
                return null;
            if (driver != null)
                response.Display = new CalDisplay(this, response, driver);
            Add(displays, response, "ConnectedDisplayResponses");
            return response;
        }

        /// <summary>The connected response of the display type the init object names, or null.</summary>
        public DisplayHardwareResponse FindDisplay(DisplayInitObject init)
        {
            return ConnectedDisplayResponses.FirstOrDefault(d => d.XMLInit.DisplayKey == init.DisplayKey);
        }

        public void RemoveDisplay(DisplayHardwareResponse response)
        {
            if (Remove(displays, response, "ConnectedDisplayResponses", response != null && response.Display != null ? response.Display.Driver : null) && DisplayResponse == response)
                DisplayResponse = ConnectedDisplayResponses.LastOrDefault();
        }

        /// <summary>Stops the display connect in progress.</summary>
        public void CancelDisplayConnect()
        {
            displayConnectCancelled = true;
        }

        /// <summary>
        /// BeginIO runs before the start event, and the end event and EndIO run in finally, so the
        /// counter and the events stay balanced when the action throws; the exception still
        /// propagates.
        /// </summary>
        internal void MeterIO(MeterHardwareResponse response, Action action)
        {
            var args = new MeterIOEventArgs(response);
            BeginIO();
            StartMeterIO?.Invoke(this, args);
            try
            {
                action();
            }
            finally
            {
                EndMeterIO?.Invoke(this, args);
                EndIO();
            }
        }

        internal void SourceIO(SourceHardwareResponse response, Action action)
        {
            var args = new SourceIOEventArgs(response);
            BeginIO();
            StartSourceIO?.Invoke(this, args);
            try
            {
                action();
            }
            finally
            {
                EndSourceIO?.Invoke(this, args);
                EndIO();
            }
        }

        internal void DisplayIO(Action action)
        {
            BeginIO();
            StartDisplayIO?.Invoke(this, EventArgs.Empty);
            try
            {
                action();
            }
            finally
            {
                EndDisplayIO?.Invoke(this, EventArgs.Empty);
                EndIO();
            }
        }

        internal void Attach(CalContext context)
        {
            lock (contexts)
                contexts.Add(context);
        }

        internal void Detach(CalContext context)
        {
            lock (contexts)
                contexts.Remove(context);
        }

        /// <summary>
        /// Opens the driver, setting the response's status: Connected, or UNRESPONSIVE when there is
        /// no driver or the device does not answer. Returns the open driver, or null.
        /// </summary>
        private static T Open<T>(T driver, Func<T, bool> open, ContextHardwareResponse response, Func<bool> cancelled) where T : class, IDisposable
        {
            // If open throws, opened stays false: the finally block disposes the driver and the
            // exception propagates before any status is set.
            bool opened = false;
            try
            {
                opened = driver != null && open(driver);
            }
            finally
            {
                // A driver that opened but was cancelled meanwhile is also disposed, so its
                // response ends UNRESPONSIVE.
                if (!opened || cancelled())
                {
                    if (driver != null)
                        driver.Dispose();
                    driver = null;
                }
            }
            // Example: Create returns null, opened stays false, driver stays null, so the status
            // is UNRESPONSIVE and null is returned.
            response.Status = driver != null ? HardwareConnectionStatus.Connected : HardwareConnectionStatus.UNRESPONSIVE;
            return driver;
        }

        private MeterHardwareResponse[] SearchMeters(int mask, Func<MeterDeviceInfo, bool> kind, IEnumerable<Action<MeterInitObject>> addresses)
        {
            meterConnectCancelled = false;
            // A type matches when its SerialMask shares a bit with the mask, e.g. mask 6 and
            // SerialMask 4; a mask of 0 matches no type.
            foreach (MeterDeviceInfo info in DeviceDrivers.SupportedMeters.Values.Where(d => (d.SerialMask & mask) != 0 && kind(d)))
            {
                foreach (Action<MeterInitObject> address in addresses)
                {
                    // This only leaves the address loop; for each remaining type the outer loop
                    // breaks again at once.
                    if (meterConnectCancelled)
                        break;
                    // The serial starts empty and the address action fills in the port or IP
                    // address.
                    var init = new MeterInitObject(info.Value, "", info);
                    address(init);
                    MeterHardwareResponse response = AddMeter(init);
                    // A response that did not reach Connected is removed at once, so a search
                    // leaves only working meters listed.
                    if (response != null && response.Status != HardwareConnectionStatus.Connected)
                        RemoveMeter(response);
                }
            }
            return ConnectedMeterResponses;
        }

        private void Add<T>(List<T> list, T response, string propertyName)
        {
            lock (list)
                list.Add(response);
            // The notification is raised after the lock is released, so handlers run without
            // holding it.
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Order: dispose the driver, mark the response Disconnected, make each context Forget it,
        /// then notify. A response that is not listed is left untouched.
        /// </summary>
        private bool Remove<T>(List<T> list, T response, string propertyName, IDisposable driver) where T : ContextHardwareResponse
        {
            bool removed;
            lock (list)
                removed = list.Remove(response);
            if (!removed)
                return false;
            if (driver != null)
                driver.Dispose();
            response.Status = HardwareConnectionStatus.Disconnected;
            foreach (CalContext context in Contexts())
                context.Forget(response);
            OnPropertyChanged(propertyName);
            return true;
        }

        private CalContext[] Contexts()
        {
            // A snapshot, so Forget and ManagerChanged run outside the lock and contexts may
            // Attach or Detach during them.
            lock (contexts)
                return contexts.ToArray();
        }

        private void BeginIO()
        {
            // Only the 0→1 and 1→0 transitions raise HardwareInIO; two overlapping IO calls give
            // one change to true and one back to false.
            if (Interlocked.Increment(ref ioInFlight) == 1)
                OnPropertyChanged("HardwareInIO");
        }

        private void EndIO()
        {
            if (Interlocked.Decrement(ref ioInFlight) == 0)
                OnPropertyChanged("HardwareInIO");
        }

        private void Set<T>(ref T field, T value, string propertyName) where T : class
        {
            // With T constrained to class, != compares references, so a different but equal object
            // still counts as a change.
            if (field != value)
            {
                field = value;
                OnPropertyChanged(propertyName);
                foreach (CalContext context in Contexts())
                    context.ManagerChanged(propertyName);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
