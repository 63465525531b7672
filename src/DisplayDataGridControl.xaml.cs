/*
 * Hosts one control panel in CurrentDDC_Controls, chosen by SubType and Orientation, and sets
 * ControlsTitle to match. SubType is bound to the selected sub-type of the DataContext, so a new
 * selected value rebuilds the content through UpdateSubType and UpdateContent; setting Orientation
 * rebuilds it too. Panels are created on first use and kept in fields, so switching back reuses
 * the same instance and its state. InitAllUITypes can create them ahead of time, and AllowListEdit
 * reaches the DDC panels through bindings set when those panels are created.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CalAppPlatform;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for DisplayDataGridControl.xaml
    /// </summary>
    public partial class DisplayDatagridControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached panels, one per sub-type and orientation, each null until InitDisplayType first
        /// needs it; CubeLUT has only a vertical panel.
        /// </summary>
        private RGB_ControlsVertical RGB_Vertical;
        private RGB_ControlsHorizontal RGB_Horizontal;

        private CMS_ControlsVertical CMS_Vertical;
        private CMS_ControlsHorizontal CMS_Horizontal;

        private DDC_ControlsVertical DDC_Vertical;
        private DDC_ControlsHorizontal DDC_Horizontal;

        private CubeLUT_ControlsVertical Cube_Vertical;

        /// <summary>
        /// Defaults to RGB, and the callback fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty SubTypeProperty = DependencyProperty.Register("SubType", typeof(ChartSubType), typeof(DisplayDatagridControl), new PropertyMetadata(ChartSubType.RGB, new PropertyChangedCallback(UpdateSubType)));
        /// <summary>
        /// Defaults to true; each DDC panel binds to it when created.
        /// </summary>
        public static readonly DependencyProperty AllowListEditProperty = DependencyProperty.Register("AllowListEdit", typeof(bool), typeof(DisplayDatagridControl), new PropertyMetadata(true, new PropertyChangedCallback(UpdateAllowList)));
       
        public DDC_FilteredList ControlsList { get; set; }


        private CalMAN_Workflow.Orientation _Orientation = CalMAN_Workflow.Orientation.Vertical;
        public DisplayDatagridControl()
        {
            InitializeComponent();
            // The path starts at DataContext with this control as Source, so the binding is
            // re-evaluated when DataContext is replaced as well as when the selection changes.
            SetBinding(DisplayDatagridControl.SubTypeProperty, new Binding("DataContext.SubTypeProps.SelectedSubType") { Source = this });
        }

        /// <summary>
        /// Rebuilds the hosted panel for the current SubType and Orientation.
        /// </summary>
        private void UpdateDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
           
            UpdateContent();

        }

        /// <summary>
        /// This is a plain property, not a dependency property: every set, even to the same value,
        /// notifies listeners and rebuilds the content.
        /// </summary>
        public CalMAN_Workflow.Orientation Orientation
        {
            get { return _Orientation; }

            set
            {
                _Orientation = value;
                NotifyPropertyChanged("Orientation");
                UpdateContent();
            }

        }
        private bool _ShowTitle;
        public bool ShowTitle
        {
            get { return _ShowTitle; }
            set
            {
                if (_ShowTitle != value)
                {
                    _ShowTitle = value;
                    NotifyPropertyChanged("ShowTitle");
                }
            }
        }



        public ChartSubType SubType
        {
            get { return (ChartSubType)GetValue(SubTypeProperty); }
            set { SetValue(SubTypeProperty, value); }

        }



        private static void UpdateSubType(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DisplayDatagridControl theControl = obj as DisplayDatagridControl;

            if (theControl != null)
            {
                theControl.UpdateContent();
            }
        }

        public bool AllowListEdit
        {
            get { return (bool)GetValue(AllowListEditProperty); }
            set { SetValue(AllowListEditProperty, value); }
        }

        private static void UpdateAllowList(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            bool newAllowEdit = (bool)e.NewValue;
        }

        private bool _InitAllUITypes;

        /// <summary>
        /// Setting true creates the panels at once; setting false keeps the ones already made.
        /// </summary>
        public bool InitAllUITypes
        {
            get
            {
                return _InitAllUITypes;
            }
            set
            {
                _InitAllUITypes = value;

                if (InitAllUITypes)
                {
                    DoInitAllUITypes();
                }

            }
        }


        


        private void UpdateContent()
        {
            // Without a DataContext the host is emptied, but the cached panels are kept.
            if (DataContext != null)
            {
                CurrentDDC_Controls.Content = InitDisplayType(SubType);
            }
            else
            {
                CurrentDDC_Controls.Content = null;
            }


        }

        /// <summary>
        /// Returns the cached panel, creating it on first use, and sets the title for that
        /// sub-type; an unknown sub-type gives null and leaves the title unchanged.
        /// </summary>
        private UserControl InitDisplayType(ChartSubType chartToSwith)
        {
            switch (chartToSwith)
            {
                case ChartSubType.RGB:
                    ControlsTitle.Text = Localizer.LOC("RGB_ADJUST");

                    if (Orientation == CalMAN_Workflow.Orientation.Vertical)
                    {
                        if (RGB_Vertical == null)
                        {
                            RGB_Vertical = new RGB_ControlsVertical();
                        }

                        return RGB_Vertical;
                    }
                    else
                    {
                        if (RGB_Horizontal == null)
                        {
                            RGB_Horizontal = new RGB_ControlsHorizontal();
                        }

                        return RGB_Horizontal;
                    }

                case ChartSubType.CMS:
                    ControlsTitle.Text = Localizer.LOC("CMS");

                    if (Orientation == CalMAN_Workflow.Orientation.Vertical)
                    {
                        if (CMS_Vertical == null)
                        {
                            CMS_Vertical = new CMS_ControlsVertical();
                        }

                        return CMS_Vertical;
                    }
                    else
                    {
                        if (CMS_Horizontal == null)
                        {
                            CMS_Horizontal = new CMS_ControlsHorizontal();
                        }

                        return CMS_Horizontal;
                    }

                case ChartSubType.DDC:
                    ControlsTitle.Text = Localizer.LOC("DISPLAYCONTROLS");
                    if (Orientation == CalMAN_Workflow.Orientation.Vertical)
                    {
                        if (DDC_Vertical == null)
                        {
                            DDC_Vertical = new DDC_ControlsVertical();
                            // The value is copied and then bound, so the panel starts with the
                            // current setting and follows later changes.
                            DDC_Vertical.AllowListEdit = this.AllowListEdit;
                            DDC_Vertical.SetBinding(DDC_ControlsBase.AllowListEditProperty, new Binding("AllowListEdit") { Source = this } );
                        }
                        return DDC_Vertical;
                    }
                    else
                    {
                        if (DDC_Horizontal == null)
                        {
                            DDC_Horizontal = new DDC_ControlsHorizontal();
                            DDC_Horizontal.AllowListEdit = this.AllowListEdit;
                            DDC_Horizontal.SetBinding(DDC_ControlsBase.AllowListEditProperty, new Binding("AllowListEdit") { Source = this });
                        }
                        return DDC_Horizontal;
                    }
                   
                case ChartSubType.CubeLUT:
                    ControlsTitle.Text = Localizer.LOC("CUBE_LUT_CONTROLS");
                    // The single CubeLUT panel is used for both orientations.
                    if (Cube_Vertical == null)
                    {
                        Cube_Vertical = new CubeLUT_ControlsVertical();
                    }
                    return Cube_Vertical;

                default:
                    return null;
            }
        }

        private void DoInitAllUITypes()
        {
            // Setting Orientation also runs UpdateContent. The four calls then create the
            // horizontal RGB, CMS and DDC panels and the CubeLUT panel. Each call rewrites
            // ControlsTitle.Text, so the title ends with the CubeLUT text.
            Orientation = CalMAN_Workflow.Orientation.Horizontal;
            InitDisplayType(ChartSubType.RGB);
            InitDisplayType(ChartSubType.CMS);
            InitDisplayType(ChartSubType.DDC);
            InitDisplayType(ChartSubType.CubeLUT);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
