/*
 * Shows one of several pattern controls, chosen by the view model's PatternWindowType, and lays an
 * Image over it that carries a processed copy of the rendered pattern. The view model's
 * PatternWindowType reaches CurrentPatternTypeProperty through a binding, and its callback swaps
 * the child control in containerGrid. A CurrentPattern change on the view model flows through
 * UpdatePattern, which pushes the pattern into the active control and then runs
 * UpdatePatternImage. That method captures the control with RenderTargetBitmap and applies either
 * a virtual LUT or an ICC conversion, and then, in full screen with an HDR metadata mode, Dolby
 * Vision processing. CurrentPatternControl, PatternImage and the reused writeableBitmap and
 * iccImage are shared across these paths.
 */
using Cal.CalIO;
using CalMAN_Workflow;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CalUI
{
    /// <summary>
    /// Raises PropertyChanged for IsFullScreen, CurrentPatternControl and PatternImage;
    /// CurrentPatternType is a dependency property instead.
    /// </summary>
    public class PatternWindowControl : UserControl, INotifyPropertyChanged
    {
        #region Field patterns

        /// <summary>
        /// Default pattern control, used for any type without its own case; it is the only control
        /// that receives IsFullScreen and the only one excluded from the virtual LUT path.
        /// </summary>
        private FieldPatternControl thePatterns = new FieldPatternControl();
        private AnsiPatternControl ansiPatterns = new AnsiPatternControl();
        private BrightnessContrastPatternControl brightPattern = new BrightnessContrastPatternControl();

        private GrayscaleRampPatternControl rampsPattern = new GrayscaleRampPatternControl();

        private ColorTintControl tintPattern = new ColorTintControl();

        private ImagePattern imagePattern = new ImagePattern();

        /// <summary>
        /// Stays null until BrightnessRamps is first selected.
        /// </summary>
        private BrightnessRampsControl brightnessRampPattern;

        private CCRA_ContrastControl cornerContrastPattern = new CCRA_ContrastControl();

        #endregion

        /// <summary>
        /// Registered under the name "CurrentPatternTypeProperty", with FieldControl as default, so
        /// the callback runs only when the bound value differs from the current one.
        /// </summary>
        public static DependencyProperty CurrentPatternTypeProperty = DependencyProperty.Register("CurrentPatternTypeProperty", typeof(PatternWindowTypes), typeof(PatternWindowControl), new PropertyMetadata(PatternWindowTypes.FieldControl, UpdateSelectedItemCallback));

        /// <summary>
        /// Holds the active pattern control plus a Border with iccImage; both are replaced whenever
        /// the active control changes.
        /// </summary>
        Grid containerGrid = new Grid();

        private ICC_Manager iccManager = new ICC_Manager();

        public PatternWindowControl()
        {
            // Path starts at DataContext with Source set to this control, so the binding follows
            // whatever DataContext is assigned later.
            Binding iuBind = new Binding("DataContext.PatternWindowType");
            iuBind.Source = this;
            this.SetBinding(PatternWindowControl.CurrentPatternTypeProperty, iuBind);

            iuBind = new Binding("DataContext.CurrentPattern");
            iuBind.Source = this;
            // brightPattern and imagePattern get the same binding again in UpdateSeletedItem when
            // they are selected.
            brightPattern.SetBinding(BrightnessContrastPatternControl.CurrentPatternProperty, iuBind);

            iuBind = new Binding("DataContext.CurrentPattern");
            iuBind.Source = this;
            imagePattern.SetBinding(ImagePattern.CurrentPatternProperty, iuBind);

            this.DataContextChanged += PatternWindowControl_DataContextChanged;

            this.Content = containerGrid;
        }

        /// <summary>
        /// Remembers the subscribed view model so its handler can be removed when DataContext
        /// changes.
        /// </summary>
        private IPatternControlContainer lastVM = null;

        private void PatternWindowControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Without this the previous view model would keep redrawing this control after being
            // replaced.
            if (lastVM != null)
            {
                lastVM.PropertyChanged -= lastVM_PropertyChanged;
            }

            if (this.DataContext is IPatternControlContainer)
            {
                lastVM = this.DataContext as IPatternControlContainer;
                lastVM.PropertyChanged += lastVM_PropertyChanged;

                // Builds a change event with old value null from the new context's type so the
                // matching control is shown at once; forceUpdate is false, so no forced redraw or
                // dispatcher pumping happens here.
                UpdateSeletedItem(new DependencyPropertyChangedEventArgs(CurrentPatternTypeProperty, null, (this.DataContext as IPatternControlContainer).PatternWindowType), false);
            }
        }

        private void lastVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored; only a new pattern triggers a redraw.
            if (e.PropertyName == "CurrentPattern")
            {
                UpdatePattern();
            }
        }

        private void UpdatePattern()
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so this method can be entered
            // from another thread and still read IsVisible.
            bool isVisible = this.Dispatcher.Invoke(() => this.IsVisible);

            // Nothing is redrawn while hidden or when IsForCalibration.EffectiveCheck is false.
            if (isVisible && lastVM.IsForCalibration.EffectiveCheck)
            {
                this.Dispatcher.Invoke(
                    delegate ()
                    {
                        this.CurrentPatternControl.CurrentPattern = lastVM.CurrentPattern;
                    });

                // Drawing work on the control's dispatcher is processed between assigning the
                // pattern and capturing it, and again after the capture; the order assign,
                // process, capture must be kept so the capture reflects the new pattern.
                Util.DoAllDrawEvents(((UserControl)CurrentPatternControl).Dispatcher);

                this.Dispatcher.Invoke(
                delegate ()
                {
                    this.UpdatePatternImage();
                });

                Util.DoAllDrawEvents(((UserControl)CurrentPatternControl).Dispatcher);
            }
        }

        WriteableBitmap writeableBitmap = null;
        Image iccImage = null;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Changing it re-runs UpdatePattern, because the Dolby Vision step in UpdatePatternImage
        /// applies only in full screen.
        /// </summary>
        private bool _IsFullScreen = false;
        public bool IsFullScreen
        {
            get { return _IsFullScreen; }
            set
            {
                if (value != _IsFullScreen)
                {
                    _IsFullScreen = value;
                    thePatterns.IsFullScreen = value;
                    UpdatePattern();
                    OnPropertyChanged("IsFullScreen");
                }
            }
        }

        /// <summary>
        /// Every assigned value is also a UserControl; the casts to UserControl elsewhere rely on
        /// that.
        /// </summary>
        private IPatternControl _currentPatternControl = null;
        public IPatternControl CurrentPatternControl
        {
            get
            {
                return _currentPatternControl;
            }

            set
            {
                if (value != _currentPatternControl)
                {
                    _currentPatternControl = value;
                    OnPropertyChanged("CurrentPatternControl");
                }
            }
        }

        /// <summary>
        /// Null means the overlay Image shows nothing and the pattern control underneath stays
        /// visible.
        /// </summary>
        private BitmapSource _PatternImage = null;
        public BitmapSource PatternImage
        {
            get
            {
                return _PatternImage;
            }

            set
            {
                if (value != _PatternImage)
                {
                    _PatternImage = value;
                    OnPropertyChanged("PatternImage");
                }
            }
        }

        public PatternWindowTypes CurrentPatternType
        {
            get { return (PatternWindowTypes)GetValue(CurrentPatternTypeProperty); }
            set { SetValue(CurrentPatternTypeProperty, value); }
        }

        private static void UpdateSelectedItemCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PatternWindowControl).UpdateSeletedItem(e, true);
        }

        private void UpdateSeletedItem(DependencyPropertyChangedEventArgs e, bool forceUpdate)
        {
            // A null NewValue makes the unboxing throw; the exception is swallowed and 0 goes
            // through the switch, where any value without a case lands in default and shows
            // thePatterns.
            PatternWindowTypes newTypes = 0;
            try
            {
                newTypes = (PatternWindowTypes)(e.NewValue);
            }
            catch { }

            // The previous control is kept so the grid is rebuilt only on a real swap.
            IPatternControl temp = CurrentPatternControl;

            switch (newTypes)
            {
                case PatternWindowTypes.BrightnessContrast:
                    this.CurrentPatternControl = brightPattern;

                    // Re-applied each time this type is chosen, so the control follows
                    // DataContext.CurrentPattern again.
                    Binding iuBind = new Binding("DataContext.CurrentPattern");
                    iuBind.Source = this;
                    brightPattern.SetBinding(BrightnessContrastPatternControl.CurrentPatternProperty, iuBind);
                    break;

                case PatternWindowTypes.GrayscaleRamps:
                    this.CurrentPatternControl = rampsPattern;
                    break;

                case PatternWindowTypes.ColorTints:
                    this.CurrentPatternControl = tintPattern;
                    break;

                case PatternWindowTypes.Video:
                    this.CurrentPatternControl = imagePattern;

                    Binding bind = new Binding("DataContext.CurrentPattern");
                    bind.Source = this;
                    imagePattern.SetBinding(ImagePattern.CurrentPatternProperty, bind);
                    break;

                case PatternWindowTypes.BrightnessRamps:
                    // Made on first use: it draws through the application's display LUT.
                    this.CurrentPatternControl = brightnessRampPattern ?? (brightnessRampPattern = new BrightnessRampsControl(CheckBoxProperty.WorkflowContext));
                    break;

                case PatternWindowTypes.CornerContrast:
                    this.CurrentPatternControl = cornerContrastPattern;
                    break;

                case PatternWindowTypes.AnsiChecker:
                    this.CurrentPatternControl = ansiPatterns;
                    break;

                default:
                    this.CurrentPatternControl = thePatterns;
                    break;
            }

            // A new Border and Image are made on each swap; z-index 10 puts the processed image
            // over the pattern control at 1.
            if (temp != CurrentPatternControl)
            {
                containerGrid.Children.Clear();

                containerGrid.Children.Add(CurrentPatternControl as UserControl);

                Border theContainer = new Border();

                iccImage = new Image();
                iccImage.Source = PatternImage;
                iccImage.HorizontalAlignment = HorizontalAlignment.Stretch;
                iccImage.VerticalAlignment = VerticalAlignment.Stretch;
                theContainer.Child = iccImage;

                containerGrid.Children.Add(theContainer);

                Panel.SetZIndex(CurrentPatternControl as UserControl, 1);
                Panel.SetZIndex(theContainer, 10);

                this.UpdateLayout();
            }

            // Only the dependency-property path forces a redraw; IForciblePattern controls redraw
            // themselves before the capture.
            if (forceUpdate)
            {
                if (CurrentPatternControl is IForciblePattern)
                {
                    (CurrentPatternControl as IForciblePattern).UpdatePattern();
                }

                Util.DoAllDrawEvents(((UserControl)CurrentPatternControl).Dispatcher, DispatcherPriority.Normal);
            }

            // Runs on every call, so the overlay is refreshed even when the control did not
            // change.
            this.UpdatePatternImage();

            if (forceUpdate)
            {
                Util.DoAllDrawEvents(((UserControl)CurrentPatternControl).Dispatcher, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Needs a visible parent window and an IPatternControlContainer context, else clears the
        /// image. A non-unity virtual LUT wins over ICC, except for FieldPatternControl, which
        /// falls through to the ICC check; with neither, the image is cleared before the Dolby
        /// Vision step.
        /// </summary>
        public void UpdatePatternImage()
        {
            Window parentWindow = Window.GetWindow(this);
            var patternContext = this.DataContext as IPatternControlContainer;

            if ((parentWindow != null) && (parentWindow.IsVisible) && (patternContext != null))
            {
                if ((patternContext.CurrentVirtualLUT != null) && (!patternContext.CurrentVirtualLUT.IsUnity) && (!(CurrentPatternControl is FieldPatternControl)))
                {
                    PatternImage = PatternWindowControl.CreateLuttedBitmap(patternContext, CurrentPatternControl as UserControl);
                }
                else if (patternContext.UseICC && (CurrentPatternControl is UserControl))
                {
                    BitmapSource renderedSource_Final = PatternWindowControl.CreateICCBitmap(parentWindow, patternContext, iccManager, CurrentPatternControl as UserControl);

                    if (renderedSource_Final == null)
                    {
                        PatternImage = null;
                    }
                    else
                    {
                        // The bitmap is reused while size, DPI, format and palette match, and
                        // reallocated otherwise.
                        if ((writeableBitmap == null) ||
                                (writeableBitmap.PixelWidth != renderedSource_Final.PixelWidth) ||
                                (writeableBitmap.PixelHeight != renderedSource_Final.PixelHeight) ||
                                (writeableBitmap.DpiX != renderedSource_Final.DpiX) ||
                                (writeableBitmap.DpiY != renderedSource_Final.DpiY) ||
                                (writeableBitmap.Format != renderedSource_Final.Format) ||
                                (writeableBitmap.Palette != renderedSource_Final.Palette))
                        {
                            writeableBitmap = new WriteableBitmap(
                                renderedSource_Final.PixelWidth,
                                renderedSource_Final.PixelHeight,
                                renderedSource_Final.DpiX,
                                renderedSource_Final.DpiY,
                                renderedSource_Final.Format,
                                renderedSource_Final.Palette);
                        }

                        // For example 1920 px of Pbgra32 (32 bits) gives 1920 * 32 / 8 = 7680
                        // bytes per row, and 1080 rows need 8,294,400 bytes.
                        var stride = renderedSource_Final.PixelWidth * renderedSource_Final.Format.BitsPerPixel / 8;

                        var pixels = new byte[stride * renderedSource_Final.PixelHeight];

                        renderedSource_Final.CopyPixels(pixels, stride, 0);

                        writeableBitmap.WritePixels(new Int32Rect(0, 0, renderedSource_Final.PixelWidth, renderedSource_Final.PixelHeight), pixels, stride, 0);

                        // On reuse this is the same object, so the setter's reference check raises
                        // no PropertyChanged; the new pixels reach the screen through WritePixels
                        // and the iccImage.Source assignment below.
                        PatternImage = writeableBitmap;
                    }
                }
                else
                {
                    PatternImage = null;
                }

                string patternName = null;

                // patternName stays null when there is no current pattern, which still passes the
                // DV_CHECK test.
                if (CurrentPatternControl.CurrentPattern != null)
                {
                    patternName = CurrentPatternControl.CurrentPattern.Command;
                }

                // Applies only to HDR10, HLG and both Dolby modes, only in full screen, and never
                // to the DV_CHECK pattern; a null result keeps the previous image.
                if ((patternContext.MetadataMode == HDRMetadataModes.HDR10 ||
                    patternContext.MetadataMode == HDRMetadataModes.HLG ||
                    patternContext.MetadataMode == HDRMetadataModes.Dolby_Cinema ||
                    patternContext.MetadataMode == HDRMetadataModes.Dolby_HomeEnt)
                    && patternName != "DV_CHECK" && this.IsFullScreen)
                {
                    BitmapSource dvBitmap = PatternWindowControl.CreateDolbyVisionBitmap(patternContext, CurrentPatternControl as UserControl, PatternImage);

                    if (dvBitmap != null)
                    {
                        PatternImage = dvBitmap;
                    }
                }
            }
            else
            {
                PatternImage = null;
            }

            // iccImage is null until the first control swap has built the overlay.
            if (iccImage != null)
            {
                iccImage.Source = PatternImage;
            }

            // Forces a collection on every call; each call allocates a full-size render target and
            // pixel buffer.
            System.GC.Collect();
        }

        /// <summary>
        /// When the control has a size it is rendered afresh, so the LUT or ICC result is not what
        /// gets processed; a zero-size control falls back to currentBitmap, which may be null.
        /// Levels count as video only if the pattern is video level and ExpandLevelsProp is not
        /// checked.
        /// </summary>
        private static BitmapSource CreateDolbyVisionBitmap(IPatternControlContainer patternContext, UserControl patternControl, BitmapSource currentBitmap)
        {
            BitmapSource finalBitmap = null;

            if ((patternControl != null) &&
                 (patternControl.ActualWidth > 0) &&
                 (patternControl.ActualHeight > 0))
            {
                // At 96 DPI one device-independent unit is one pixel; an ActualWidth of 1919.6
                // gives 1920.
                RenderTargetBitmap rtBitmap = new RenderTargetBitmap((int)Math.Round(patternControl.ActualWidth), (int)Math.Round(patternControl.ActualHeight), 96, 96, PixelFormats.Pbgra32);

                rtBitmap.Render(patternControl);
                finalBitmap = rtBitmap;
            }
            else
            {
                finalBitmap = currentBitmap;
            }

            return PatternImageProcessor.AddDolbyHDR(finalBitmap, PatternImageProcessor.HDR_Mode_To_DV_Mode(patternContext.MetadataMode), patternContext.GamutOptions.UI_Options.DV_Config, patternContext.CurrentPattern.IsVideoLevel && !patternContext.ExpandLevelsProp.EffectiveCheck);
        }

        /// <summary>
        /// Profiles are picked by window, gamut options and the pattern's MinY and MaxY; returns
        /// null when the control has no size.
        /// </summary>
        private static BitmapSource CreateICCBitmap(Window parentWindow, IPatternControlContainer patternContext, ICC_Manager iccManager, UserControl patternControl)
        {
            Uri deviceICC, sourceICC;
            BitmapSource finalBitmap = null;

            iccManager.GetICCs(parentWindow, patternContext.GamutOptions, patternContext.CurrentPattern.MinY, patternContext.CurrentPattern.MaxY, out deviceICC, out sourceICC);

            // Rendering runs on the control's own dispatcher, since WPF objects may only be used
            // on the thread that owns them.
            patternControl.Dispatcher.Invoke(
                delegate ()
                {
                    if ((patternControl != null) &&
                        (patternControl.ActualWidth > 0) &&
                        (patternControl.ActualHeight > 0))
                    {
                        RenderTargetBitmap rtBitmap = new RenderTargetBitmap((int)Math.Round(patternControl.ActualWidth), (int)Math.Round(patternControl.ActualHeight), 96, 96, PixelFormats.Pbgra32);

                        rtBitmap.Render(patternControl);
                        finalBitmap = GenerateICC_Image(rtBitmap, deviceICC, sourceICC);
                    }
                });

            return finalBitmap;
        }

        /// <summary>
        /// Same capture as the ICC path, but the bitmap goes through the view model's virtual LUT
        /// with the pattern's video-level flag.
        /// </summary>
        private static BitmapSource CreateLuttedBitmap(IPatternControlContainer patternContext, UserControl patternControl)
        {
            BitmapSource finalBitmap = null;
            patternControl.Dispatcher.Invoke(
                delegate ()
                {
                    if ((patternControl != null) &&
                        (patternControl.ActualWidth > 0) &&
                        (patternControl.ActualHeight > 0))
                    {
                        RenderTargetBitmap rtBitmap = new RenderTargetBitmap((int)Math.Round(patternControl.ActualWidth), (int)Math.Round(patternControl.ActualHeight), 96, 96, PixelFormats.Pbgra32);

                        rtBitmap.Render(patternControl);
                        finalBitmap = GenerateLutImage(rtBitmap, patternContext.CurrentVirtualLUT, patternContext.CurrentPattern.IsVideoLevel);
                    }
                });

            return finalBitmap;
        }

        /// <summary>
        /// Converts from the content profile to the display profile with Pbgra32 output; only the
        /// contexts built from the ICC URIs reach the conversion.
        /// </summary>
        private static ColorConvertedBitmap GenerateICC_Image(RenderTargetBitmap imageSource, Uri displayICC, Uri contentICC)
        {
            ColorContext displayContext = new ColorContext(imageSource.Format);
            ColorContext contentContext = new ColorContext(imageSource.Format);

            contentContext = new ColorContext(contentICC);
            displayContext = new ColorContext(displayICC);

            return new ColorConvertedBitmap(imageSource, contentContext, displayContext, PixelFormats.Pbgra32);
        }

        private static BitmapSource GenerateLutImage(RenderTargetBitmap imageSource, PatternAdaptive3D_Spline virtualLUT, bool isVideo)
        {
            return PatternImageProcessor.CookVirtualLUT(imageSource, virtualLUT, isVideo);
        }

        BitmapSource AddDolbyHDR(BitmapSource source)
        {

            return source;
        }

        /// <summary>
        /// Copying the delegate to a local keeps it from turning null between the check and the
        /// call if a handler unsubscribes on another thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
