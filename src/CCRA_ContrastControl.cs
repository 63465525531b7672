using System;
using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Corner contrast: the pattern's colour as a centred window of its size, with white patches
    /// in the four corners, on black.
    /// </summary>
    public class CCRA_ContrastControl : DrawnPatternControl
    {
        /// <summary>Side of a corner patch, as a fraction of the screen's width and height.</summary>
        private const double Corner = 0.1;

        protected override UIElement Draw(ISourcePattern pattern)
        {
            double side = Math.Min(1 - 2 * Corner, Math.Sqrt(pattern.CommandWindowSize / 100));
            double gap = (1 - side - 2 * Corner) / 2;
            var grid = new Grid();
            foreach (double size in new[] { Corner, gap, side, gap, Corner })
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(size, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(size, GridUnitType.Star) });
            }
            byte r = Screen(pattern.RedLevel), g = Screen(pattern.GreenLevel), b = Screen(pattern.BlueLevel), white = Level(100);
            Add(grid, 2, 2, Solid(r, g, b));
            foreach (int row in new[] { 0, 4 })
            {
                foreach (int col in new[] { 0, 4 })
                    Add(grid, row, col, Solid(white, white, white));
            }
            PatternTitle = string.Format("{0} - {1},{2},{3}", Localizer.LOC("CCRA_Pattern_Title"), r, g, b);
            return grid;
        }

        private static void Add(Grid grid, int row, int col, System.Windows.Media.Brush brush)
        {
            var cell = new Border { Background = brush };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, col);
            grid.Children.Add(cell);
        }
    }
}
