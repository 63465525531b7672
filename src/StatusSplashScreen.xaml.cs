/*
 * Startup splash window. The constructor loads languages, the localizer and the brand XML, then
 * applies the brand's canvas size, error-handler names, background image and text styling. When
 * the window loads, a BackgroundWorker runs InitApplication, which updates Status and marshals the
 * creation of the bootstrapper and of Window1VM onto the UI thread. InitApplicationCompleted, back
 * on the UI thread, treats a null MainWindowVM as failure. Otherwise it builds Window1, reconnects
 * the saved meters, source and display, registers the main UI, sets Success and closes. Callers
 * read Success and mainWindow once the splash has closed.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using Cal.CalIO;
using CalMAN_Workflow;
using CalAppPlatform;
using CalBinding;
using System.ComponentModel;
using CalWinCOM;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for StatusSplashScreen.xaml
    /// </summary>
    public partial class StatusSplashScreen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Milliseconds to pause on the UI thread after a creation error, so the error status can
        /// be seen before the window closes.
        /// </summary>
        protected const int SplashScreenErrorSleep = 2000;

        /// <summary>
        /// Assigned inside a dispatcher call in InitApplication; a null value after the worker
        /// finishes means creation failed.
        /// </summary>
        public Window1VM MainWindowVM { get; private set; }
        public Window1 mainWindow { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set to true only at the end of InitApplicationCompleted, just before the window closes.
        /// </summary>
        public bool Success = false;
        public Version CurrentAppVer { get; protected set; }

        public CalAppPlatform.ILoaderPaths LoaderPaths { get; private set; }

        private string _Status = "Loading...";
        /// <summary>
        /// Starts as the enum default, Visibility.Visible, until the brand setting overrides it.
        /// </summary>
        private Visibility _ShowText;
        private SolidColorBrush _TextColor = new SolidColorBrush(Colors.White);


        public StatusSplashScreen()
        {
            InitializeComponent();

            this.CurrentAppVer = Assembly.GetExecutingAssembly().GetName().Version;

            // The relative name is resolved against the current directory.
            LoaderPaths = new Cal.CalIO.LoaderInfo("Loader.ccfx");

            // Language sets must load before the localizer is created from them, and every LOC
            // call depends on both.
            Cal.CalIO.LanguageManager.LoadLanguageSets(LoaderPaths);

            CalAppPlatform.Localizer.LocalizerObj = Cal.CalIO.LanguageSetLocalizer.GetLocalizer() as ILocalizer;

            var rd = Application.Current.Resources;

            //Load Brand
            FileInfo brandInfo = new FileInfo(@"Config\BrandInfo.ccfx");
            XmlDocument xDoc;
            try
            {
                // A brand file that is missing or malformed is shown to the user, then rethrown
                // wrapped, which stops the window from being built.
                xDoc = new XmlDocument();
                xDoc.Load(brandInfo.FullName);
            }
            catch (Exception e)
            {
                // {1} is the path, {0} a line break and {2} the exception message.
                var errorString = string.Format("Could not load file: {1}{0}Error: {2}", Environment.NewLine, brandInfo.FullName, e.Message);
                UI_IUserInteraction.GetUserResponse(errorString, "Failed to load", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new Exception(errorString, e);
            }
            
            // The navigator is evaluated below with XPath to read the splash text settings.
            Util.navBrandInfo = xDoc.CreateNavigator();
            CalAppContext.BrandInfo = xDoc;

            // Convert.ToInt32 throws on a non-numeric value, and nothing here catches it.
            WorkflowBase.DefaultCanvasWidth = Convert.ToInt32(Util.GetBrandKey("CanvasWidth"));
            WorkflowBase.DefaultCanvasHeight = Convert.ToInt32(Util.GetBrandKey("CanvasHeight"));

            UI_Provider.Provider = new WPF_UI_Provider();

            DllErrorHandler.ApplicationName = Util.GetBrandKey("ApplicationName");
            DllErrorHandler.ProductKey = Util.GetBrandKey("ProductKey");

            // Binding to itself lets the XAML read Status, ShowText and TextColor.
            this.DataContext = this;

            BackgroundImage.Source = new BitmapImage(new Uri(Util.GetBrandImage("SplashScreen"), UriKind.RelativeOrAbsolute));

            try
            {
                bool show;

                // A missing attribute evaluates to "", TryParse fails, and ShowText keeps its
                // current value.
                if (bool.TryParse((string)Util.navBrandInfo.Evaluate("string(//Config/@TextOnSplash)"), out show))
                    this.ShowText = show ? Visibility.Visible : Visibility.Hidden;

                // An invalid color string throws, and the catch keeps the white default.
                Color colr = (Color)ColorConverter.ConvertFromString((string)Util.navBrandInfo.Evaluate("string(//Colors/@SplashScreenTextColor)"));

                this.TextColor = new SolidColorBrush(colr);
            }
            catch
            {
                //defaults are fine
            }
        }

        /// <summary>
        /// After notifying, calls Util.DoAllDrawEvents with this window's dispatcher, so the new
        /// text can be drawn during long startup steps.
        /// </summary>
        public string Status 
        { 
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    NotifyPropertyChanged("Status");
                    Util.DoAllDrawEvents(this.Dispatcher);
                }
            }
            get
            {
                return _Status;
            }
        }

        public Visibility ShowText
        {
            set
            {
                if (_ShowText != value)
                {
                    _ShowText = value;
                    NotifyPropertyChanged("ShowText");
                }
            }
            get
            {
                return _ShowText;
            }
        }

        public SolidColorBrush TextColor
        {
            set
            {
                if (_TextColor != value)
                {
                    _TextColor = value;
                    NotifyPropertyChanged("TextColor");
                }
            }
            get
            {
                return _TextColor;
            }
        }

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Runs initialization on a worker thread, so the UI thread is free to repaint the splash
        /// between steps.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // move off the UI thread so the splash screen is responsive 
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(InitApplication);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InitApplicationCompleted);

            var d = new DispatcherSynchronizationContext();
            backgroundWorker.RunWorkerAsync(d);
        }

        /// <summary>
        /// Runs on the worker thread. Work that touches WPF objects or the application dispatcher
        /// is pushed onto the UI thread with Dispatcher.Invoke, which blocks until that work is
        /// done.
        /// </summary>
        private void InitApplication(object sender, DoWorkEventArgs e)
        {
            try
            {
                Status = Localizer.LOC("INIT_LOADER");

                Bootstrapper calLoader = null;
                // The lambda writes to the captured calLoader, which is read after Invoke returns.
                Dispatcher.Invoke((Action)(() =>
                {
                    calLoader = CreateLoader();
                }));

                Status = Localizer.LOC("INIT_IOENGINE");

                PerformanceCounters.AppContextCreate.Start();
                // On failure this logs the error, tells the user and shows the error status. It
                // then sleeps on the UI thread, closes the window and rethrows. The rethrow leaves
                // Invoke and reaches the outer catch.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        MainWindowVM = new Window1VM(calLoader as Bootstrapper);
                    }
                    catch (Exception ex)
                    {
                        AppLogger.WriteExceptionMessage(ex);

                        UI_IUserInteraction.GetUserResponse("Error creating application:" + Environment.NewLine + ex.Message,
                            "Failed to load",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);

                        Status = Localizer.LOC("INIT_ERROR");
                        System.Threading.Thread.Sleep(SplashScreenErrorSleep);
                        CloseMe();
                        throw;
                    }
                }), System.Windows.Threading.DispatcherPriority.Background, null);
                PerformanceCounters.AppContextCreate.Stop();

                Sounds.ReadOnePath = @"Sounds\Read.wav";
                Sounds.SeriesCompletePath = @"Sounds\Rewind.wav";
                Sounds.ReadIncreasePath = @"Sounds\High.wav";
                Sounds.ReadDecreasePath = @"Sounds\Low.wav";

                // Publishes the context manager and licenses in Util's static fields for use
                // elsewhere.
                Util.contextmanager = MainWindowVM.TheContextManager;

                Util.licensedFeatures = MainWindowVM.LicensedFeatures;

                Status = Localizer.LOC("INIT_LOADSETTINGS");
                Status = Localizer.LOC("INIT_UI");

                // Pauses briefly so WPF bindings can catch up with the last Status change.
                System.Threading.Thread.Sleep(10);//wait a little for wpf binding system.

            }
            catch (Exception err)
            {
                AppLogger.WriteExceptionMessage(err);
                // Logs the error, then throws a wrapping exception inside a UI-thread call; the
                // completion handler still tests MainWindowVM.
                this.Dispatcher.Invoke(new Action(() => 
                {
                    throw new Exception("Threaded Exception", err);
                }));
            }
        }

        /// <summary>
        /// Called through Dispatcher.Invoke on the UI thread, so the nested Invoke calls here run
        /// inline. The loader file is looked for in the current directory. The bootstrapper
        /// receives the user name, a network time that may be null, and a UI context at Render
        /// priority.
        /// </summary>
        private Bootstrapper CreateLoader()
        {
            string loaderPath = string.Empty;
            Bootstrapper calLoader;
            try
            {
            string ccFolder = Directory.GetCurrentDirectory();
            loaderPath = Path.Combine(ccFolder, "Loader.ccfx");

            if (!File.Exists (loaderPath))
            {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        UI_IUserInteraction.GetUserResponse(string.Format("File not found: {0}", loaderPath),
                            "Failed to load",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        // FileNotFoundException is not a DirectoryNotFoundException, so it passes
                        // the catch below and leaves this method.
                        throw new FileNotFoundException(loaderPath);
                    }));
            }

            DateTime? networkTime;
                // The network time, which may be null, goes into the bootstrapper along with the
                // user name.
                networkTime = NetworkTime.GetNetworkTime();

            calLoader = new Bootstrapper(new WinCOM_Bootstrapper(LoaderPaths, Environment.UserName, networkTime),
                new DispatcherSynchronizationContext(Application.Current.Dispatcher, DispatcherPriority.Render));
            }
            catch (DirectoryNotFoundException)
            {
                // A missing directory is reported with the loader path, then rethrown unchanged.
                Dispatcher.Invoke((Action)(() =>
                {
                    UI_IUserInteraction.GetUserResponse(Localizer.LOC("UI_ERROR_NO_LOADER_XML") + loaderPath,
                        "Failed to load",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }));
                throw;
            }

            // Reached only if construction did not throw; a null loader is turned into an
            // exception.
            if (calLoader != null)
            {
                return calLoader;
            }
            throw new Exception("CalLoader creation failed, object is null.");
    }

        /// <summary>
        /// Runs on the UI thread. Failure is judged by whether MainWindowVM was assigned, not by
        /// e.Error.
        /// </summary>
        private void InitApplicationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //since Delegates catch Exceptions now, check to see if the loader ran properly.
            if (MainWindowVM == null)
            {
                throw new Exception("Failed to create MainWindowVM. A known cause for this is a corrupt installation.");
            }

            PerformanceCounters.WindowNew.Start();
            mainWindow = new Window1(MainWindowVM);
            PerformanceCounters.WindowNew.Stop();

            try
            {
                // A hardware error is logged and startup goes on without it.
                ConnectLastHardware();
            }
            catch (Exception err)
            {
                AppLogger.WriteExceptionMessage(err);
            }

            (UI_Provider.Provider as WPF_UI_Provider).SetMainUI(mainWindow);

            Success = true;

            // Success is set before Close, so code that runs when the window closes sees the final
            // result.
            Close();
        }

        /// <summary>
        /// Connects devices in a fixed order: meters, then the source, then the display, between
        /// BeginStartUp and EndStartUp. A simulated meter is added first and set as MeterResponse,
        /// so one meter is always available. Each saved device is connected only if it is both
        /// supported and licensed.
        /// </summary>
        private void ConnectLastHardware()
        {
            //Start Workflow
            DllErrorHandler.BeginStartUp();

            //Connect Hardware
            Status = Localizer.LOC("INIT_CONNECTING_METERS");
            PerformanceCounters.MeterConnect.Start();

            var calMeter = new Cal.CalIO.MeterInitObject((int)Cal.CalIO.MeterProductID.Simulated, @"12345678",
                MainWindowVM.ConfigManager.SupportedMeters[(int)Cal.CalIO.MeterProductID.Simulated]);

            var response = MainWindowVM.TheContextManager.AddMeter(calMeter);
            MainWindowVM.TheContextManager.MeterResponse = response; //set to it in case it fails, so we have an accessible one.

            bool LastMeterWasSimulated = false;
            bool meterConnected = false;
            if (MainWindowVM.CurrentAppSettings.RestoredMeters != null && MainWindowVM.CurrentAppSettings.UI_Preferences.SU_Reconnect_Meter)
            {
                foreach (var meterInit in MainWindowVM.CurrentAppSettings.RestoredMeters)
                {
                    var productID = meterInit.MeterTypeID;
                    bool meterLicensed = MainWindowVM.CurrentAppContext.LicensedFeatures.CurrentPermissions.Meters.LicensedMeters.ContainsKey(productID);
                    // The non-short-circuit & evaluates both dictionary lookups.
                    if (MainWindowVM.ConfigManager.SupportedMeters.ContainsKey(productID) & meterLicensed)
                    {
                        var deviceInfo = MainWindowVM.ConfigManager.SupportedMeters[productID];
                        meterInit.MeterDeviceInfo = deviceInfo;
                        var meterInitObj = meterInit.GetMeterInitObj();
                        response = MainWindowVM.TheContextManager.AddMeter(meterInitObj);

                        // LastMeterWasSimulated becomes true when a restored response is not
                        // simulated; meterConnected becomes true when any restored response
                        // reports Connected.
                        if (response != null)
                        {
                            if (!response.IsSimulated)
                            {
                                LastMeterWasSimulated = true;
                            }

                            if (response.Status == HardwareConnectionStatus.Connected) // meter is actually connected, set it if needed
                            {
                                meterConnected = true;
                                MainWindowVM.TheContextManager.MeterResponse = response;
                            }
                            else if (response.Status == HardwareConnectionStatus.UNRESPONSIVE)
                            {
                                // An unresponsive meter is removed again, so it does not stay
                                // registered.
                                MainWindowVM.TheContextManager.RemoveMeter(response);
                            }
                        }
                    }
                }
            }
            //Scan and set the first "real meter" seen
            if (!(LastMeterWasSimulated & meterConnected))
            {
                if (MainWindowVM.CurrentAppSettings.UI_Preferences.SU_Reconnect_Meter)
                {
                    var msrResponses = MainWindowVM.TheContextManager.GetMetersUSB();

                    if (msrResponses.Length > 0)
                    {
                        // Walks from the end, so the last Connected entry wins. For example,
                        // statuses [Connected, Other, Connected] select index 2. If none is
                        // Connected, MeterResponse keeps its earlier value.
                        for (int i = msrResponses.Length - 1; i >= 0; i--)
                        {
                            if (msrResponses[i].Status == HardwareConnectionStatus.Connected)
                            {
                                MainWindowVM.TheContextManager.MeterResponse = msrResponses[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An empty scan throws, which skips the source and display steps;
                        // InitApplicationCompleted logs the error.
                        Status = "Could not connect to simulated meter";
                        throw new Exception("Could not connect to simulated meter");
                    }
                }
            }
            PerformanceCounters.MeterConnect.Stop();

            //Connect Source
            Status = Localizer.LOC("INIT_CONNECTING_SOURCES");
            PerformanceCounters.SourceConnect.Start();
            if (MainWindowVM.CurrentAppSettings.RestoredSource != null && MainWindowVM.CurrentAppSettings.UI_Preferences.SU_Reconnect_Source)
            {
                // The saved SourceKey selects the device info, and the license check uses that
                // info's Value.
                var VersionString = MainWindowVM.CurrentAppSettings.RestoredSource.SourceKey;
                if (MainWindowVM.ConfigManager.SupportedSources.ContainsKey(VersionString))
                {
                    var deviceInfo = MainWindowVM.ConfigManager.SupportedSources[VersionString];
                    bool sourceLicensed = MainWindowVM.CurrentAppContext.LicensedFeatures.CurrentPermissions.Sources.LicensedSources.ContainsKey(deviceInfo.Value);
                    if (sourceLicensed)
                    {
                        MainWindowVM.CurrentAppSettings.RestoredSource.SourceInfo = deviceInfo;
                        var sourceInitObj = MainWindowVM.CurrentAppSettings.RestoredSource.GetSourceInitObject();
                        
                        // Sources set up with WaitConnect are not connected during startup.
                        if (!MainWindowVM.CurrentAppSettings.RestoredSource.SourceInfo.Setup.WaitConnect)
                        {
                            var sourceResponse = MainWindowVM.TheContextManager.AddSource(sourceInitObj);
                            // SourceResponse is assigned even when the response is null or
                            // unresponsive, before any removal.
                            MainWindowVM.TheContextManager.SourceResponse = sourceResponse;
                            if ((sourceResponse != null) && (sourceResponse.Status == HardwareConnectionStatus.UNRESPONSIVE))
                            {
                                MainWindowVM.TheContextManager.RemoveSource(sourceResponse);
                            }
                        }
                    }
                }
            }
            PerformanceCounters.SourceConnect.Stop();


            //Connect Display
            Status = Localizer.LOC("INIT_CONNECTING_DISPLAY");
            PerformanceCounters.DisplayConnect.Start();
            if (MainWindowVM.CurrentAppSettings.RestoredDisplay != null && MainWindowVM.CurrentAppSettings.UI_Preferences.SU_Reconnect_Display)
            {
                var displayKeyString = MainWindowVM.CurrentAppSettings.RestoredDisplay.DisplayKey;
                if (MainWindowVM.ConfigManager.SupportedDisplays.ContainsKey(displayKeyString))
                {
                    var deviceInfo = MainWindowVM.ConfigManager.SupportedDisplays[displayKeyString];
                    bool displayLicensed = MainWindowVM.CurrentAppContext.LicensedFeatures.CurrentPermissions.Displays.LicensedDisplays.ContainsKey(deviceInfo.Value);
                    
                    if (displayLicensed) 
                    {
                        MainWindowVM.CurrentAppSettings.RestoredDisplay.DisplayInfo = deviceInfo;
                        var displayInitObj = MainWindowVM.CurrentAppSettings.RestoredDisplay.GetDisplayInitObject();
                        var displayResponse = MainWindowVM.TheContextManager.AddDisplay(displayInitObj);
                        
                        if (displayResponse != null)
                        {
                            // Only a Connected display becomes DisplayResponse; an unresponsive
                            // one is removed.
                            if (displayResponse.Status == HardwareConnectionStatus.Connected) // device is actually connected, set it if needed
                            {
                                MainWindowVM.TheContextManager.DisplayResponse = displayResponse;
                            }
                            if ((displayResponse != null) && (displayResponse.Status == HardwareConnectionStatus.UNRESPONSIVE))
                            {
                                MainWindowVM.TheContextManager.RemoveDisplay(displayResponse);
                            }
                        }
                    }
                }
            }
            //End Workflow
            DllErrorHandler.EndStartUp();
            PerformanceCounters.DisplayConnect.Stop();
        }

        private void CloseMe()
        {
            // Pushes Close onto the window's dispatcher; when called from the UI thread, as it is
            // during creation, Invoke runs it at once.
            this.Dispatcher.Invoke(() =>
            {
                Close();
            });
        }
    }


}
