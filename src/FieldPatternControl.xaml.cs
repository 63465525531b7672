/*
 * Draws a test pattern as nested grids: a background grid filled with an average-picture-level
 * (APL) color, a gutter grid, and a swatch grid holding the pattern color. The swatch can be split
 * into rows and columns with grid lines drawn in a contrasting color. CurrentPattern and
 * ExpandLevels are dependency properties bound to the data context. A change to either of them, or
 * to IsFullScreen, re-runs UpdatePattern, which recomputes colors, margins and the title. In
 * full-screen mode the swatch shrinks to the pattern's window size as a percentage of the
 * control's area. For RGB patterns the background level is then solved so that the area-weighted
 * level matches the pattern's APL.
 */
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for FieldPatternControl.xaml
    /// </summary>
    public partial class FieldPatternControl : UserControl, IPatternControl, INotifyPropertyChanged, IDisposable, IForciblePattern
    {
        /// <summary>
        /// Both properties share UpdateTitleFromPattern as their change callback, so a new pattern
        /// or expand setting redraws the whole control, not just the title.
        /// </summary>
        public static readonly DependencyProperty CurrentPatternProperty = DependencyProperty.Register("CurrentPattern", typeof(ISourcePattern), typeof(FieldPatternControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(UpdateTitleFromPattern)));
        public static readonly DependencyProperty ExpandLevelsProperty = DependencyProperty.Register("ExpandLevels", typeof(bool), typeof(FieldPatternControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(UpdateTitleFromPattern)));

        private IPatternControlContainer _PatternContainer;

        public FieldPatternControl()
        {
            InitializeComponent();
            // These bindings have no Source and resolve against the inherited DataContext.
            // patternControl_DataContextChanged later replaces them with bindings that point at
            // the container directly.
            BindingOperations.SetBinding(this, FieldPatternControl.CurrentPatternProperty, new Binding("CurrentPattern"));
            MultiBinding expandLevelsBinding = new MultiBinding();
            expandLevelsBinding.Converter = new MultiBoolConverter();
            // ExpandLevels starts as the container's expand check combined by MultiBoolConverter
            // with whether MetadataMode equals None.
            expandLevelsBinding.Bindings.Add(new Binding("ExpandLevelsProp.EffectiveCheck"));
            expandLevelsBinding.Bindings.Add(new Binding("MetadataMode") { Converter = new EnumMatchToBooleanConverter(), ConverterParameter = HDRMetadataModes.None });
            BindingOperations.SetBinding(this, FieldPatternControl.ExpandLevelsProperty, expandLevelsBinding);

            // The event is static, so it holds a reference to this control until Dispose removes
            // the handler.
            CalPatternSource.PatternRedrawRequest += CalPatternSource_PatternRedrawRequest;
            
        }

        private void CalPatternSource_PatternRedrawRequest(object sender, EventArgs e)
        {
            // A redraw happens only when a container is present, it reports calibration use, and
            // the control is visible; with no container nothing is drawn.
            bool isForCalibraton = false;
            if(this._PatternContainer != null)
            {
                isForCalibraton = _PatternContainer.IsForCalibration.EffectiveCheck;
            }
            if (this.IsVisible && isForCalibraton)
            {
                Util.DoAllDrawEvents(this.Dispatcher);
            }
        }

        private bool _IsFullScreen;
        public bool IsFullScreen
        {
            get
            {
                return _IsFullScreen;
            }
            set
            {
                if (value != _IsFullScreen)
                {
                    _IsFullScreen = value;
                    // The grids are resized before listeners hear about the change.
                    UpdatePattern();
                    OnPropertyChanged("IsFullScreen");
                }
            }
        }

        public ISourcePattern CurrentPattern
        {
            get { return (ISourcePattern)GetValue(CurrentPatternProperty); }
            set { SetValue(CurrentPatternProperty, value); }
        }

        public bool ExpandLevels
        {
            get { return (bool)GetValue(ExpandLevelsProperty); }
            set {
                SetValue(ExpandLevelsProperty, value);
            }
        }

        static private void UpdateTitleFromPattern(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            FieldPatternControl _this = obj as FieldPatternControl;
            if (_this != null) {
                System.Action update = new System.Action(() => { _this.UpdatePattern(); });
                // Property-change callbacks run on the control's own thread, so Invoke on that
                // thread's dispatcher runs the update at once, before the setter returns.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(update);
            }
        }

        public void UpdatePattern()
        {
            bool expand = this.ExpandLevels;
            this.GutterGrid.Background = new SolidColorBrush(Colors.Black);
            // In any metadata mode other than None, levels are never expanded, whatever
            // ExpandLevels says.
            if(this.DataContext is IPatternControlContainer && (this.DataContext as IPatternControlContainer).MetadataMode != HDRMetadataModes.None)
            {
                expand = false;
            }

            // With no pattern, only the black gutter reset above is applied; margins, colors and
            // title keep their previous values.
            if (this.CurrentPattern == null) { return; }
            string titleBase = Localizer.LOC("PATTERN_RGB_TRIPLET");
            SolidColorBrush swatchColor = GetSwatchColor(this.CurrentPattern, expand);
            SolidColorBrush aplColor = new SolidColorBrush(Colors.Black);

            //First, adjust windowSize
            if (IsFullScreen == true)
            {
                if (CurrentPattern is RGB_SourcePattern)
                {
                    var pattern = CurrentPattern as RGB_SourcePattern;
                    //Size the main window
                    SetPatternSizes(pattern.ActualWindowSize);
                    
                    double windowSize = pattern.ActualWindowSize;
                    // The window, a 4 percent gutter and the APL background together fill 100
                    // percent of the area. For example, a 10 percent window leaves 100 - (10 + 4)
                    // = 86 percent for the background.
                    double aplWindowArea = 100 - (windowSize + aplGutterAreaDefault);
                    double aplLevel = pattern.Apl;
                    aplColor = GetAPL_Color(pattern, aplLevel, aplWindowArea, windowSize, expand);

                }
                else
                {
                    // Non-RGB patterns are sized by CommandWindowSize but keep a black background.
                    SetPatternSizes(this.CurrentPattern.CommandWindowSize);
                }
            }
            else
            {
                // Outside full screen the swatch fills the whole control and the background stays
                // black.
                SetPatternSizes(100);
            }

            this.BackgroundGrid.Background = aplColor;
            this.SwatchGrid.Background = swatchColor;
            aplColor.Freeze();

            int rows = 1;
            int cols = 1;
            if(CurrentPattern is RGB_SourcePattern)
            {
                // Counts below 1 are raised to 1, so a zero or negative row or column count gives
                // a single cell.
                rows = Math.Max((CurrentPattern as RGB_SourcePattern).Rows,1);
                cols = Math.Max((CurrentPattern as RGB_SourcePattern).Cols,1);
            }

            this.SwatchGrid.ColumnDefinitions.Clear();
            this.SwatchGrid.RowDefinitions.Clear();
            // Grid lines are drawn only when there is more than one cell. A single cell keeps
            // custom lines switched on but at zero thickness.
            if(rows > 1 || cols > 1)
            {
                for(int i = 0; i < rows; i++)
                {
                    this.SwatchGrid.RowDefinitions.Add(new RowDefinition());
                }
                for(int i = 0; i < cols; i++)
                {
                    this.SwatchGrid.ColumnDefinitions.Add(new ColumnDefinition());
                }
                SolidColorBrush lineColor = GetLineColor(CurrentPattern);
                SwatchGrid.GridLineBrush = lineColor;
                SwatchGrid.GridLineThickness = 1;
                SwatchGrid.ShowCustomGridLines = true;

            }else
            {
                SwatchGrid.ShowCustomGridLines = true;
                SwatchGrid.GridLineThickness = 0;
            }
            bool isMetaData = false;
            if (this.DataContext is IPatternControlContainer)
            {
                isMetaData = (this.DataContext as IPatternControlContainer).MetadataMode != HDRMetadataModes.None;
            }
            // In metadata mode the gutter takes the APL color instead of black, so the only black
            // area disappears.
            if (isMetaData)
            {
                GutterGrid.Background = aplColor;
            }else
            {
                GutterGrid.Background = new SolidColorBrush(Colors.Black);
            }
            // The title ends with the swatch's byte values, for example "- 255,128,0".
            this.patternControl.PatternTitle = titleBase + string.Format(" - {0},{1},{2}", swatchColor.Color.R, swatchColor.Color.G, swatchColor.Color.B);
        }

        const int aplWindowAreaDefault = 6;
        /// <summary>
        /// Percentage of the control's area given to the gutter ring around the window.
        /// </summary>
        const int aplGutterAreaDefault = 4;
        const int aplBorderAreaDefault = 90;

        private void SetPatternSizes(double windowSize)
        {

            int margin = 0;
            // A size of 100 means the swatch covers the whole control, so every margin is zero.
            if (windowSize == 100)
            {
                this.GutterGrid.Margin = new Thickness(0, 0, 0, 0);
                this.SwatchGrid.Margin = new Thickness(0,0,0,0);
                return;
            }

            margin = aplGutterAreaDefault;

            double ratio = this.ActualWidth / this.ActualHeight;
            double density = this.ActualWidth * this.ActualHeight;
            int hMargin, vMargin;
            // Inner and outer rectangles come from the same calculation. For example, on a
            // 1000x500 control with a window of 10, the inner margins are 341 and 170, and the
            // outer margins (14 percent) are 312 and 156.
            GetRectangeSize(windowSize, ratio, density, out hMargin, out vMargin);
            int outerHMargin, outerVMargin;
            GetRectangeSize(windowSize + margin, ratio, density, out outerHMargin, out outerVMargin);

            //Set the margins
            this.GutterGrid.Margin = new Thickness(outerHMargin, outerVMargin, outerHMargin, outerVMargin);
            // The swatch margins are inner minus outer margins, 29 and 14 in the example above.
            this.SwatchGrid.Margin = new Thickness(hMargin - outerHMargin, vMargin - outerVMargin, hMargin - outerHMargin, vMargin - outerVMargin);
        }

        private void GetRectangeSize(double targetArea, double widthRatio, double totalArea, out int widthMargin, out int heightMargin)
        {

            // Solving width times height equal to targetArea percent of totalArea, with width
            // equal to height times the ratio, keeps the control's aspect ratio. Margins are then
            // truncated to whole units.
            double height = Math.Sqrt(targetArea / 100 * totalArea / widthRatio);
            double width = height * widthRatio;

            widthMargin = (int)((this.ActualWidth - width) / 2);
            heightMargin = (int)((this.ActualHeight - height) / 2);
        }

        private static SolidColorBrush GetAPL_Color(RGB_SourcePattern pattern, double aplLevel, double aplPercent, double patternPercent, bool expand)
        {
            double r = Utility.GetPercentActualFromBit(pattern.RedLevel, pattern.Is8Bit, pattern.IsVideoLevel);
            double g = Utility.GetPercentActualFromBit(pattern.GreenLevel, pattern.Is8Bit, pattern.IsVideoLevel);
            double b = Utility.GetPercentActualFromBit(pattern.BlueLevel, pattern.Is8Bit, pattern.IsVideoLevel);

            // Negative results are clamped to 0. Example: APL 20 with a full-level window of 10
            // percent over 86 percent of background gives (20 - 10) / 0.86 = 11.6. APL 5 would
            // give (5 - 10) / 0.86, which becomes 0.
            double stimR = Math.Max(0, BalanceColor(r, patternPercent, aplPercent, aplLevel));
            double stimG = Math.Max(0, BalanceColor(g, patternPercent, aplPercent, aplLevel));
            double stimB = Math.Max(0, BalanceColor(b, patternPercent, aplPercent, aplLevel));

            // Output uses video levels only when levels are not expanded and the pattern itself
            // uses video levels.
            bool videoLevels = (expand == false && pattern.IsVideoLevel == true);

            byte redLevel = (byte)Utility.GetBitFromPercent(stimR, true, videoLevels);
            byte greenLevel = (byte)Utility.GetBitFromPercent(stimG, true, videoLevels);
            byte blueLevel = (byte)Utility.GetBitFromPercent(stimB, true, videoLevels);

            return new SolidColorBrush(Color.FromRgb(redLevel, greenLevel, blueLevel));

        }

        private static double BalanceColor(double patternStim, double patternSize, double aplArea, double aplTarget)
        {
            double patternFrac = patternSize / 100;
            double aplFrac = aplArea / 100;
            // This solves patternStim * patternFrac + result * aplFrac = aplTarget, so the black
            // gutter adds nothing to the average.
            return (aplTarget - (patternStim * patternFrac)) / aplFrac;
        }

        private static SolidColorBrush GetSwatchColor(ISourcePattern pattern, bool expand)
        {
            // Non-RGB patterns get a black swatch.
            Color swatchColor = Color.FromRgb(0, 0, 0);
            var rgbPattern = pattern as RGB_SourcePattern;
            if (rgbPattern != null)
            {
                bool videoLevels = pattern.IsVideoLevel;
                bool is8Bit = rgbPattern.Is8Bit;
                swatchColor = Color.FromRgb(Utility.PercentToPCLevelByte(rgbPattern.RedLevel, is8Bit, videoLevels, expand),
                    Utility.PercentToPCLevelByte(rgbPattern.GreenLevel, is8Bit, videoLevels, expand),
                    Utility.PercentToPCLevelByte(rgbPattern.BlueLevel, is8Bit, videoLevels, expand));
            }
            return new SolidColorBrush(swatchColor);
        }

        private static SolidColorBrush GetLineColor(ISourcePattern pattern)
        {
            Color lineColor = Colors.White;
            var rgbPattern = pattern as RGB_SourcePattern;
            if (rgbPattern != null)
            {
                double curRed = Utility.GetPercentActualFromBit(rgbPattern.RedLevel, rgbPattern.Is8Bit, rgbPattern.IsVideoLevel) / 100;
                double curGreen = Utility.GetPercentActualFromBit(rgbPattern.GreenLevel, rgbPattern.Is8Bit, rgbPattern.IsVideoLevel) / 100;
                double curBlue = Utility.GetPercentActualFromBit(rgbPattern.BlueLevel, rgbPattern.Is8Bit, rgbPattern.IsVideoLevel) / 100;

                // This approximates luminance with a 2.2 power curve weighted 0.22, 0.7 and 0.08.
                // A 70 percent gray gives about 0.46, above 0.35, so the lines are black; a 50
                // percent gray gives about 0.22, so they stay white.
                double redLum = Math.Pow(curRed, 2.2) * .22;
                double greenLum = Math.Pow(curGreen, 2.2) * .7;
                double blueLum = Math.Pow(curBlue, 2.2) * .08;
                double lum = redLum + blueLum + greenLum;
                if(lum > .35)
                {
                    lineColor = Colors.Black;
                }
            }
            return new SolidColorBrush(lineColor);
        }

        private void patternControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _PatternContainer = this.DataContext as IPatternControlContainer;
            // These bindings take the container as an explicit Source. ExpandLevels now follows
            // only the container's expand check, replacing the multi-binding; UpdatePattern still
            // turns expansion off in metadata mode.
            BindingOperations.SetBinding(this, FieldPatternControl.CurrentPatternProperty, new Binding("CurrentPattern") { Source = _PatternContainer });
            BindingOperations.SetBinding(this, FieldPatternControl.ExpandLevelsProperty, new Binding("ExpandLevelsProp.EffectiveCheck") { Source = _PatternContainer });
        }

        //IPatternControl Interface stuff

        private string _PatternTitle;
        public string PatternTitle
        {
            get { return _PatternTitle; }
            set
            {
                if (value != _PatternTitle)
                {
                    _PatternTitle = value;
                    OnPropertyChanged("PatternTitle");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region IDisposable
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The static event handler is removed only on the disposing path, not from the finalizer.
        /// The _disposed flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    CalPatternSource.PatternRedrawRequest -= CalPatternSource_PatternRedrawRequest;
                }
                _disposed = true;
            }
        }

        ~FieldPatternControl()
        {
            Dispose(false);
        }

        #endregion
    }
}
