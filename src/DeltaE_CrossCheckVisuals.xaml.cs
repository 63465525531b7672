/*
 * Draws a two-dimensional ComparisionArray as a WPF grid built in code, with measurement labels
 * down the left and rotated across the top. RedrawGrid rebuilds the whole grid from a
 * DeltaE_CrossCheckWindow and sets it as Content when the DataContext changes or the context
 * reports a ComparisionArray change; any other context empties the control. Cell text is bound, so
 * it follows dE and the selected subtype without a rebuild.
 */
using Cal.CalIO;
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
    /// Interaction logic for DeltaE_CrossCheckVisuals.xaml
    /// </summary>
    public partial class DeltaE_CrossCheckVisuals : UserControl
    {
        public DeltaE_CrossCheckVisuals()
        {
            InitializeComponent();
        }

        #region Redraw Control
        /// <summary>
        /// Moving the handler from the old context to the new one stops a replaced context from
        /// still triggering redraws of this control.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged)
                (e.OldValue as INotifyPropertyChanged).PropertyChanged -= DeltaE_CrossCheckVisuals_PropertyChanged;
            if (e.NewValue is INotifyPropertyChanged)
                (e.NewValue as INotifyPropertyChanged).PropertyChanged += DeltaE_CrossCheckVisuals_PropertyChanged;

            RedrawGrid();
        }

        void DeltaE_CrossCheckVisuals_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new array needs a rebuild, since its size may differ; changes to a cell's dE
            // or to SelectedSubType reach the text through the bindings below.
            if (e.PropertyName == "ComparisionArray")
                RedrawGrid();
        }

        private void RedrawGrid()
        {
            DeltaE_CrossCheckWindow w = this.DataContext as DeltaE_CrossCheckWindow;
            if (w != null)
            {
                Grid grid = new Grid();
                // One more row and column than the array has, the first of each auto-sized for
                // labels: a 3 by 4 array gives 4 rows and 5 columns, with data at rows 1-3 and
                // columns 1-4.
                for (int i = 0; i <= w.ComparisionArray.GetLength(0); i++)
                    grid.RowDefinitions.Add(new RowDefinition());

                for (int i = 0; i <= w.ComparisionArray.GetLength(1); i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition());

                grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                grid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);

                for (int i = 1; i <= w.ComparisionArray.GetLength(0); i++)
                {
                    // Both header loops read Measurements[i - 1], so the list needs at least as
                    // many entries as the larger array dimension, each a MeasureDataPoint, or the
                    // indexing or cast throws.
                    MeasureDataPoint mdp = (MeasureDataPoint)w.CurrentDataset.Measurements[i - 1];

                    TextBlock block = new TextBlock();
                    Grid.SetColumn(block, 0);
                    Grid.SetRow(block, i);
                    block.Text = mdp.Label;
                    block.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    block.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    block.Margin = new System.Windows.Thickness(2.0, 2.0, 4.0, 2.0);
                    grid.Children.Add(block);
                    grid.Children.Add(GetBorderRect(i, 0, (i == w.ComparisionArray.GetLength(0)), false));
                }

                for (int i = 1; i <= w.ComparisionArray.GetLength(1); i++)
                {
                    MeasureDataPoint mdp = (MeasureDataPoint)w.CurrentDataset.Measurements[i - 1];

                    TextBlock block = new TextBlock();
                    Grid.SetColumn(block, i);
                    Grid.SetRow(block, 0);
                    block.Text = mdp.Label;
                    // As a LayoutTransform the rotation is measured by layout, so the header row
                    // grows to fit long labels while columns stay narrow.
                    block.LayoutTransform = new RotateTransform(-90);
                    block.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    block.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    block.Margin = new System.Windows.Thickness(2.0, 2.0, 2.0, 4.0);
                    grid.Children.Add(block);
                    grid.Children.Add(GetBorderRect(0, i, false, (i == w.ComparisionArray.GetLength(1))));
                }

                for (int r = 1; r <= w.ComparisionArray.GetLength(0); r++)
                {
                    for (int c = 1; c <= w.ComparisionArray.GetLength(1); c++)
                    {
                        TextBlock block = new TextBlock();
                        Grid.SetColumn(block, c);
                        Grid.SetRow(block, r);

                        // Grid cell (r, c) shows array element (r - 1, c - 1); the converter gets
                        // that element's dE and the current SelectedSubType.
                        MultiBinding multi = new MultiBinding();
                        multi.Converter = new DeltaE_SelectorConverter();
                        multi.Bindings.Add(new Binding("dE") { Source = w.ComparisionArray[r - 1, c - 1] });
                        multi.Bindings.Add(new Binding("SelectedSubType") { Source = w.SubTypeProps });
                        BindingOperations.SetBinding(block, TextBlock.TextProperty, multi);

                        block.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        block.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        block.Margin = new System.Windows.Thickness(2.0, 2.0, 3.0, 2.0);
                        grid.Children.Add(block);
                        grid.Children.Add(GetBorderRect(r, c, (r == w.ComparisionArray.GetLength(0)), (c == w.ComparisionArray.GetLength(1))));
                    }
                }

                this.Content = grid;
            }
            else
                this.Content = null;
        }

        private Border GetBorderRect(int row, int col, bool isBottom, bool isRight)
        {
            Border bord = new Border();

            // Each segment draws only left and top edges, and only the last row or column adds
            // bottom or right, so shared edges are drawn once; the bottom-right data cell gets all
            // four.
            System.Windows.Thickness segmentThickness = new System.Windows.Thickness(1.0, 1.0, 0, 0);

            if (isBottom & isRight)
                segmentThickness = new System.Windows.Thickness(1.0, 1.0, 1.0, 1.0);
            else if (isBottom)
                segmentThickness = new System.Windows.Thickness(1.0, 1.0, 0, 1.0);
            else if (isRight)
                segmentThickness = new System.Windows.Thickness(1.0, 1.0, 1.0, 0);

            bord.BorderThickness = segmentThickness;
            // TryFindResource gives null when the brush is not found, and the as-cast gives null
            // for another brush type, leaving the line invisible.
            bord.BorderBrush = this.TryFindResource("ChartGridLinesBrush") as SolidColorBrush;

            Grid.SetColumn(bord, col);
            Grid.SetRow(bord, row);

            return bord;
        }
        #endregion
    }
}
