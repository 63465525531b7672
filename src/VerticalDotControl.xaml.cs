/*
 * Shows a dot progress indicator whose colors are exposed as dependency properties and whose
 * animation is switched by IsAnimating. Each change of IsAnimating runs StartStop, which looks up
 * the ProgressStoryboard resource and begins or stops it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for VerticalDotControl.xaml
    /// </summary>
    public partial class VerticalDotControl : UserControl
    {
        #region Dependency Registers

        /// <summary>
        /// Both default to black and have no change callback, so the code here never reads them.
        /// </summary>
        public static DependencyProperty BaseDotColorProperty = DependencyProperty.Register("BaseDotColor", typeof(Color), typeof(VerticalDotControl), new PropertyMetadata(Colors.Black));
        public static DependencyProperty AnimatedDotColorProperty = DependencyProperty.Register("AnimatedDotColor", typeof(Color), typeof(VerticalDotControl), new PropertyMetadata(Colors.Black));

        public Color BaseDotColor
        {
            get { return (Color)GetValue(BaseDotColorProperty); }
            set { SetValue(BaseDotColorProperty, value); }
        }

        public Color AnimatedDotColor
        {
            get { return (Color)GetValue(AnimatedDotColorProperty); }
            set { SetValue(AnimatedDotColorProperty, value); }
        }

        /// <summary>
        /// Defaults to false, and WPF does not run the callback for a default value, so nothing
        /// animates until IsAnimating is set to true.
        /// </summary>
        public static DependencyProperty IsAnimatingProperty = DependencyProperty.Register("IsAnimating", typeof(bool), typeof(VerticalDotControl), new PropertyMetadata(false, StartStop));

        public bool IsAnimating
        {
            get { return (bool)GetValue(IsAnimatingProperty); }
            set { SetValue(IsAnimatingProperty, value); }
        }

        /// <summary>
        /// Does nothing if the control has no ProgressStoryboard resource or that resource is not a
        /// Storyboard. Begin restarts the storyboard from its start each time IsAnimating becomes
        /// true.
        /// </summary>
        private static void StartStop(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            VerticalDotControl me = obj as VerticalDotControl;

            if (me != null)
            {
                Storyboard animation = me.Resources["ProgressStoryboard"] as Storyboard;

                if (animation != null)
                {
                    if (me.IsAnimating)
                    {
                        animation.Begin();
                    }
                    else
                    {
                        animation.Stop();
                    }
                }
            }
        }

        #endregion

        public VerticalDotControl()
        {
            InitializeComponent();
        }
    }
}
