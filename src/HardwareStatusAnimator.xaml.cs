/*
 * Control that exposes paired top and bottom colors for base, simulated and animated states as
 * dependency properties so markup can bind to them, along with the IsAnimating and IsSimulated
 * flags. Only IsAnimating carries behavior in code. Its change callback starts or stops the
 * ProgressStoryboard resource held by the control itself. All colors default to black and both
 * flags default to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for HardwareStatusAnimator.xaml
    /// </summary>
    public partial class HardwareStatusAnimator : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Registered against HardwareStatusAnimator, so each instance holds its own value; the six
        /// color properties share the same black default metadata.
        /// </summary>
        public static DependencyProperty BaseTopColorProperty = DependencyProperty.Register("BaseTopColor", typeof(Color), typeof(HardwareStatusAnimator),
            new PropertyMetadata(Colors.Black));
        public static DependencyProperty BaseBottomColorProperty = DependencyProperty.Register("BaseBottomColor", typeof(Color), typeof(HardwareStatusAnimator),
                   new PropertyMetadata(Colors.Black));
        public static DependencyProperty SimulatedTopColorProperty = DependencyProperty.Register("SimulatedTopColor", typeof(Color), typeof(HardwareStatusAnimator),
            new PropertyMetadata(Colors.Black));
        public static DependencyProperty SimulatedBottomColorProperty = DependencyProperty.Register("SimulatedBottomColor", typeof(Color), typeof(HardwareStatusAnimator),
                   new PropertyMetadata(Colors.Black));
        public static DependencyProperty AnimatedTopColorProperty = DependencyProperty.Register("AnimatedTopColor", typeof(Color), typeof(HardwareStatusAnimator),
                    new PropertyMetadata(Colors.Black));
        public static DependencyProperty AnimatedBottomColorProperty = DependencyProperty.Register("AnimatedBottomColor", typeof(Color), typeof(HardwareStatusAnimator),
                   new PropertyMetadata(Colors.Black));
        /// <summary>
        /// The change callback fires only when the value actually changes, so setting false on a
        /// fresh control, whose default is already false, does not call StartStop.
        /// </summary>
        public static DependencyProperty IsAnimatingProperty = DependencyProperty.Register("IsAnimating", typeof(bool), typeof(HardwareStatusAnimator),
                  new PropertyMetadata(false, new PropertyChangedCallback(StartStop)));
        /// <summary>
        /// No callback is attached, so changing this flag triggers nothing in this class.
        /// </summary>
        public static DependencyProperty IsSimulatedProperty = DependencyProperty.Register("IsSimulated", typeof(bool), typeof(HardwareStatusAnimator),
                  new PropertyMetadata(false));
        #endregion

        public HardwareStatusAnimator()
        {
            InitializeComponent();
        }

        #region Exposed Properties
        /// <summary>
        /// These wrappers only forward to SetValue and GetValue; WPF bindings and styles set the
        /// dependency property directly and skip them, which is why the start and stop logic sits
        /// in StartStop instead of a setter.
        /// </summary>
        public Color BaseTopColor
        {
            set { SetValue(BaseTopColorProperty, value); }
            get { return ((Color)GetValue(BaseTopColorProperty)); }
        }
        public Color BaseBottomColor
        {
            set { SetValue(BaseBottomColorProperty, value); }
            get { return ((Color)GetValue(BaseBottomColorProperty)); }
        }
        public Color SimulatedTopColor
        {
            set { SetValue(SimulatedTopColorProperty, value); }
            get { return ((Color)GetValue(SimulatedTopColorProperty)); }
        }
        public Color SimulatedBottomColor
        {
            set { SetValue(SimulatedBottomColorProperty, value); }
            get { return ((Color)GetValue(SimulatedBottomColorProperty)); }
        }
        public Color AnimatedTopColor
        {
            set { SetValue(AnimatedTopColorProperty, value); }
            get { return ((Color)GetValue(AnimatedTopColorProperty)); }
        }
        public Color AnimatedBottomColor
        {
            set { SetValue(AnimatedBottomColorProperty, value); }
            get { return ((Color)GetValue(AnimatedBottomColorProperty)); }
        }
        public bool IsAnimating
        {
            set { SetValue(IsAnimatingProperty, value); }
            get { return ((bool)GetValue(IsAnimatingProperty)); }
        }
        public bool IsSimulated
        {
            set { SetValue(IsSimulatedProperty, value); }
            get { return ((bool)GetValue(IsSimulatedProperty)); }
        }
        #endregion


        /// <summary>
        /// Looks up ProgressStoryboard in this control's own Resources rather than through the
        /// element tree; if that entry is not a Storyboard nothing happens. The new value is read
        /// back from IsAnimating, so true calls Begin, which restarts the storyboard from its
        /// beginning, and false calls Stop.
        /// </summary>
        private static void StartStop(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            HardwareStatusAnimator hw = obj as HardwareStatusAnimator;
            if (hw != null)
            {
                Storyboard sb = hw.Resources["ProgressStoryboard"] as Storyboard;
                if (sb != null)
                {
                    if (hw.IsAnimating)
                        sb.Begin();
                    else
                        sb.Stop();
                }
            }
        }
    }
}
