/*
 * Presents one display-wall segment whose combo box lists monitor IDs. Setting MonitorIDSource
 * runs ParentDataSetChanged, which copies the new sequence into ID_List and raises PropertyChanged
 * for it. When the control loads, ID_List becomes the combo box's items, so a source set before
 * loading is what the list first shows. GridWidth, GridHeight and DuplicateID_List hold values for
 * bindings.
 */
using Cal.CalIO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

namespace CalUI
{
    using IDList_type = IEnumerable<DisplayControlValue>;

    /// <summary>
    /// Interaction logic for DisplayWallSegmentControl.xaml
    /// </summary>
    public partial class DisplayWallSegmentControl : UserControl, INotifyPropertyChanged
    {
        public DisplayWallSegmentControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register("GridWidth", typeof(double), typeof(DisplayWallSegmentControl));
        /// <summary>
        /// GridHeight shares the MonitorIDSource callback. Its new value is a double, which fails
        /// the sequence cast there, so a height change leaves ID_List as it is.
        /// </summary>
        public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register("GridHeight", typeof(double), typeof(DisplayWallSegmentControl), new PropertyMetadata(ParentDataSetChanged));
        public static readonly DependencyProperty MonitorIDSourceProperty = DependencyProperty.Register("MonitorIDSource", typeof(IDList_type), typeof(DisplayWallSegmentControl), new PropertyMetadata(ParentDataSetChanged));
        public static readonly DependencyProperty DuplicateID_ListProperty = DependencyProperty.Register("DuplicateID_List", typeof(List<double>), typeof(DisplayWallSegmentControl));

        public double GridWidth
        {
            get { return (double)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }
        public double GridHeight
        {
            get { return (double)GetValue(GridHeightProperty); }
            set { SetValue(GridHeightProperty, value); }
        }
        public IDList_type MonitorIDSource
        {
            get { return (IDList_type)GetValue(MonitorIDSourceProperty); }
            set { SetValue(MonitorIDSourceProperty, value); }
        }

        /// <summary>
        /// Handles changes to both registered properties, but only a non-null sequence of
        /// DisplayControlValue updates ID_List. Setting MonitorIDSource to null therefore keeps the
        /// previous list.
        /// </summary>
        private static void ParentDataSetChanged(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            var inst = propertyOwner as DisplayWallSegmentControl;
            if (inst != null)
            {
                var idList = e.NewValue as IDList_type;
                if (idList != null)
                {
                    // ToList takes a snapshot. A lazy query given as the source is enumerated once
                    // here, and later changes to the source collection don't show in ID_List.
                    inst.ID_List = idList.ToList();
                }
            }
        }

        public List<double> DuplicateID_List
        {
            get { return (List<double>)GetValue(DuplicateID_ListProperty); }
            set { SetValue(DuplicateID_ListProperty, value); }
        }

        private IDList_type _ID_List;
        public IDList_type ID_List
        {
            get { return _ID_List; }
            set
            {
                // Compares by reference. Assigning a new list with the same items still raises
                // PropertyChanged, while reassigning the same instance does not.
                if (value != _ID_List)
                {
                    _ID_List = value;
                    this.OnPropertyChanged("ID_List");
                }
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

        public event PropertyChangedEventHandler PropertyChanged;

        void UniformityCollectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UniformityGridTopControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, so ItemsSource takes whatever ID_List holds at that moment. This
            // handler does not reassign it when ID_List changes later.
            monitorID_CB.ItemsSource = ID_List;
        }
    }
}
