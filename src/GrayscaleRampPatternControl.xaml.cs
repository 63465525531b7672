/*
 * A pattern control for a grayscale ramp. Its title comes from the localizer each time it is read.
 * CurrentPattern is a plain stored property, so setting it causes no update or notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for GrayscaleRampPatternControl.xaml
    /// </summary>
    public partial class GrayscaleRampPatternControl : UserControl, IPatternControl, INotifyPropertyChanged
    {
        public GrayscaleRampPatternControl()
        {
            this.InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public string PatternTitle
        {
            // Looks up the localized string on each read, not once at construction.
            get { return CalAppPlatform.Localizer.LOC("Ramps_Pattern_Title"); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ISourcePattern _CurrentPattern;

        public ISourcePattern CurrentPattern
        {
            get { return _CurrentPattern; }
            set { _CurrentPattern = value; }
        }
    }
}
