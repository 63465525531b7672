/*
 * Implements IUI_Provider so code outside the WPF layer can obtain windows, cursors and images
 * without using WPF types directly. Most members are factories that construct a fresh WPF window
 * or editor per call and hand it back through its interface. SetMainUI must run before MainWindow
 * or HardwareUI are read, since both stay null until then. Cursor methods translate between
 * Windows Forms and WPF cursors, and image methods load built-in images or convert between byte
 * arrays, bitmaps and WPF bitmap sources.
 */
using System;
using System.IO;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using CalMAN_Workflow;
using Cal.CalIO;
using CalAppPlatform;
using System.Drawing;
using System.Windows.Forms;


namespace CalUI
{
    /// <summary>
    /// This class provides functionality to CDAL that asks WPF for rendering of elements in CDAL
    /// </summary>
    public partial class WPF_UI_Provider : IUI_Provider
    {
        /// <summary>
        /// /// Sets the main windows to be displayed.
        /// </summary>
        /// <param name="mainWindow"></param>
        public void SetMainUI(Window1 mainWindow)
        {
            // The window is kept through its IMainUI interface, and HardwarePanels is cast
            // explicitly, which throws InvalidCastException if the panels do not implement
            // IHardwaresStatusUI.
            MainWindow = mainWindow;
            HardwareUI = (IHardwaresStatusUI)mainWindow.HardwarePanels;
        }

        /// <summary>
        /// Displays a new Workflow status splash
        /// </summary>
        public IWorkflowStatusSplash NewWorkflowSplash()
        {
            // Each factory call here builds a new instance; nothing is cached or reused, so every
            // caller gets its own object.
            return new WorkflowStatusSplash();
        }

        public IUserFieldEditor NewUserFieldEditor()
        {
            return new UserFieldEditor();
        }

        public IReportSourcesEditor NewReportSourcesEditor(ReportSourcesManager manager)
        {
            return new ReportSourcesEditor(manager);
        }

        public ISourceSelector NewSourceSelector(Workflow parentWorkflow, IContextInfo[] selectedContexts, DataSourceMode selectMode)
        {
            return new SourceSelector(parentWorkflow, selectedContexts, selectMode);
        }

        public IReportImportWindow NewReportImportWindow()
        {
            return new ReportImportWindow();
        }

        public IPromptTitleConfirm NewPromptTitleConfirm()
        {
            return new PromptTitleConfirm();
        }

        public IWorkflowImageEditor NewWorkflowImageEditor(WorkflowBase workflowParent)
        {
            return new WorkflowImageEditor(workflowParent);
        }

        public IPassFailStatementEditor NewPassFailStetementEditor(ILogicComponent statement, ChildWindowBaseVM statementContext)
        {
            return new PassFailStatementEditor(statement, statementContext);
        }

        public IProfileModeChangePrompt NewProfileModeChangePrompt()
        {
            return new ProfileModeChangeWindow();
        }

        public IDataExportTool NewDataExportTool(DataHistory history, CalAppContext context)
        {
            return new DataExportTool(history,context);
        }

        public IActionCreator NewActionCreator(CalAppContext appContext, string actionString)
        {
            return new ActionCreator(appContext, actionString);
        }

        public ILogicActionCreator NewLogicActionCreator()
        {
            return new LogicActionCreator();
        }

        public ILutRetargetWindow NewLutRetargetWindow (RetargetLUTSettings settings)
        {
            return new RetargetLutFromLogWindow (settings);
        }

        /// <summary>
        /// Only Arrow and WaitCursor are accepted; any other cursor makes Get_WPF_Cursor throw, and
        /// that exception reaches the caller. Without a main window the call does nothing.
        /// </summary>
        public void SetApplicationCursor(System.Windows.Forms.Cursor cursor)
        {
            System.Windows.Window win = System.Windows.Application.Current.MainWindow;
            if (win != null)
            {
                System.Windows.Input.Cursor translatedCursor = Get_WPF_Cursor(cursor);
                // Arrow is stored as null, which clears the window's cursor override so WPF falls
                // back to the default arrow; Wait is assigned as is.
                if (translatedCursor == System.Windows.Input.Cursors.Arrow)
                {
                    // Conversion problem, no need to change cursor.
                    translatedCursor = null;
                }
                win.Cursor = translatedCursor;
            }
        }

        /// <summary>
        /// Reports Arrow when there is no main window. A null window cursor also maps to Arrow, so
        /// a value set through SetApplicationCursor with Arrow reads back as Arrow.
        /// </summary>
        public System.Windows.Forms.Cursor GetApplcationCursor()
        {
            System.Windows.Window win = System.Windows.Application.Current.MainWindow;
            if (win != null)
            {
                return Get_Forms_Cursor(win.Cursor);
            }
            else
                return System.Windows.Forms.Cursors.Arrow;
        }

        /// <summary>
        /// Maps a workflow image type to a built-in image file name and loads its bytes. name is
        /// the localized text for the enum member's name. The return value reports whether
        /// imageType had a mapping: unmapped types return false with an empty name and an empty
        /// imageData.
        /// </summary>
        public bool GetDefaultImage(WorkflowImageTypes imageType, out byte[] imageData, out string name)
        {
            name = Localizer.LOC(imageType.ToString());
            imageData = new byte[0];
            string imageName = null;
            switch (imageType)
            {
                case WorkflowImageTypes.Button:
                    imageName = "Button.png";
                    break;
                case WorkflowImageTypes.LeftButton:
                    imageName = "Empty-Left-Button.png";
                    break;
                case WorkflowImageTypes.RightButton:
                    imageName = "Empty-Right-Button.png";
                    break;
                // Several types share one file: Measure_1D through Measure_3DOnly all use
                // Read_All.png, and the CCT, Chromaticity, Luma and XYZ reads use Read.png.
                case WorkflowImageTypes.Measure_1D:
                    imageName = "Read_All.png";
                    break;
                case WorkflowImageTypes.Measure_2D:
                    imageName = "Read_All.png";
                    break;
                case WorkflowImageTypes.Measure_3D:
                    imageName = "Read_All.png";
                    break;
                case WorkflowImageTypes.Measure_3DOnly:
                    imageName = "Read_All.png";
                    break;
                case WorkflowImageTypes.Measure_Continuous:
                    imageName = "Continuous.png";
                    break;
                case WorkflowImageTypes.Measure_CCT:
                    imageName = "Read.png";
                    break;
                case WorkflowImageTypes.Measure_Chromaticity:
                    imageName = "Read.png";
                    break;
                case WorkflowImageTypes.Measure_Luma:
                    imageName = "Read.png";
                    break;
                case WorkflowImageTypes.Measure_XYZ:
                    imageName = "Read.png";
                    break;
                case WorkflowImageTypes.StopButton:
                    imageName = "Stop.png";
                    break;
                case WorkflowImageTypes.HelpButton:
                    imageName = "HelpButton.png";
                    break;
                case WorkflowImageTypes.Commit:
                    imageName = "Commit.png";
                    break;
                case WorkflowImageTypes.AutoCal:
                    imageName = "Autocal.png";
                    break;
                case WorkflowImageTypes.FWDCal:
                    imageName = "FWD.png";
                    break;
                case WorkflowImageTypes.BCKCal:
                    imageName = "BCK.png";
                    break;
                case WorkflowImageTypes.CrossLogo:
                    imageName = "calman_color.png";
                    break;
                case WorkflowImageTypes.Delete:
                    imageName = "delete.png";
                    break;
                default:
                    name = string.Empty;
                    return false;
            }
            try
            {
                if (imageName != null)
                {
                    // A relative images folder, resolved against the process's current directory,
                    // is checked first, so a file placed there takes precedence over the copy
                    // embedded in the CalUI assembly.
                    string fullLocalPath = Path.Combine("images", imageName);

                    if (File.Exists(fullLocalPath))
                    {
                        imageData = File.ReadAllBytes(Path.GetFullPath(fullLocalPath));
                    }
                    else
                    {
                        // Falls back to the resource embedded in the CalUI assembly through a pack
                        // URI; the byte array is sized from the stream length before reading.
                        string uriStr = "pack://application:,,,/CalUI;component/images/" + imageName;
                        System.Windows.Resources.StreamResourceInfo resInfo = System.Windows.Application.GetResourceStream(new Uri(uriStr));
                        imageData = new byte[resInfo.Stream.Length];
                        resInfo.Stream.Read(imageData, 0, (int)resInfo.Stream.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while loading are caught so they never leave this method; the return
                // value still reflects only whether a mapping existed.
                string msg = ex.Message;
            }
            return true;

        }

        /// <summary>
        /// Delegates to Util.GetBitmapSource; the result is returned as object so callers need no
        /// WPF types.
        /// </summary>
        public object ConvertToUI_Image(byte[] imageData)
        {
            return Util.GetBitmapSource(imageData);
        }
        /// <summary>
        /// Encodes a BitmapSource as a single-frame PNG through a memory stream; a null or
        /// non-BitmapSource argument yields an empty array rather than null.
        /// </summary>
        public byte[] ConvertUI_ImageToBytes(object nativeImage)
        {
            byte[] imageBytes = new byte[0];
            BitmapSource bitmapImage = nativeImage as BitmapSource;
            if (bitmapImage != null)
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    encoder.Save(ms);
                    imageBytes = ms.ToArray();
                }
            }
            return imageBytes;
        }

        public bool ShutDownUI()
        {
            // Asks the WPF application to shut down and always reports true.
            App.Current.Shutdown();
            return true;
        }

        /// <summary>
        /// Translates a Forms based cursor into one WPF can use.
        /// </summary>
        /// <param name="inputCursor"></param>
        public static System.Windows.Input.Cursor Get_WPF_Cursor(System.Windows.Forms.Cursor inputCursor)
        {
            // Matches by reference against the two Forms cursors this class supports; any other
            // cursor, including null, throws.
            if (inputCursor == System.Windows.Forms.Cursors.Arrow)
            {
                return System.Windows.Input.Cursors.Arrow;
            }
            else if (inputCursor == System.Windows.Forms.Cursors.WaitCursor)
            {
                return System.Windows.Input.Cursors.Wait;
            }
            else
                throw new Exception("Could not match cursor type");
        }

        /// <summary>
        /// Translates a WPF cursor into a Forms based one.
        /// </summary>
        /// <param name="inputCursor"></param>
        public static System.Windows.Forms.Cursor Get_Forms_Cursor(System.Windows.Input.Cursor inputCursor)
        {
            // Null is mapped to Arrow so that a window cursor cleared by SetApplicationCursor
            // reads back as Arrow.
            if ((inputCursor == System.Windows.Input.Cursors.Arrow) || (inputCursor == null))
            {
                return System.Windows.Forms.Cursors.Arrow;
            }
            else if (inputCursor == System.Windows.Input.Cursors.Wait)
            {
                return System.Windows.Forms.Cursors.WaitCursor;
            }
            else
                throw new Exception("Could not match cursor type");
        }

        /// <summary>
        /// Uses direct reference to WPF UI objects as a helper functions to return WPF objects that can be used. 
        /// </summary>
        #region DirectWPFReference
        public IMainUI MainWindow { get; private set; }

        public IHardwaresStatusUI HardwareUI { get; private set; }

        /// <summary>
        /// A null bitmap yields null; otherwise Util.BitmapSource produces the WPF image.
        /// </summary>
        public object ConvertBitmapToNativeImage(Bitmap image)
        {
            if (image != null)
                return Util.BitmapSource(image);
            else
                return null;
        }

        /// <summary>
        /// Like the other factories, builds a new AutoCal setup window around the given settings.
        /// </summary>
        public IAutoCalSetupWindow NewAutoCalSetupWindow(MasterAutoCalSetting settings)
        {
            return new AutoCalSetupWindow(settings);
        }
        #endregion
    }
}
