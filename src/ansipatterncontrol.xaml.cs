/*
 * Draws a checkerboard for the current ANSI_Pattern as a WPF grid of solid cells. CurrentPattern
 * and ExpandLevels are dependency properties bound to the data context. A change to either one
 * calls UpdatePattern through the dispatcher, which clears and rebuilds the grid. Cell shades
 * depend on the pattern's IsVideoLevel flag and on ExpandLevels, and IsInverse swaps which cells
 * are light. The constructor subscribes to the static CalPatternSource.PatternRedrawRequest event,
 * and only Dispose removes that handler.
 */
namespace CalUI
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Cal.CalIO;
	using CalMAN_Workflow;
	using System.ComponentModel;
	using System.Windows.Data;
	using System.Windows.Threading;

	/// <summary>
	/// Draws an ANSI checkerboard pattern.
	/// </summary>
	public partial class AnsiPatternControl : UserControl, IPatternControl, INotifyPropertyChanged, IDisposable, IForciblePattern
	{
		//Dependency Property for binding
        public static readonly DependencyProperty CurrentPatternProperty =
            DependencyProperty.Register("CurrentPattern", typeof(ISourcePattern), typeof(AnsiPatternControl),
                                        new FrameworkPropertyMetadata(UpdateTitleFromPattern));
		/// <summary>
		/// Shares the change callback with CurrentPatternProperty, so a change to either property
		/// rebuilds the grid.
		/// </summary>
		public static readonly DependencyProperty ExpandLevelsProperty =
			DependencyProperty.Register("ExpandLevels", typeof(bool), typeof(AnsiPatternControl),
										new FrameworkPropertyMetadata(UpdateTitleFromPattern));

		/// <summary>
		/// Set by the first Dispose call so that later calls do nothing.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// The DataContext cast to IPatternControlContainer; it is null for any other context, and
		/// redraw requests are then ignored.
		/// </summary>
		private IPatternControlContainer _PatternContainer;

		public event PropertyChangedEventHandler PropertyChanged;

		public AnsiPatternControl()
		{
			InitializeComponent();

			// Binds to CurrentPattern on the inherited DataContext;
			// patternControl_DataContextChanged later replaces this with a binding that names its
			// source.
			SetBinding(CurrentPatternProperty, new Binding("CurrentPattern"));
			// ExpandLevels comes from MultiBoolConverter over two inputs: the container's
			// ExpandLevelsProp.EffectiveCheck, and whether MetadataMode matches
			// HDRMetadataModes.None.
			var multiBinding = new MultiBinding();
			multiBinding.Converter = new MultiBoolConverter();
			multiBinding.Bindings.Add(new Binding("ExpandLevelsProp.EffectiveCheck"));
			multiBinding.Bindings.Add(new Binding("MetadataMode") { Converter = new EnumMatchToBooleanConverter(), ConverterParameter = HDRMetadataModes.None });
			SetBinding(ExpandLevelsProperty, multiBinding);

			//bind to pattern changed event
			CalPatternSource.PatternRedrawRequest += CalPatternSource_PatternRedrawRequest;
		}

		public ISourcePattern CurrentPattern
		{
			get { return (ISourcePattern)GetValue(CurrentPatternProperty); }
			set { SetValue(CurrentPatternProperty, value); }
		}
		public bool ExpandLevels
		{
			get { return (bool)GetValue(ExpandLevelsProperty); }
			set { SetValue(ExpandLevelsProperty, value); }
		}

		/// <summary>
		/// Text of the ANSI pattern, or empty when CurrentPattern is null or of another type.
		/// </summary>
		public string PatternTitle
		{
			get
			{
				var ansi = CurrentPattern as ANSI_Pattern;
				return (ansi != null) ? ansi.ToString() : "";
			}
		}

		//When property changes
		static void UpdateTitleFromPattern(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Dispatcher.CurrentDispatcher belongs to the thread raising the change, so Invoke
			// runs UpdatePattern synchronously on that thread.
			var avc = obj as AnsiPatternControl;
			if (avc != null)
			{
				Action lambda = () => avc.UpdatePattern();
				Dispatcher.CurrentDispatcher.Invoke(lambda, null);
			}
		}

		public void UpdatePattern()
		{
			// A pattern that is not an ANSI_Pattern, including null, leaves the current grid as it
			// is.
			var pattern = CurrentPattern as ANSI_Pattern; //cast to ansi

			if (pattern != null)
			{
				// Video-level patterns use 16 for dark cells and 235 for light cells unless
				// ExpandLevels is set; expanded or non-video patterns use 0 and 255.
				var rg = (byte)((pattern.IsVideoLevel) ? (ExpandLevels) ? 0 : 16 : 0);
				var bg = (byte)((pattern.IsVideoLevel) ? (ExpandLevels) ? 255 : 235 : 255);

				var brushRG = new SolidColorBrush(Color.FromArgb(255, rg, rg, rg));
				var brushB = new SolidColorBrush(Color.FromArgb(255, bg, bg, bg));

				var rows = pattern.Rows;
				var cols = pattern.Cols;

				// Every update discards the previous cells and definitions and rebuilds the grid
				// from scratch.
				ansiGrid.Children.Clear();
				ansiGrid.ColumnDefinitions.Clear();
				ansiGrid.RowDefinitions.Clear();
				
				// A 1x1 pattern gets no definitions, so its single cell fills the whole grid; zero
				// rows or columns leave the grid empty.
				if (rows > 1 || cols > 1)
				{
					for (int r = 0; r < rows; r++)
					{
						ansiGrid.RowDefinitions.Add(new RowDefinition());
					}

					for (int c = 0; c < cols; c++)
					{
						ansiGrid.ColumnDefinitions.Add(new ColumnDefinition());
					}
				}

				for (int r = 0; r < rows; r++)
				{
					for (int c = 0; c < cols; c++)
					{
						var cell = new Grid();
						Grid.SetColumn(cell, c);
						Grid.SetRow(cell, r);
						// Cells whose row plus column is even get the light brush, so (0,0) is
						// light and (0,1) is dark; IsInverse swaps the two.
						var toggle = ((r + c) % 2 == 0);
						if (pattern.IsInverse)
						{
							toggle = !toggle;
						}
						if (toggle)
						{
							cell.Background = brushB;
						}
						else
						{
							cell.Background = brushRG;
						}
						ansiGrid.Children.Add(cell);
					}
				}
			}
		}

		private void CalPatternSource_PatternRedrawRequest(object sender, EventArgs e)
		{
			// Without a container, or when its IsForCalibration check is off, the request is
			// ignored.
			var each = false;

			if (_PatternContainer != null)
			{
				each = _PatternContainer.IsForCalibration.EffectiveCheck;
			}
			
			// Acts only while the control is shown, handing this control's dispatcher to
			// Util.DoAllDrawEvents.
			if (IsVisible && each)
			{
				Util.DoAllDrawEvents(Dispatcher);
			}
		}
	
		// Create the OnPropertyChanged method to raise the event
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed path unsubscribes from the static CalPatternSource event; a call from
		/// the finalizer just marks the instance disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					CalPatternSource.PatternRedrawRequest -= CalPatternSource_PatternRedrawRequest;
				}

				_disposed = true;
			}
		}

		~AnsiPatternControl()
		{
			Dispose(false);
		}

		/// <summary>
		/// Re-read on every DataContext change, so redraw checks follow the new container.
		/// </summary>
		private void patternControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			_PatternContainer = DataContext as IPatternControlContainer;

            // These bindings name the container as their source explicitly. They replace the
            // bindings set in the constructor with equivalent ones, including the ExpandLevels multi-binding.
            SetBinding(CurrentPatternProperty, new Binding("CurrentPattern") { Source = _PatternContainer });
			var multiBinding = new MultiBinding();
			multiBinding.Converter = new MultiBoolConverter();
			multiBinding.Bindings.Add(new Binding("ExpandLevelsProp.EffectiveCheck") { Source = _PatternContainer });
			multiBinding.Bindings.Add(new Binding("MetadataMode") { Converter = new EnumMatchToBooleanConverter(), ConverterParameter = HDRMetadataModes.None, Source = _PatternContainer });
			SetBinding(ExpandLevelsProperty, multiBinding);
		}
	}
}
