using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// The colour and tint pattern: 75% colour bars over their reversed blue row, for setting
    /// colour and tint through a blue filter.
    /// </summary>
    public class ColorTintControl : DrawnPatternControl
    {
        /// <summary>Channels of each bar: 4 red, 2 green, 1 blue.</summary>
        private static readonly int[][] Bars = { new[] { 7, 6, 3, 2, 5, 4, 1 }, new[] { 1, 0, 5, 0, 3, 0, 7 } };

        protected override UIElement Draw(ISourcePattern pattern)
        {
            byte on = Level(75);
            byte off = Level(0);
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition());
            for (int i = 0; i < Bars[0].Length; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                for (int row = 0; row < 2; row++)
                {
                    int bits = Bars[row][i];
                    var bar = new Border { Background = Solid((bits & 4) != 0 ? on : off, (bits & 2) != 0 ? on : off, (bits & 1) != 0 ? on : off) };
                    Grid.SetColumn(bar, i);
                    Grid.SetRow(bar, row);
                    grid.Children.Add(bar);
                }
            }
            PatternTitle = Localizer.LOC("Color_Tint_Pattern_Title");
            return grid;
        }
    }
}
