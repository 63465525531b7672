/*
 * Hosts a DataGrid that shows the pivot table of the DatagridWindow arriving as DataContext.
 * Through that view model's DataGridProp, users can reorder rows by drag and drop, move rows up or
 * down, and delete rows. Most editing paths gather the affected rows with AllSelectedRows, change
 * them through DataGridProp, and then call SetFilterAndOrder once. Columns are rebuilt by code
 * after the grid auto-generates its own. PrintMode swaps the grid styles and the brand document
 * that the XAML binds to.
 */
using CalAppPlatform;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for DatagridControl.xaml
	/// </summary>
	public partial class DatagridControl : UserControl, IPrintable_UI
	{
		public event EventHandler DataGridResize;
		/// <summary>
		/// Upper limit for the first column's width, unless the view model's minimum row-title
		/// width is larger.
		/// </summary>
		private int _DefaultMaxWidthColumn = 240;

		public DatagridControl()
		{
			// add the brand provider to the static resources
			this.Resources["BrandInfo"] = new XmlDataProvider { Document = CalAppContext.BrandInfo };

			InitializeComponent();
		}

		public double GridWidth => theDataGrid.ActualWidth;

		public double GridHeight => theDataGrid.ActualHeight;

		private void OnDataGridResize()
		{
			if (this.DataGridResize != null) this.DataGridResize.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// The row under the drop point, set by DataGrid_Drop while DoDragDrop is still running and
		/// read once that call returns.
		/// </summary>
		private DataRowView _targetRow;

		private void DataGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// check if the left button is still down from the mouse event
			if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
			{
				return;
			}

			var row_UnderMouse = FindVisualParent<DataGridRow>(e.OriginalSource as FrameworkElement);
			if (row_UnderMouse == null || row_UnderMouse.IsSelected == false)
			{
				//no op start the drag on non selected rows
				return;
			}

			var row = (DataRowView)row_UnderMouse.Item;

			// DoDragDrop blocks until the drop ends, so by the time it returns, DataGrid_Drop has
			// already recorded _targetRow for a drop on a row.
			var result = DragDrop.DoDragDrop(row_UnderMouse, row, DragDropEffects.Move);

			if (result == DragDropEffects.Move)
			{
				if (_targetRow != null)
				{
					// Both rows are turned into positions in DataGridProp. Dropping a row onto
					// itself gives equal indexes, and then nothing is reordered.
					var sourceIndex = ViewModel.DataGridProp.FindIndex(row);
					var destIndex = ViewModel.DataGridProp.FindIndex(_targetRow);

					if(sourceIndex != destIndex)
					{
						ViewModel.DataGridProp.ReOrder(sourceIndex, destIndex);
						ViewModel.DataGridProp.SetFilterAndOrder();
					}

					_targetRow = null;
					theDataGrid.SelectedItems.Clear();
				}
			}
		}


		private void DataGrid_CheckDropTarget(object sender, System.Windows.DragEventArgs e)
		{
			var dataGridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

			// Over anything that is not a row bound to a DataRowView, the drag shows that no drop
			// is allowed. Otherwise the offered effect stays as it is.
			if (dataGridRow == null || dataGridRow.Item is DataRowView == false)
			{
				e.Effects = DragDropEffects.None;
			}
			e.Handled = true;
		}



		private void DataGrid_Drop(object sender, DragEventArgs e)
		{
			// Starts at None, so a drop that misses a DataRowView row reports no move and the
			// MouseMove handler skips the reorder.
			e.Effects = DragDropEffects.None;
			e.Handled = true;

			var row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

			if (row != null)
			{

				_targetRow = row.Item as DataRowView;

				if (_targetRow != null) e.Effects = DragDropEffects.Move;
			}
		}


		private void RemoveRow_Click(object sender, RoutedEventArgs e)
		{
			var SelectedRows = AllSelectedRows().ToList();

			if(SelectedRows.Count > 0)
			{

				foreach (var selectedRow in SelectedRows )
				{
					// The second argument is false for every deletion. The filter and order are
					// applied once, after the loop.
					ViewModel.DataGridProp.DeleteRow(selectedRow, false);
				}

				ViewModel.DataGridProp.SetFilterAndOrder();

				e.Handled = true;
			}
		}

		private void theDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Delete does the same work as the RemoveRow menu handler. The key is marked handled
			// only when rows were actually removed, so the grid's own Delete handling runs
			// otherwise.
			if(e.Key == Key.Delete)
			{
				var SelectedRows = AllSelectedRows().ToList();

				if (SelectedRows.Count > 0)
				{

					foreach (var selectedRow in SelectedRows)
					{
						ViewModel.DataGridProp.DeleteRow(selectedRow, false);
					}

					ViewModel.DataGridProp.SetFilterAndOrder();

					e.Handled = true;
				}
			}
		}

		private bool inPrintMode = false;
		private DatagridWindow ViewModel;

		public bool PrintMode
		{
			get { return inPrintMode; }
			set
			{
				// The styles are swapped only on a real change. The three resource keys must exist
				// in this control's resources or its ancestors, because FindResource throws when a
				// key is missing.
				if (inPrintMode != value)
				{
					inPrintMode = value;

					// set the brands on the provider
					this.SetBrandProvider(inPrintMode);  

					string style;
					string columnHeader;
					string rowHeader;
					if (value)
					{
						style = "DatGridPrintStyle";
						columnHeader = "DataGridColumnHeaderPrintStyle";
						rowHeader = "DataGridRowHeaderPrintStyle";
					}
					else
					{
						style = "GridControlStyle";
						columnHeader = "GridControlHeaderStyle";
						rowHeader = "DataGridRowHeaderStyle";
					}

					theDataGrid.Style = this.FindResource(style) as Style;
					theDataGrid.ColumnHeaderStyle = this.FindResource(columnHeader) as Style;
					theDataGrid.RowHeaderStyle = this.FindResource(rowHeader) as Style;
				}
			}
		}

		private void MoveRowUp(object sender, RoutedEventArgs e)
		{
			var SelectedRows = AllSelectedRows();

			var selectedRowsList = SelectedRows.ToList();

			if(selectedRowsList.Count > 0)
			{
				foreach (var row in selectedRowsList)
				{
					ViewModel.DataGridProp.MoveRow(row, true);
				}

                ViewModel.DataGridProp.SetFilterAndOrder();
                e.Handled = true;
				theDataGrid.SelectedItems.Clear();
			}
		}

		private void MoveRowDown(object sender, RoutedEventArgs e)
		{
			var SelectedRows = AllSelectedRows();

			if (SelectedRows.Length != 0)
			{
				// Rows are moved in the reverse of the order AllSelectedRows returns, the opposite
				// of MoveRowUp, which walks them forward.
				foreach (var row in SelectedRows.Reverse())
				{
					ViewModel.DataGridProp.MoveRow(row, false);
				}

				ViewModel.DataGridProp.SetFilterAndOrder();
				e.Handled = true;
				theDataGrid.SelectedItems.Clear();
			}
		}

		/// <summary>
		/// Gathers rows from whole-row selection and from cell selection. A row with three selected
		/// cells appears once. Only items whose exact type is DataRowView count. Rows from
		/// SelectedItems come first, followed by rows found through the cells.
		/// </summary>
		private DataRowView[] AllSelectedRows()
		{
			var selectedList = new List<DataRowView>();

			foreach (var item in theDataGrid.SelectedItems)
			{
				if (item.GetType() == typeof(DataRowView) && !selectedList.Contains((DataRowView)item))
				{
					selectedList.Add((DataRowView)item);
				}
			}

			for (var i = 0; i < theDataGrid.SelectedCells.Count; ++i)
			{
				var dataGridCellInfo = theDataGrid.SelectedCells[i];

				if (dataGridCellInfo.Item.GetType() == typeof(DataRowView) && !selectedList.Contains((DataRowView)dataGridCellInfo.Item))
				{
					selectedList.Add((DataRowView)dataGridCellInfo.Item);
				}
			}

			return selectedList.ToArray();
		}

		/// <summary>
		/// Returns null when the row has no container. Otherwise it may return null when the cell
		/// container is still not there after scrolling.
		/// </summary>
		public DataGridCell GetCell(int row, int column)
		{
			DataGridRow rowContainer = GetRow(row);

			if (rowContainer != null)
			{
				DataGridCellsPresenter presenter =
					GetVisualChild<DataGridCellsPresenter>(rowContainer);

				// try to get the cell but it may possibly be virtualized
				var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
				if (cell == null)
				{
					// now try to bring into view and retreive the cell
					theDataGrid.ScrollIntoView(rowContainer, theDataGrid.Columns[column]);
					cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
				}
				return cell;
			}
			return null;
		}

		public DataGridRow GetRow(int index)
		{
			// With virtualization, rows that are off screen have no container. Scrolling the item
			// into view and asking again can produce one. The index must lie within Items, because
			// the retry reads Items[index].
			DataGridRow row = (DataGridRow)theDataGrid.ItemContainerGenerator.ContainerFromIndex(index);
			if (row == null)
			{
				// may be virtualized, bring into view and try again
				theDataGrid.ScrollIntoView(theDataGrid.Items[index]);
				row = (DataGridRow)theDataGrid.ItemContainerGenerator.ContainerFromIndex(index);
			}
			return row;
		}

		/// <summary>
		/// Checks the starting element itself first, then walks up the visual tree. The walk ends
		/// at the first parent that is not a UIElement.
		/// </summary>
		private static T FindVisualParent<T>(UIElement element) where T : UIElement
		{
			var parent = element;
			while (parent != null)
			{
				var correctlyTyped = parent as T;
				if (correctlyTyped != null)
				{
					return correctlyTyped;
				}

				parent = VisualTreeHelper.GetParent(parent) as UIElement;
			}

			return null;
		}

		/// <summary>
		/// Depth-first search that returns the first descendant of type T, or default(T) if there
		/// is none.
		/// </summary>
		public static T GetVisualChild<T>(Visual parent) where T : Visual
		{
			T child = default(T);

			int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < numVisuals; i++)
			{
				var v = (Visual)VisualTreeHelper.GetChild(parent, i);
				child = v as T;
				if (child == null)
				{
					child = GetVisualChild<T>(v);
				}
				if (child != null)
				{
					break;
				}
			}
			return child;
		}



		private void PropertiesMnu_Click(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Replaces the generated columns with read-only, non-sortable text columns. Pivot column 1
		/// becomes the row-title column. Pivot columns from index 2 on become data columns, and
		/// pivot column 0 is not shown. The title column's MaxWidth is at least 240: a minimum
		/// width of 100 gives 240, and a minimum width of 300 gives 300.
		/// </summary>
		private void GenerateColumnsInDataGrid()
		{
			theDataGrid.Columns.Clear();

			var firstColumn = new DataGridTextColumn();
			firstColumn.Binding = new Binding(this.ViewModel.DataGridProp.TableManager.PivotTable.Columns[1].ColumnName) {
				Converter = new DataNameConverter(),
			};
			firstColumn.Header = "";
			firstColumn.CanUserReorder = false;
			firstColumn.CanUserSort = false;
			firstColumn.CanUserResize = false;
			firstColumn.IsReadOnly = true;
			firstColumn.Width = DataGridLength.Auto;

			firstColumn.ElementStyle = this.FindResource("BoldLabelCell") as Style;
			firstColumn.MinWidth = ViewModel.DataGridProp.RowTitleMinWidth;
			firstColumn.MaxWidth = Math.Max(_DefaultMaxWidthColumn, firstColumn.MinWidth);
			theDataGrid.Columns.Add(firstColumn);

			for (int i = 2; i < ViewModel.DataGridProp.TableManager.PivotTable.Columns.Count; i++)
			{
				var newBinding = new DataGridTextColumn();
				// Each data column binds through an indexer path. Commas are escaped with ^ so
				// that a name like "a,b" becomes "[a^,b]", which is read as one index argument and
				// not two.
				newBinding.Binding = new Binding("[" + this.ViewModel.DataGridProp.TableManager.PivotTable.Columns[i].ColumnName.Replace(@",", @"^,") + "]");
				newBinding.Header = this.ViewModel.DataGridProp.TableManager.PivotTable.Columns[i].ColumnName;
				newBinding.CanUserReorder = false;
				newBinding.CanUserSort = false;
				newBinding.CanUserResize = false;
				newBinding.IsReadOnly = true;
				(newBinding.Binding as Binding).Converter = new DGColumnConverter();
				if (ViewModel.DataGridProp.LeftAlignment)
					newBinding.ElementStyle = this.FindResource("LeftAlignCell") as Style;
				else
					newBinding.ElementStyle = this.FindResource("RightAlignCell") as Style;

				theDataGrid.Columns.Add(newBinding);
			}
		}

		/// <summary>
		/// Runs after the grid has generated columns from its items. The replacement then rebuilds
		/// them from the view model's pivot table.
		/// </summary>
		private void theDataGrid_AutoGeneratedColumns(object sender, EventArgs e)
		{
			this.GenerateColumnsInDataGrid();
		}


		private void SetBrandProvider(bool isPrint)
		{
			XmlDataProvider provider = (XmlDataProvider)this.Resources["BrandInfo"];

			if (isPrint)
			{
				provider.Document = CalAppContext.PrintInfo;
			}
			else
			{
				provider.Document = CalAppContext.BrandInfo;
			}
		}

		void UpdateDataContext(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The view model is null when the new DataContext is not a DatagridWindow.
			this.ViewModel = e.NewValue as DatagridWindow;
		}

		private void AutoResizeColumnWidths()
		{
			foreach (var column in this.theDataGrid.Columns)
			{
				// Setting a different width first means that assigning Auto is a real change, so
				// every column measures its width again.
				column.Width = DataGridLength.SizeToCells;
				column.Width = DataGridLength.Auto;
			}
		}

		private void theDataGrid_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null && (bool)e.NewValue)
				AutoResizeColumnWidths();
		}


		public class DGColumnConverter : IValueConverter
		{
			/// <summary>
			/// Any value whose text parses as a number below -1,000,000 is shown as an empty cell;
			/// "-2000000", for example, becomes "". Parsing uses the current culture. Every other
			/// value passes through unchanged.
			/// </summary>
			public object Convert(object value, Type targetType, object parameter,
								  CultureInfo culture)
			{
				double val;
				if (double.TryParse(value.ToString(), out val) && val < -1000000)
				{
					return "";
				}
				return value;
			}

			/// <summary>
			/// Converts a value.
			/// </summary>
			/// <param name="value">The value that is produced by the binding target.</param>
			/// <param name="targetType">The type to convert to.</param>
			/// <param name="parameter">The converter parameter to use.</param>
			/// <param name="culture">The culture to use in the converter.</param>
			/// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
			public object ConvertBack(object value, Type targetType,
									  object parameter,
									  System.Globalization.CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}
}
