/*
 * Draws the frame of a child window on a canvas and routes title-bar, menu and border-handle input
 * to the ChildWindow held in WindowLogic, which is also the DataContext for the markup's bindings.
 * Moves and resizes write position and size to WindowLogic.BaseProps and then call SnapToGrid,
 * while maximize and restore set this control's Width and Height directly. Dragging and resizing
 * each use a flag: a button-down handler sets it and captures the mouse, the move handler acts
 * only while it is set, and the button-up handler clears it. Copy and save-image both go through
 * GetWindowBitmap, which renders LayoutRoot at the scale chosen in the preferences. Copying can
 * also put a ChildWindowSaved snapshot on the clipboard, which the paste handler reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using CalMAN_Workflow;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Windows.Documents;

namespace CalUI
{
    public partial class ChildWindowFrame : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Drag state. The grab point is in frame coordinates and the start offsets come from the
        /// RenderTransform. ChildWindow_MouseLeftButtonDown records them and ChildWindow_MouseMove
        /// reads them while IsMoving is true.
        /// </summary>
        Point mouseLeftDownPoint;
        double mouseLeftDownWidth;
        double mouseLeftDownHeight;
        bool IsMoving = false;
        bool isResizing = false;
        double CurrentLeft;
        double CurrentTop;

        /// <summary>
        /// Resizing uses SMALL on the left, top and bottom edges and LARGE on the right edge.
        /// Dragging uses LARGE as the amount of frame kept inside the canvas.
        /// </summary>
        const double CURSOR_OFFSET_SMALL = 3;
        const double CURSOR_OFFSET_LARGE = 5;

        /// <summary>
        /// Size and canvas position saved when maximizing and written back when restoring; they
        /// only hold meaning while childWindowState is Maximized.
        /// </summary>
        double restoreWidth = 0;
        double restoreHeight = 0;
        double restoreLeft = 0;
        double restoreTop = 0;

        /// <summary>
        /// Only Restored and Maximized are used here. Resize ignores handle drags unless the state
        /// is Restored.
        /// </summary>
        CalMAN_Workflow.WindowState childWindowState = CalMAN_Workflow.WindowState.Restored;

        public ChildWindowFrame()
        {
            // Required to initialize variables
            Resources["BrandInfo"] = new System.Windows.Data.XmlDataProvider { Document = CalAppContext.BrandInfo };
            // BrandInfo is stored before InitializeComponent so resource references in the markup
            // can resolve it while the markup loads.
            InitializeComponent();
        }

        private ChildWindow _WindowLogic;
        /// <summary>
        /// Setting this also sets DataContext, so every binding in the frame resolves against the
        /// ChildWindow. Assigning the same instance again raises no change notification.
        /// </summary>
        public ChildWindow WindowLogic
        {
            get { return _WindowLogic; }
            set
            {
                if (value != this._WindowLogic)
                {
                    _WindowLogic = value;
                    DataContext = value;
                    OnPropertyChanged("WindowLogic");
                }
            }
        }

        private bool _IsPrintable;
        /// <summary>
        /// The new value is pushed to the hosted content only if that content implements
        /// IPrintable_UI; other content is left as it is.
        /// </summary>
        public bool IsPrintable
        {
            get { return _IsPrintable; }
            set
            {
                if (value != _IsPrintable)
                {
                    _IsPrintable = value;
                    if (FrameContent.Content is IPrintable_UI)
                        ((IPrintable_UI)FrameContent.Content).PrintMode = _IsPrintable;
                    OnPropertyChanged("IsPrintable");
                }
            }
        }

        /// <summary>
        /// Selects this window and marks the click handled so it does not bubble further. It then
        /// asks each LayoutRoot child to re-arrange, since selection can change how the frame is
        /// laid out.
        /// </summary>
        private void MasterMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (WindowLogic != null)
            {
                WindowLogic.SelectThisWindow();
                e.Handled = true;

                foreach (var ver in LayoutRoot.Children)
                {
                    ((UIElement)ver).InvalidateArrange();
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                WindowLogic.CloseWindow();
            }
        }

        protected void BringToFrontkMnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                WindowLogic.BringToFront();
            }
        }

        /// <summary>
        /// Starts move mode from the menu without a button press. The drag then reads the grab
        /// point and offsets recorded by the last left-button press, and the next left-button up
        /// ends it.
        /// </summary>
        private void MoveMnu_Click(object sender, RoutedEventArgs e)
        {
            this.WindowLogic.SelectThisWindow();
            this.IsMoving = true;
            TitleBar.CaptureMouse();
            Mouse.SetCursor(Cursors.SizeAll);
        }

        /// <summary>
        /// Toggles between filling the parent canvas and the saved restore size and position.
        /// Nothing happens if the frame is not directly on a Canvas or if the window is locked.
        /// </summary>
        private void MaximizeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                //Check that the parent object is Canvas.
                //If not, then cancel the request because maximizing outside of a canvas does not make sense.
                Canvas parentCanvas = System.Windows.Media.VisualTreeHelper.GetParent(this) as Canvas;
                if (parentCanvas == null || WindowLogic.BaseProps.IsLocked)
                    return;

                // The current size and Canvas.Left/Top are saved first so the Maximized branch can
                // put them back. Position goes through BaseProps, while size is set on the control
                // itself.
                if (childWindowState == CalMAN_Workflow.WindowState.Restored)
                {
                    restoreWidth = this.Width;
                    restoreHeight = this.Height;
                    restoreLeft = (double)this.GetValue(Canvas.LeftProperty);
                    restoreTop = (double)this.GetValue(Canvas.TopProperty);
                    this.Width = parentCanvas.ActualWidth;
                    this.Height = parentCanvas.ActualHeight;
                    WindowLogic.BaseProps.Left = 0;
                    WindowLogic.BaseProps.Top = 0;
                    childWindowState = CalMAN_Workflow.WindowState.Maximized;
                }
                else if (CalMAN_Workflow.WindowState.Maximized == childWindowState)
                {
                    this.WindowLogic.BaseProps.Left = restoreLeft;
                    this.WindowLogic.BaseProps.Top = restoreTop;
                    this.Width = restoreWidth;
                    this.Height = restoreHeight;
                    childWindowState = CalMAN_Workflow.WindowState.Restored;
                }
            }
        }

        private void CopyMnu_Click(object sender, RoutedEventArgs e)
        {
            CopyWindowToClipboard(false);
        }

        private void CopyDesignElementMnu_Click(object sender, RoutedEventArgs e)
        {
            CopyWindowToClipboard(true);
        }


        /// <summary>
        /// Reads the clipboard and pastes only if it holds a ChildWindowSaved, the format
        /// CopyWindowToClipboard(true) writes. A null data object, meaning retrieval gave up, ends
        /// the paste quietly.
        /// </summary>
        private void PasteMnu_Click(object sender, RoutedEventArgs e)
        {
            //Retrieve content from the clipboard
            System.Windows.DataObject dataObject = Util.GetClipboardObjectWithRetryAndPrompt();

            if (dataObject == null)
                return;

            //If the clipboard data we are looking for exists, do something. We may have more than one data object in the clipboard.
            if (dataObject.GetDataPresent(typeof(ChildWindowSaved)))
            {
                //We know that that object is already deserialized and can be cast directly.
                ChildWindowSaved childWindowSaved = dataObject.GetData(typeof(ChildWindowSaved)) as ChildWindowSaved;
                WindowLogic.Paste(childWindowSaved);
            }
        }

        private void SaveImageAs_Click(object sender, RoutedEventArgs e)
        {
            SaveImageAsToFile();
        }

        /// <summary>
        /// Builds one data object that can hold several formats: an image, plus, when
        /// AlsoCopyElement is true, the window's text form and its ChildWindowSaved snapshot for
        /// PasteMnu_Click.
        /// </summary>
        private void CopyWindowToClipboard(bool AlsoCopyElement)
        {
            System.Windows.DataObject dataObject = new System.Windows.DataObject();

            // The render gives null when it fails, for example at zero width or height; the copy
            // then goes on without the image.
            var bitmap = GetWindowBitmap();
            if (bitmap != null)
                dataObject.SetImage(bitmap);

            if (AlsoCopyElement)
            {
                dataObject.SetText(WindowLogic.ToString());
                ChildWindowSaved childWindowSaved = WindowLogic.GetXMLData();
                dataObject.SetData(childWindowSaved);
            }

            //Place the data on the clipboard
            Util.SetClipboardObjectWithRetryAndPrompt(dataObject);
        }

        /// <summary>
        /// Builds a save-dialog filter from the supported image types in the preferences and
        /// preselects the current type. The extension the user ends up with picks the encoder and
        /// becomes the new current save type.
        /// </summary>
        private void SaveImageAsToFile()
        {
            int initialFilterIndex = 0;
            List<Preferences.SaveImageTypeOptions> supportedImageFormats = ((WorkflowComponent)this.WindowLogic.WorkflowParent).MainAppContext.CurrentAppSettings.UI_Preferences.SupportedSaveImageTypes.ToList();
            Preferences.SaveImageTypeOptions initialImageFormat = ((WorkflowComponent)this.WindowLogic.WorkflowParent).MainAppContext.CurrentAppSettings.UI_Preferences.CurrentSaveImageType;

            Type enumType = typeof(Preferences.SaveImageTypeOptions);
            // Keeps only members that the enum itself declares and that carry a Category
            // attribute. The Category text is taken as the file extension for that format.
            IEnumerable<MemberInfo> enumEntries = enumType.GetMembers().Where(x => (x.DeclaringType == enumType && x.GetCustomAttributes<System.ComponentModel.CategoryAttribute>(false).Count() > 0));


            string filterText = string.Empty;
            MemberInfo enumEntry = null;
            // Each supported format adds one description/pattern pair to the filter. Formats with
            // no matching tagged enum member are skipped.
            for (int i = 0; i < supportedImageFormats.Count; i++)
            {
                Preferences.SaveImageTypeOptions val = supportedImageFormats[i];
                string enumName = Enum.GetName(enumType, val);

                enumEntry = enumEntries.FirstOrDefault(x => x.Name == enumName);
                // An untagged format breaks into an attached debugger, if there is one, and is
                // left out of the filter.
                if (enumEntry == null)
                {
                    System.Diagnostics.Debugger.Break();
                    continue;
                }

                IEnumerable<System.ComponentModel.CategoryAttribute> attributes = enumEntry.GetCustomAttributes<System.ComponentModel.CategoryAttribute>(false);

                string description = CalAppPlatform.Localizer.LOC(enumName);
                string fileExt = attributes.First().Category;
                if (filterText.Length > 0)
                    filterText += "|";
                // With a description "PNG image" and Category "PNG", this adds "PNG image
                // (*.png)|*.png", and pairs are joined by "|" as the dialog's Filter syntax
                // requires.
                filterText += string.Format("{0} (*.{1})|*.{1}", description, fileExt.ToLower());

                if (val == initialImageFormat)
                {
                    // FilterIndex is 1-based, so list position 0 becomes index 1. If the current
                    // type is not in the list, the index stays 0.
                    initialFilterIndex = i + 1;
                }
            }

            // An empty filter means no format could be offered, so no dialog is shown.
            if (filterText.Length == 0)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            // AddExtension makes the dialog append the selected filter's extension when the typed
            // name has none, and OverwritePrompt asks before replacing a file.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.AddExtension = true;
            dialog.CheckFileExists = false;
            dialog.CheckPathExists = true;
            dialog.OverwritePrompt = true;
            dialog.FileName = GetSaveImageAsDefaultName();
            dialog.Filter = filterText;
            dialog.FilterIndex = initialFilterIndex;
            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult != true)
            {
                return;
            }

            string fileName = dialog.FileName;
            // For "C:\\out\\shot.png", Path.GetExtension gives ".png", and dropping the dot and
            // uppercasing gives "PNG", the form the Category values and the switch cases use.
            string extension = Path.GetExtension(fileName).Substring(1).ToUpper();


            // The comparison is case-sensitive against the uppercased extension, so only Category
            // values written in uppercase can match. A match stores that format as the preferred
            // save type even if the write later fails.
            enumEntry = enumEntries.FirstOrDefault(x => x.GetCustomAttributes<System.ComponentModel.CategoryAttribute>(false).First().Category == extension);
            if (enumEntry != null)
            {
                Preferences.SaveImageTypeOptions saveImageFormat = (Preferences.SaveImageTypeOptions)Enum.Parse(enumType, enumEntry.Name);
                ((WorkflowComponent)this.WindowLogic.WorkflowParent).MainAppContext.CurrentAppSettings.UI_Preferences.CurrentSaveImageType = saveImageFormat;
            }

            // Only these uppercase extensions are written. Anything else, including "JPEG", gets
            // the unsupported-type message, and nothing is saved.
            switch (extension)
            {
                case "BMP":
                    SaveImageAsToFileBitmapEncoder(fileName, GetWindowBitmap(), new BmpBitmapEncoder());
                    break;
                case "GIF":
                    SaveImageAsToFileBitmapEncoder(fileName, GetWindowBitmap(), new GifBitmapEncoder());
                    break;
                case "JPG":
                    SaveImageAsToFileBitmapEncoder(fileName, GetWindowBitmap(), new JpegBitmapEncoder());
                    break;
                case "PDF":
                    SaveImageAsToFilePDF(fileName, GetWindowBitmap());
                    break;
                case "PNG":
                    SaveImageAsToFileBitmapEncoder(fileName, GetWindowBitmap(), new PngBitmapEncoder());
                    break;
                case "TIFF":
                    SaveImageAsToFileBitmapEncoder(fileName, GetWindowBitmap(), new TiffBitmapEncoder());
                    break;
                default:
                    string message = string.Format(CalAppPlatform.Localizer.LOC("FILE_TYPE_NOT_SUPPORTED_MSG"), extension);
                    string caption = CalAppPlatform.Localizer.LOC("FILE_TYPE_NOT_SUPPORTED_CAPTION");

                    CalAppPlatform.UI_IUserInteraction.ShowUserMessage(message, caption, System.Windows.Forms.MessageBoxIcon.Hand);
                    break;
            }
        }

        /// <summary>
        /// File.Create replaces an existing file; the dialog has already asked about overwriting.
        /// </summary>
        private void SaveImageAsToFileBitmapEncoder(string fileName, RenderTargetBitmap bitmap, BitmapEncoder encoder)
        {
            // The encoder gets exactly one frame, so GIF and TIFF output is a single image. A
            // failed render (a null bitmap) is reported like a failed write.
            try
            {
                BitmapFrame imageFrame = BitmapFrame.Create(bitmap);
                encoder.Frames.Add(imageFrame);
                using (FileStream fileStream = File.Create(fileName))
                {
                    encoder.Save(fileStream);
                }
            }
            catch (Exception e)
            {
                string message = string.Format(CalAppPlatform.Localizer.LOC("ERROR_SAVING_IMAGE_MSG"), e.Message);
                string caption = CalAppPlatform.Localizer.LOC("ERROR_SAVING_IMAGE_CAPTION");

                CalAppPlatform.UI_IUserInteraction.ShowUserMessage(message, caption, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Wraps the bitmap in a one-page fixed document and hands it to the PDF writer. A null
        /// bitmap throws on its first use and is reported like any other failure.
        /// </summary>
        private void SaveImageAsToFilePDF(string fileName, RenderTargetBitmap bitmap)
        {
            try
            {
                FixedDocument doc = new FixedDocument();
                FixedPage p = new FixedPage();
                System.Windows.Controls.Image i = new System.Windows.Controls.Image();
                // Width and Height of a RenderTargetBitmap are in device-independent units. So at
                // 200% a 400x300 frame gives a 400x300 page holding an 800x600-pixel image.
                i.Width = bitmap.Width;
                i.Height = bitmap.Height;
                p.Width = bitmap.Width;
                p.Height = bitmap.Height;
                i.Source = bitmap;
                p.Children.Add(i);
                doc.Pages.Add(new PageContent() { Child = p });

                PdfFilePrinter.SaveFixedDocumentAsPDF(doc, string.Empty, fileName);
            }
            catch (Exception e)
            {
                string message = string.Format(CalAppPlatform.Localizer.LOC("ERROR_SAVING_IMAGE_MSG"), e.Message);
                string caption = CalAppPlatform.Localizer.LOC("ERROR_SAVING_IMAGE_CAPTION");

                CalAppPlatform.UI_IUserInteraction.ShowUserMessage(message, caption, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Produces the localized prefix followed by the date and time as yyyyMMdd-HHmmss,
        /// zero-padded and on a 24-hour clock, so names sort by time.
        /// </summary>
        private string GetSaveImageAsDefaultName()
        {
            DateTime t = DateTime.Now;

            string s = string.Format("{0}-{1:D4}{2:D2}{3:D2}-{4:D2}{5:D2}{6:D2}",
                CalAppPlatform.Localizer.LOC("SAVE_IMAGE_AS_PREFIX"),
                t.Year, t.Month, t.Day,
                t.Hour, t.Minute, t.Second);

            return s;

        }

        /// <summary>
        /// Renders the window content to a bitmap.
        /// </summary>
        public RenderTargetBitmap GetWindowBitmap()
        {
            RenderTargetBitmap rtb = null;
            try
            {
                // Any option not listed below keeps the scale at 1.0.
                double scale = 1.0;
                switch (((WorkflowComponent)WindowLogic.WorkflowParent).MainAppContext.CurrentAppSettings.UI_Preferences.CopyImageResolution)
                {
                    case Preferences.CopyImageResolutionOptions.x50percent:
                        scale = 0.50;
                        break;
                    case Preferences.CopyImageResolutionOptions.x75percent:
                        scale = 0.75;
                        break;
                    case Preferences.CopyImageResolutionOptions.x100percent:
                        scale = 1.0;
                        break;
                    case Preferences.CopyImageResolutionOptions.x150percent:
                        scale = 1.50;
                        break;
                    case Preferences.CopyImageResolutionOptions.x200percent:
                        scale = 2.0;
                        break;
                    case Preferences.CopyImageResolutionOptions.x300percent:
                        scale = 3.0;
                        break;
                    case Preferences.CopyImageResolutionOptions.x400percent:
                        scale = 4.0;
                        break;
                }
                // At 150%, a 400x300 layout gives a 600x450-pixel bitmap at 144 DPI. Raising the
                // DPI with the pixel count keeps the logical size at 400x300 while adding detail.
                int w = (int)Math.Round(this.LayoutRoot.ActualWidth * scale);
                int h = (int)Math.Round(this.LayoutRoot.ActualHeight * scale);
                rtb = new RenderTargetBitmap(w, h, (96 * scale), (96 * scale), PixelFormats.Pbgra32);
                rtb.Render(this.LayoutRoot);

            }
            catch { }

            // This is null when anything above throws, for example when the layout has zero width
            // or height or WindowLogic is not set. The clipboard copy leaves the image out and the
            // save reports the error.
            return rtb;
        }

        /// <summary>
        /// Each of these menu handlers forwards to the matching ChildWindow operation and does
        /// nothing when no WindowLogic is set.
        /// </summary>
        private void HelpMnu_Click(object sender, RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                this.WindowLogic.GetWindowHelp();
            }
        }

        private void PropertiesMnu_Click(object sender, RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                this.WindowLogic.GetWindowProperties();
            }
        }

        /// <summary>
        /// Records where the press landed in the frame and the current transform offsets, then
        /// captures the mouse on the title bar. Capture keeps move events arriving even when the
        /// cursor leaves the frame during a fast drag.
        /// </summary>
        private void ChildWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            this.mouseLeftDownPoint = e.GetPosition(this);
            
            this.CurrentTop = this.RenderTransform.Value.OffsetY;
            this.CurrentLeft = this.RenderTransform.Value.OffsetX;

            this.mouseLeftDownWidth = this.ActualWidth;
            this.mouseLeftDownHeight = this.ActualHeight;
            this.IsMoving = true;

            TitleBar.CaptureMouse();

            Mouse.SetCursor(Cursors.SizeAll);
        }

        /// <summary>
        /// Ends move mode and releases the title bar's capture. Resizing is ended separately by
        /// Resize_End.
        /// </summary>
        private void ChildWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TitleBar.ReleaseMouseCapture();
            this.IsMoving = false;
            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// While in move mode and unlocked, places the window so the grab point follows the cursor,
        /// clamped so part of the frame stays on the canvas.
        /// </summary>
        private void ChildWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (WindowLogic == null)
                return;

            if (WindowLogic.BaseProps.IsLocked)
                return;

            if (IsMoving)
            {
                
                DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this);
                // Moving uses canvas coordinates, so a frame hosted in any other panel type does
                // not move.
                if (parent.GetType() != typeof(System.Windows.Controls.Canvas))
                {
                    return;
                }
                Canvas parentCanvas = (Canvas)parent;
                Point pos = e.GetPosition(parentCanvas);

                Point oldPos = this.mouseLeftDownPoint;
                // With an untransformed frame (offsets 0), grabbing at local x 20 and moving the
                // cursor to canvas x 150 gives newLeft 130, so the grab point stays under the
                // cursor.
                double newLeft = this.CurrentLeft + (pos.X - oldPos.X);
                double newTop = this.CurrentTop + (pos.Y - oldPos.Y);


                //keep some of the title bar on screen at all times by tweaking limits
                double offset = CURSOR_OFFSET_LARGE;
                // For a 400-wide frame, leftLim is -395, so at least 5 units stay visible on the
                // left. The right and bottom limits keep the left and top edges 5 units inside the
                // canvas, and the top edge cannot go above 0.
                double leftLim = (-1.0 * this.ActualWidth) + offset;
                if (newLeft < leftLim) newLeft = leftLim;

                double rightLim = parentCanvas.ActualWidth - offset;
                if (newLeft > rightLim)
                    newLeft = rightLim;

                if (newTop < 0)
                    newTop = 0;

                double topLim = parentCanvas.ActualHeight - offset;
                if (newTop > topLim)
                    newTop = topLim;

                this.WindowLogic.BaseProps.Left = newLeft;
                this.WindowLogic.BaseProps.Top = newTop;
                // Snapping runs after clamping, so the snapped position can differ slightly from
                // the clamped one.
                this.WindowLogic.SnapToGrid();
            }
        }

        private void SendToBackMnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WindowLogic != null)
            {
                this.WindowLogic.SendToBack();
            }
        }

        /// <summary>
        /// Each border handle must be a Rectangle, because sender is cast without a check here and
        /// in Resize and Resize_End.
        /// </summary>
        private void Resize_Begin(object sender, MouseButtonEventArgs e)
        {
            this.isResizing = true;
            ((System.Windows.Shapes.Rectangle)sender).CaptureMouse();
            e.Handled = true;
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            this.isResizing = false;
            ((System.Windows.Shapes.Rectangle)sender).ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Cursor position relative to the frame, set by Resize and then adjusted in place by the
        /// Resize_* helpers, which read and change these fields instead of taking arguments.
        /// </summary>
        private double _X = 0;
        private double _Y = 0;
        /// <summary>
        /// Dispatches on the handle's name. Corners call one width helper and one height helper;
        /// the two touch separate axes, so their order does not matter.
        /// </summary>
        private void Resize(object sender, MouseEventArgs e)
        {
            if (!this.isResizing || childWindowState != CalMAN_Workflow.WindowState.Restored)
                return;

            //Do not use Mouse.GetPosition() for resizing, as the mouse x,y location is 
            //in reference to the screen, whereas using e.getposition() is relative to 
            //this which is the child window container.
            _X = e.GetPosition(this).X;
            _Y = e.GetPosition(this).Y;

            // Top handles measure from below the title bar's top margin, so _Y counts from where
            // the title bar starts.
            if (((System.Windows.Shapes.Rectangle)sender).Name == "Rectangle_TopLeft" ||
                ((System.Windows.Shapes.Rectangle)sender).Name == "Rectangle_TopMiddle" ||
                ((System.Windows.Shapes.Rectangle)sender).Name == "Rectangle_TopRight")
                _Y = _Y - this.TitleBar.Margin.Top;

            switch (((System.Windows.Shapes.Rectangle)sender).Name)
            {
                case "Rectangle_TopLeft":
                    Resize_Width_Left();
                    Resize_Height_Top();
                    break;
                case "Rectangle_TopMiddle":
                    Resize_Height_Top();
                    break;
                case "Rectangle_TopRight":
                    Resize_Width_Right();
                    Resize_Height_Top();
                    break;
                case "Rectangle_MiddleLeft":
                    Resize_Width_Left();
                    break;
                case "Rectangle_MiddleRight":
                    Resize_Width_Right();
                    break;
                case "Rectangle_BottomLeft":
                    Resize_Width_Left();
                    Resize_Height_Bottom();
                    break;
                case "Rectangle_BottomMiddle":
                    Resize_Height_Bottom();
                    break;
                case "Rectangle_BottomRight":
                // The resize thumb acts like the bottom-right handle.
                case "ResizeThumb":
                    Resize_Width_Right();
                    Resize_Height_Bottom();
                    break;
                default:
                    MessageBox.Show("Error in Resize");
                    break;
            }
            if (this.WindowLogic != null)
                this.WindowLogic.SnapToGrid();
        }

        /// <summary>
        /// Here _X is how far the cursor sits left of (negative) or right of the left edge. Width
        /// changes by -_X and Left by +_X, so the right edge stays put.
        /// </summary>
        private void Resize_Width_Left()
        {
            // Bump in by cursor offset, to compensate for cursor image and questionable accuracy
            _X = _X - CURSOR_OFFSET_SMALL;

            if (this.WindowLogic != null)
            {
                // Cursor at -10 with width 300 gives _X -13, width 313, and Left moved 13 left. A
                // result outside MinWidth..MaxWidth is ignored, not clamped, so the edge stops.
                if (WindowLogic.BaseProps.ChildWidth - _X >= this.MinWidth && WindowLogic.BaseProps.ChildWidth - _X <= this.MaxWidth)
                {
                    WindowLogic.BaseProps.ChildWidth -= _X;
                    WindowLogic.BaseProps.Left += _X;
                }
            }
        }

        /// <summary>
        /// Here the cursor's x is the new width. A cursor at 295 gives width 300, and values
        /// outside MinWidth..MaxWidth are clamped to the nearest limit.
        /// </summary>
        private void Resize_Width_Right()
        {
            // Bump out by half cursor width, to adjust for early resizing as cursor moves off windowframe border, which by then
            // resizes much narrower than the cursor
            _X = _X + CURSOR_OFFSET_LARGE;

            if (this.WindowLogic != null)
            {
                if (_X < this.MinWidth)
                    WindowLogic.BaseProps.ChildWidth = this.MinWidth;
                else if (_X > this.MaxWidth)
                    WindowLogic.BaseProps.ChildWidth = this.MaxWidth;
                else
                    WindowLogic.BaseProps.ChildWidth = _X;
            }
        }

        /// <summary>
        /// Mirrors Resize_Width_Left on the vertical axis: height changes by -_Y and Top by +_Y, so
        /// the bottom edge stays fixed, and out-of-range results are ignored.
        /// </summary>
        private void Resize_Height_Top()
        {
            // Bump in by cursor offset, to compensate for cursor image and questionable accuracy
            _Y = _Y - CURSOR_OFFSET_SMALL;

            if (this.WindowLogic != null)
            {
                if (WindowLogic.BaseProps.ChildHeight - _Y >= this.MinHeight && WindowLogic.BaseProps.ChildHeight - _Y <= this.MaxHeight)
                {
                    WindowLogic.BaseProps.ChildHeight -= _Y;
                    WindowLogic.BaseProps.Top += _Y;
                }
            }
        }

        /// <summary>
        /// Mirrors Resize_Width_Right: the cursor's y plus 3 is the new height, clamped to
        /// MinHeight..MaxHeight.
        /// </summary>
        private void Resize_Height_Bottom()
        {
            // Bump out by cursor offset, to compensate for cursor image and questionable accuracy
            _Y = _Y + CURSOR_OFFSET_SMALL;
            if (this.WindowLogic != null)
            {
                if (_Y < this.MinHeight)
                    WindowLogic.BaseProps.ChildHeight = this.MinHeight;
                else if (_Y > this.MaxHeight)
                    WindowLogic.BaseProps.ChildHeight = this.MaxHeight;
                else
                    WindowLogic.BaseProps.ChildHeight = _Y;
            }
        }

        /// <summary>
        /// The handler is copied to a local first so a subscriber leaving between the null check
        /// and the call cannot make the call hit null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
