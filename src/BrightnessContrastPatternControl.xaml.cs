/*
 * Supplies the data for a nine-block gray test pattern that switches between a near-black and a
 * near-white set. Each ContrastBlock holds one gray level and a frozen brush painted with that
 * level, and BlockPattern groups nine blocks with a background and text brush. The control keeps
 * one BlockPattern for dark levels and one for light levels. When the CurrentPattern dependency
 * property changes, the pattern's command string picks which set becomes the canvas DataContext.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// One gray swatch: Name shows the level as text and BlockColor paints R, G and B all equal to
    /// the level, so level 8 gives RGB(8,8,8) labelled "8".
    /// </summary>
    public class ContrastBlock
    {
        public byte Level { get; set; }
        System.Windows.Media.SolidColorBrush _blockBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

        public ContrastBlock(byte level)
        {
            this.Level = level;
            // The black brush from the field initializer is replaced here. Freezing makes the
            // brush read-only, so any later attempt to change it throws.
            _blockBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(this.Level, this.Level, this.Level));
            _blockBrush.Freeze();
        }

        public string Name
        {
            get
            {
                return Level.ToString();
            }

        }

        public System.Windows.Media.SolidColorBrush BlockColor
        {
            get { return _blockBrush; }
        }
    }

    /// <summary>
    /// Nine blocks plus the brushes that the XAML binds to. Which of the two sets is shown depends
    /// only on which instance becomes the canvas DataContext.
    /// </summary>
    public class BlockPattern
    {
        public System.Windows.Media.SolidColorBrush BlocksBackground { get; set; }

        public System.Windows.Media.SolidColorBrush TextForeground { get; set; }

        public ContrastBlock Block1 { get; set; }

        public ContrastBlock Block2 { get; set; }

        public ContrastBlock Block3 { get; set; }

        public ContrastBlock Block4 { get; set; }

        public ContrastBlock Block5 { get; set; }

        public ContrastBlock Block6 { get; set; }

        public ContrastBlock Block7 { get; set; }

        public ContrastBlock Block8 { get; set; }

        public ContrastBlock Block9 { get; set; }
    }

    /// <summary>
    /// Interaction logic for BrightnessContrastPatternControl.xaml
    /// </summary>
    public partial class BrightnessContrastPatternControl : UserControl, IPatternControl, INotifyPropertyChanged
    {
        public BlockPattern BrightnessBlocks
        {
            get { return _BrightnessBlocks; }
        }

        public BlockPattern ContrastBlocks
        {
            get { return _ContrastBlocks; }
        }

        /// <summary>
        /// Dark set: levels 1, 4, 8, 12, … up to 32, drawn on black with white labels. Block3, for
        /// example, is 4*2 = 8. All values stay well inside the byte range, so the casts never
        /// wrap.
        /// </summary>
        public BlockPattern _BrightnessBlocks = new BlockPattern()
        {
            BlocksBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0)),
            TextForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White),
            Block1 = new ContrastBlock(1),
            Block2 = new ContrastBlock(4),
            Block3 = new ContrastBlock((byte)(4 * 2)),
            Block4 = new ContrastBlock((byte)(4 * 3)),
            Block5 = new ContrastBlock((byte)(4 * 4)),
            Block6 = new ContrastBlock((byte)(4 * 5)),
            Block7 = new ContrastBlock((byte)(4 * 6)),
            Block8 = new ContrastBlock((byte)(4 * 7)),
            Block9 = new ContrastBlock((byte)(4 * 8)),
        };

        /// <summary>
        /// Light set: levels 215 to 250 in steps of 5, then 254, drawn on white with black labels.
        /// </summary>
        public BlockPattern _ContrastBlocks = new BlockPattern()
        {
            BlocksBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)),
            TextForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
            Block1 = new ContrastBlock(215),
            Block2 = new ContrastBlock(220),
            Block3 = new ContrastBlock(225),
            Block4 = new ContrastBlock(230),
            Block5 = new ContrastBlock(235),
            Block6 = new ContrastBlock(240),
            Block7 = new ContrastBlock(245),
            Block8 = new ContrastBlock(250),
            Block9 = new ContrastBlock(254),
        };

        public BrightnessContrastPatternControl()
        {
            InitializeComponent();

            // The background and text brushes in both sets are frozen here; the block brushes were
            // already frozen by ContrastBlock. After this, any code that sets a property on these
            // brushes throws.
            this.BrightnessBlocks.BlocksBackground.Freeze();
            this.BrightnessBlocks.TextForeground.Freeze();

            this.ContrastBlocks.BlocksBackground.Freeze();
            this.ContrastBlocks.TextForeground.Freeze();
		}

		public ISourcePattern CurrentPattern
		{
			get { return (ISourcePattern)GetValue(CurrentPatternProperty); }
			set { SetValue(CurrentPatternProperty, value); }
		}

		// Using a DependencyProperty as the backing store for CurrentPattern.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty CurrentPatternProperty =
			DependencyProperty.Register("CurrentPattern", typeof(ISourcePattern),
			typeof(BrightnessContrastPatternControl), new PropertyMetadata(UpdateSelectedItemCallback));

		/// <summary>
		/// Runs on every change of CurrentPattern and forwards to the instance that owns the
		/// property.
		/// </summary>
		private static void UpdateSelectedItemCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var me = d as BrightnessContrastPatternControl;
			me.UpdateSeletedItem(e);
		}

		private void UpdateSeletedItem(DependencyPropertyChangedEventArgs e)
		{
			// Only the concrete SourcePattern type is handled. A null value or any other
			// ISourcePattern leaves the current block set on screen.
			var sp = e.NewValue as SourcePattern;

			if (sp != null)
			{
				string cmd = sp.Command;

				// Both the "9SHADES_" form and the short form of each command choose the same set.
				// Any other command keeps the previous DataContext.
				if (cmd == "9SHADES_CONTRAST" || cmd == "CONTRAST")
				{ 
					this.blocksCanvas.DataContext = this.ContrastBlocks;

					// Forces a layout pass right away, so the viewbox is measured against the
					// newly bound set.
					this.patternVB.UpdateLayout();
				}
				else if (cmd == "9SHADES_BRIGHTNESS"||cmd == "BRIGHTNESS")
				{
					this.blocksCanvas.DataContext = this.BrightnessBlocks;

					this.patternVB.UpdateLayout();
				}
			}
		}


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private string _PatternTitle;

        public string PatternTitle
        {
            get { return _PatternTitle; }
            set
            {
                // PropertyChanged is raised only when the title actually changes, so assigning the
                // same string again notifies nobody.
                if (value != _PatternTitle)
                {
                    _PatternTitle = value;
                    this.OnPropertyChanged("PatternTitle");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
