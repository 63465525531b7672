/*
 * A grid-settings panel for layout design that stays collapsed until its ActiveElement is a
 * ChildWindow. A change callback on ActiveElement is the only code that shows or hides it. The
 * grid options are dependency properties that bind two-way by default, so edits flow back to
 * whatever outer source they are bound to. The constructor points the inner layoutDesignBox at the
 * control itself so the XAML inside can bind to those properties directly.
 */
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LayoutDesignPropControl.xaml
    /// </summary>
    public partial class LayoutDesignPropControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// ActiveElementChanged runs on each change of this value and decides whether the panel is
        /// shown.
        /// </summary>
        public static DependencyProperty ActiveElementProperty = DependencyProperty.Register("ActiveElement", typeof(IActivate), typeof(LayoutDesignPropControl),
            new PropertyMetadata(new PropertyChangedCallback(ActiveElementChanged)));

        public IActivate ActiveElement
        {
            get { return ((IActivate)GetValue(ActiveElementProperty)); }
            set
            {
                SetValue(ActiveElementProperty, value);
            }
        }

        private static void ActiveElementChanged(DependencyObject ownerObject, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so it casts the owner back
            // before acting.
            LayoutDesignPropControl control = ownerObject as LayoutDesignPropControl;

            if (control != null)
            {
                control.UpdateVisibility(e);
            }
        }

        private void UpdateVisibility(DependencyPropertyChangedEventArgs e)
        {
            // Any value that is not a ChildWindow, including null, collapses the panel; clearing
            // ActiveElement after a ChildWindow was set hides it again.
            ChildWindow window = e.NewValue as ChildWindow;

            this.Visibility = (window == null) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding write changes back to its source without
        /// stating Mode=TwoWay; no default is given, so the value starts as false.
        /// </summary>
        public static DependencyProperty SnapToGridProperty = DependencyProperty.Register("SnapToGrid", typeof(bool), typeof(LayoutDesignPropControl),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        public bool SnapToGrid
        {
            get { return (bool)(GetValue(SnapToGridProperty)); }
            set { SetValue(SnapToGridProperty, value); }
        }

        public static DependencyProperty ShowGridProperty = DependencyProperty.Register("ShowGrid", typeof(bool), typeof(LayoutDesignPropControl),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        public bool ShowGrid
        {
            get { return (bool)(GetValue(ShowGridProperty)); }
            set { SetValue(ShowGridProperty, value); }
        }

        /// <summary>
        /// SnapSize and SnapGridLength use the same two-way registration and start at 0 until
        /// bound.
        /// </summary>
        public static DependencyProperty SnapSizeProperty = DependencyProperty.Register("SnapSize", typeof(int), typeof(LayoutDesignPropControl),
new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        public int SnapSize
        {
            get { return ((int)GetValue(SnapSizeProperty)); }
            set { SetValue(SnapSizeProperty, value); }
        }

        public static DependencyProperty SnapGridLengthProperty = DependencyProperty.Register("SnapGridLength", typeof(double), typeof(LayoutDesignPropControl),
new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        public double SnapGridLength
        {
            get { return ((double)GetValue(SnapGridLengthProperty)); }
            set { SetValue(SnapGridLengthProperty, value); }
        }


        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutDesignPropControl" /> class.
        /// </summary>
        public LayoutDesignPropControl()
        {
            InitializeComponent();
            // Starts collapsed because ActiveElementChanged only fires on a change; with
            // ActiveElement never set, the panel would otherwise be visible.
            this.Visibility = Visibility.Collapsed;
            // Only the inner box gets this control as its DataContext, so the outer control keeps
            // its inherited DataContext for bindings such as ActiveElement.
            layoutDesignBox.DataContext = this;
        }
    }
}
