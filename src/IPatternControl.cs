/*
 * Control contract with property-change notification, a read-only title and a settable source
 * pattern.
 */
using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using System.ComponentModel;


namespace CalUI
{
    public interface IPatternControl : INotifyPropertyChanged
    {
        string PatternTitle { get; } 

        ISourcePattern CurrentPattern { get; set; }
    }
}
