/*
 * Picks a value for each of the red, green and blue channels, with all state bound two-way to the
 * DataContext's CurrentDataSet. Each channel is stored as an Active flag plus an Index. The
 * nullable RedValue, GreenValue and BlueValue properties fold each pair into one value: null means
 * active, and a number means that fixed index. Any change to a flag or an index raises
 * PropertyChanged for the matching Value property. Changes to AvailableIndexes or to the unit
 * settings rebuild IndexList, which holds a "Ramp" entry followed by one display string per
 * available index. Each rebuild re-notifies all three Value properties.
 */
using System;
using System.Collections.Generic;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SliderIIndexedSelector.xaml
    /// </summary>
    public partial class SliderIIndexedSelector : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region ReadBit Active property
        /// <summary>
        /// Each channel's Active and Index properties share one change callback, so a change to
        /// either half of the pair refreshes bindings to that channel's Value property.
        /// </summary>
        public bool RedActive
        {
            get { return (bool)GetValue(RedActiveProperty); }
            set { SetValue(RedActiveProperty, value); }
        }
        /// <summary>
        /// RedActive has no explicit default, so it starts false until the constructor's binding
        /// supplies the dataset's value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RedActiveProperty =
            System.Windows.DependencyProperty.Register("RedActive", typeof(bool), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetRed));
        public bool GreenActive
        {
            get { return (bool)GetValue(GreenActiveProperty); }
            set { SetValue(GreenActiveProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty GreenActiveProperty =
            System.Windows.DependencyProperty.Register("GreenActive", typeof(bool), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetGreen));

        public bool BlueActive
        {
            get { return (bool)GetValue(BlueActiveProperty); }
            set { SetValue(BlueActiveProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty BlueActiveProperty =
            System.Windows.DependencyProperty.Register("BlueActive", typeof(bool), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetBlue));
        #endregion

        #region ReadBit Index property
        /// <summary>
        /// RedIndex is a ushort, so the bound dataset member has to convert to ushort for values to
        /// flow in either direction.
        /// </summary>
        public ushort RedIndex
        {
            get { return (ushort)GetValue(RedIndexProperty); }
            set { SetValue(RedIndexProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty RedIndexProperty =
            System.Windows.DependencyProperty.Register("RedIndex", typeof(ushort), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetRed));
        public ushort GreenIndex
        {
            get { return (ushort)GetValue(GreenIndexProperty); }
            set { SetValue(GreenIndexProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty GreenIndexProperty =
            System.Windows.DependencyProperty.Register("GreenIndex", typeof(ushort), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetGreen));

        public ushort BlueIndex
        {
            get { return (ushort)GetValue(BlueIndexProperty); }
            set { SetValue(BlueIndexProperty, value); }
        }
        public static readonly System.Windows.DependencyProperty BlueIndexProperty =
            System.Windows.DependencyProperty.Register("BlueIndex", typeof(ushort), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateFromDataSetBlue));
        #endregion
        public bool Is8Bit
        {
            get { return (bool)GetValue(Is8BitProperty); }
            set { SetValue(Is8BitProperty, value); }
        }
        /// <summary>
        /// Is8Bit defaults to true. A property-changed callback never runs for the default value,
        /// so these unit settings alone do not build IndexList; the first build comes when they or
        /// AvailableIndexes actually change.
        /// </summary>
        public static readonly System.Windows.DependencyProperty Is8BitProperty =
            System.Windows.DependencyProperty.Register("Is8Bit", typeof(bool), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(true, UpdateIndexPoints));
        public bool IsVideoLevels
        {
            get { return (bool)GetValue(IsVideoLevelsProperty); }
            set { SetValue(IsVideoLevelsProperty, value); }
        }
        /// <summary>
        /// IsVideoLevels also defaults to true and is passed with Is8Bit to the unit conversion of
        /// every listed index.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsVideoLevelsProperty =
            System.Windows.DependencyProperty.Register("IsVideoLevels", typeof(bool), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(true, UpdateIndexPoints));

        public StimulusUnits DisplayUnit
        {
            get { return (StimulusUnits)GetValue(DisplayUnitProperty); }
            set { SetValue(DisplayUnitProperty, value); }
        }
        /// <summary>
        /// DisplayUnit defaults to PercentDevice and selects the unit that each list entry's text
        /// is expressed in.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DisplayUnitProperty =
            System.Windows.DependencyProperty.Register("DisplayUnit", typeof(StimulusUnits), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(StimulusUnits.PercentDevice, UpdateIndexPoints));

        public ushort[] AvailableIndexes
        {
            get { return (ushort[])GetValue(AvailableIndexesProperty); }
            set { SetValue(AvailableIndexesProperty, value); }
        }

        /// <summary>
        /// AvailableIndexes has no default and stays null until its binding delivers an array.
        /// While it is null, rebuilding does nothing and IndexList stays unset.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AvailableIndexesProperty =
            System.Windows.DependencyProperty.Register("AvailableIndexes", typeof(ushort[]), typeof(SliderIIndexedSelector),
                                                      new System.Windows.PropertyMetadata(UpdateIndexPoints));


        public SliderIIndexedSelector()
        {
            InitializeComponent();
            // Each binding uses this control as its Source and walks through DataContext, so
            // assigning a new DataContext re-resolves every path. TwoWay mode writes values set on
            // the control, including those set through the Value setters, back to the dataset.
            System.Windows.Data.BindingOperations.SetBinding(this, RedActiveProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.RedActive") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            System.Windows.Data.BindingOperations.SetBinding(this, GreenActiveProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.GreenActive") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            System.Windows.Data.BindingOperations.SetBinding(this, BlueActiveProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.BlueActive") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });

            System.Windows.Data.BindingOperations.SetBinding(this, RedIndexProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.RedIndex") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            System.Windows.Data.BindingOperations.SetBinding(this, GreenIndexProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.GreenIndex") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            System.Windows.Data.BindingOperations.SetBinding(this, BlueIndexProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.BlueIndex") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });

            // No Mode is given here, and for a property registered with plain PropertyMetadata
            // that defaults to one-way, so the array only flows from the dataset to the control.
            System.Windows.Data.BindingOperations.SetBinding(this, AvailableIndexesProperty, new System.Windows.Data.Binding("DataContext.CurrentDataSet.AvailableIndexes") { Source = this });
        }

        /// <summary>
        /// Safely update the dataset when we get a callback that the red value has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static private void UpdateFromDataSetRed(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The as-cast plus null-conditional call ignores senders of any other type.
            SliderIIndexedSelector This = sender as SliderIIndexedSelector;
            // The notification names RedValue instead of the property that changed, because
            // RedValue is a plain computed property and raises nothing on its own.
            This?.OnPropertyChanged("RedValue");
        }
        /// <summary>
        /// Safely update the dataset when we get a callback that the green value has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static private void UpdateFromDataSetGreen(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SliderIIndexedSelector This = sender as SliderIIndexedSelector;
            This?.OnPropertyChanged("GreenValue");
        }
        /// <summary>
        /// Safely update the dataset when we get a callback that the blue value has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static private void UpdateFromDataSetBlue(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SliderIIndexedSelector This = sender as SliderIIndexedSelector;
            This?.OnPropertyChanged("BlueValue");
        }
        /// <summary>
        /// Update index points when bit conversion properties change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static private void UpdateIndexPoints(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SliderIIndexedSelector This = sender as SliderIIndexedSelector;
            // The same rebuild runs for Is8Bit, IsVideoLevels, DisplayUnit and AvailableIndexes,
            // so a change to any of them re-renders every entry's text.
            This?.UpdateIndexPoints();
        }
        private void UpdateIndexPoints()
        {
            // A null array leaves the previous IndexList in place and raises no notification.
            if (AvailableIndexes != null)
            {
                List<RampSelectorValue> newIndexList = new List<RampSelectorValue>();
                // This entry carries a null value, which equals what the Value properties return
                // for an active channel. Writing it back through their setters turns the channel
                // active.
                newIndexList.Add(new RampSelectorValue(CalAppPlatform.Localizer.LOC("Ramp"), null));
                foreach (ushort index in AvailableIndexes)
                {
                    // Only the text is converted to DisplayUnit. The entry keeps the raw index as
                    // its value, so writing it back through a Value setter stores the unconverted
                    // index.
                    string stringIndex = Utility.ConvertBitToUnit(index, DisplayUnit, Is8Bit, IsVideoLevels).ToString();
                    // Entries follow the order of AvailableIndexes, and duplicate indexes produce
                    // duplicate entries.
                    newIndexList.Add(new RampSelectorValue(stringIndex, index));
                }
                // A new list instance is built every time, so the reference check in the setter
                // always passes and all notifications fire.
                IndexList = newIndexList;
            }
        }

        #region Red Value property
        //A property is used to evaluate relative to the RedActive property.
        //If RedActive is false, then return the RedIndex.  If it's set to
        //null, change RedActive to true
        public System.Nullable<ushort> RedValue
        {
            get
            {
                // Example: with RedActive false and RedIndex 235 this returns 235. With RedActive
                // true it returns null whatever RedIndex holds.
                if (RedActive == false)
                    return RedIndex;
                else
                    return null;
            }
            set
            {
                // The flag is written before the index. Setting 64 makes RedActive false and then
                // RedIndex 64, so RedValue is notified once for each change. Setting null makes
                // RedActive true and leaves RedIndex at its last value, hidden from the getter but
                // kept.
                this.RedActive = (value == null);
                if (value != null)
                    RedIndex = value.Value;
            }
        }
        #endregion

        #region Green Value property
        //A property is used to evaluate relative to the GreenActive property.
        //If GreenActive is false, then return the GreenIndex.  If it's set to
        //null, change GreenActive to true
        public System.Nullable<ushort> GreenValue
        {
            get
            {
                // Same mapping as RedValue, applied to the green pair.
                if (GreenActive == false)
                    return GreenIndex;
                else
                    return null;
            }
            set
            {
                // Like the red setter: null only raises GreenActive, and GreenIndex keeps its
                // earlier value.
                this.GreenActive = (value == null);
                if (value != null)
                    GreenIndex = value.Value;
            }
        }
        #endregion

        #region Blue Value property
        //A property is used to evaluate relative to the BlueActive property.
        //If BlueActive is false, then return the BlueIndex.  If it's set to
        //null, change BlueActive to true
        public System.Nullable<ushort> BlueValue
        {
            get
            {
                // Same mapping as RedValue, applied to the blue pair.
                if (BlueActive == false)
                    return BlueIndex;
                else
                    return null;
            }
            set
            {
                // Like the red setter: null only raises BlueActive, and BlueIndex keeps its
                // earlier value.
                this.BlueActive = (value == null);
                if (value != null)
                    BlueIndex = value.Value;
            }
        }
        #endregion

        #region IndexList property
        /// <summary>
        /// Stays null until the first rebuild with a non-null AvailableIndexes array.
        /// </summary>
        List<RampSelectorValue> _IndexList;
        public List<RampSelectorValue> IndexList
        {
            get
            {
                return _IndexList;
            }
            set
            {
                // This is a reference comparison, so assigning the same list instance again raises
                // no notifications.
                if (value != _IndexList)
                {
                    _IndexList = value;
                    this.OnPropertyChanged("IndexList");
                    //Also fire change events for any probable list property update
                    //Since the indexed value may now be available, even though the 
                    //actual index didn't change.
                    this.OnPropertyChanged("RedValue");
                    this.OnPropertyChanged("GreenValue");
                    this.OnPropertyChanged("BlueValue");
                }
            }
        }
        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used both by the dependency property callbacks and by the IndexList setter to refresh
        /// bindings to the computed Value properties and to the list.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
