using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using CalMAN_Workflow;
using CalAppPlatform;


namespace CalUI
{
	public partial class DataGridPropertyControl : UserControl, IPropertyControl
	{
		public DataGridPropertyControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Move down the selected row (in ui) in the list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Move_Down( object sender, RoutedEventArgs e )
		{
			var vm = this.DataContext as DataGridProperty;

			if( vm != null )
			{
				if( e.Source is Button && (e.Source as Button).DataContext is DataTableRowState )
				{
					// Only If the current row (i.e. the row in which the move down button is in)
					// Is not the last, then we invoke the ReOrder method and set the new indices (Dat Table Position Tracking)
					int currentRowIndex = ((e.Source as Button).DataContext as DataTableRowState).RowIndex;
					
					if( currentRowIndex < vm.CurrentRowsAndPositions.Count - 1 )
					{
						vm.ReOrder( currentRowIndex, currentRowIndex + 1 );
						// The filter and order are reapplied after each reorder so the shown list
						// matches the new positions.
						vm.SetFilterAndOrder();
						
						// Maintain the current scroll position after the move
						double curVerticalOffSet = this.GridItemScroller.VerticalOffset;
						// The scroll moves by a fixed 20 units so the moved row stays in about the
						// same place on screen; this assumes rows are about that tall.
						this.GridItemScroller.ScrollToVerticalOffset( curVerticalOffSet + 20 );
					}
				}
			}
		}

		/// <summary>
		/// Move up the selected row (in ui) in the list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Move_Up( object sender, RoutedEventArgs e )
		{
			var vm = this.DataContext as DataGridProperty;
			
			if( vm != null )
			{
				if( e.Source is Button && ( e.Source as Button ).DataContext is DataTableRowState )
				{
					// Only if the current row (i.e. the row in which the move up button is in)
					// Is not the first row (i.e. row with index 0), then we invoke the ReOrder method and set the new indices (Dat Table Position Tracking)
					int currentRowIndex = ( ( e.Source as Button ).DataContext as DataTableRowState ).RowIndex;
					
					if( currentRowIndex > 0 )
					{
						// Row 0 never moves up, so the target index is never negative.
						vm.ReOrder( currentRowIndex, currentRowIndex - 1 );
						vm.SetFilterAndOrder();

						// Maintain the current scroll position after a move
						double curVerticalOffSet = this.GridItemScroller.VerticalOffset;
						// At the top of the scroll range an offset change has no effect, so the
						// cursor is moved up 20 pixels instead to follow the row.
						if( curVerticalOffSet != 0.0 )
							this.GridItemScroller.ScrollToVerticalOffset( curVerticalOffSet - 20 );
						else
						{
							// HACK - There will be no scroll position change if we want to scroll up and the current scroll position is the topmost,
							// so we trick the UI by moving the mouse cursor up by 20 pixels
							var pos = System.Windows.Forms.Cursor.Position;
							System.Windows.Forms.Cursor.Position = new System.Drawing.Point( pos.X, pos.Y - 20 );
						}
					}
				}
			}
		}

		/// <summary>
		/// View Model type used by this property control
		/// </summary>
		public Type ViewModelType
		{
			get
			{
				return typeof( DataGridProperty );
			}
		}

		/// <summary>
		/// Select all rows shown (i.e. conforming to the sample group filter and the column chooser filter) in ui
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SelectAllClick( object sender, RoutedEventArgs e )
		{
			DataGridProperty dataGridProp = this.DataContext as DataGridProperty;

			if( dataGridProp != null )
			{
				// In this list, Filtered set to false means the row is selected, and true means it
				// is cleared.
				foreach( var state in dataGridProp.CurrentRowsAndPositions )
				{
					state.Filtered = false;
				}
			}
		}

		/// <summary>
		/// Clear all rows shown (i.e. conforming to the sample group filter and the column chooser filter) in ui
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ClearAllClick( object sender, RoutedEventArgs e )
		{
			DataGridProperty dataGridProp = this.DataContext as DataGridProperty;

			if( dataGridProp != null )
			{
				foreach( var state in dataGridProp.CurrentRowsAndPositions )
				{
					state.Filtered = true;
				}
			}
		}
	}
}
