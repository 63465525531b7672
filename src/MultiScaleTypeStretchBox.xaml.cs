/*
 * Scales a hosted element to fit the control by keeping four BoundDivisionObject values bound to
 * the control's and the content's actual sizes. Each ratio object divides an available size by the
 * content's size, and each inner-size object divides an available size by a ratio, giving the size
 * the content should take before it is scaled. ScaleType picks which of these bindings are live:
 * its change callback, and the constructor for the default value, call SetScalingBindings, which
 * sets or clears the bindings for the selected mode. BoundDivisionObject recomputes Result
 * whenever either operand changes and announces it through PropertyChanged, so other bindings can
 * chain on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for MultiScaleTypeStretchBox.xaml
    /// </summary>
    [ContentProperty("StrecthContent")]
    public partial class MultiScaleTypeStretchBox : UserControl
    {
        /// <summary>
        /// Scale factors: available size divided by content size; in the two single-axis modes both
        /// are bound to the same axis, so scaling stays uniform.
        /// </summary>
        public BoundDivisionObject WidthScaleRatio { get; private set; }
        public BoundDivisionObject HeightScaleRatio { get; private set; }
        /// <summary>
        /// Content size before scaling: available size divided by the matching ratio. Example: a
        /// control 300 wide with content 600 wide gives a width ratio of 0.5 and an inner width of
        /// 300 / 0.5 = 600.
        /// </summary>
        public BoundDivisionObject InnerWidth { get; private set; }
        public BoundDivisionObject InnerHeight { get; private set; }

        #region Dependency Properties
        
        /// <summary>
        /// Hosted element; it is the ContentProperty, so it is what markup places inside the
        /// control, and the size bindings read its ActualWidth and ActualHeight.
        /// </summary>
        public static readonly DependencyProperty StrecthContentProperty =
        DependencyProperty.Register("StrecthContent", typeof(FrameworkElement),
                typeof(MultiScaleTypeStretchBox), new PropertyMetadata(new PropertyChangedCallback(SetTopLeft)));

        /// <summary>
        /// Forces new content to the top; only VerticalAlignment is set, and a null or
        /// non-FrameworkElement value is ignored.
        /// </summary>
        private static void SetTopLeft(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = e.NewValue as FrameworkElement;

            if (element != null)
                element.VerticalAlignment = VerticalAlignment.Top;
        }

        public FrameworkElement StrecthContent
        {
            get { return (FrameworkElement)GetValue(StrecthContentProperty); }
            set { SetValue(StrecthContentProperty, value); }
        }

        /// <summary>
        /// Defaults to ShrinkScaleVertically. WPF does not run the change callback for a default
        /// value, which is why the constructor calls SetScalingBindings itself.
        /// </summary>
        public static readonly DependencyProperty ScaleTypeProperty =
        DependencyProperty.Register("ScaleType", typeof(ScalingTypes),
                typeof(MultiScaleTypeStretchBox), new PropertyMetadata(ScalingTypes.ShrinkScaleVertically, new PropertyChangedCallback(UpdateScalingType)));

        /// <summary>
        /// Any change rebinds at once; every mode method sets or clears all eight operands of the
        /// four division objects, so no binding from the previous mode survives.
        /// </summary>
        private static void UpdateScalingType(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is MultiScaleTypeStretchBox)
            {
                (obj as MultiScaleTypeStretchBox).SetScalingBindings();
            }
        }

        public ScalingTypes ScaleType
        {
            get { return (ScalingTypes)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        #endregion

        /// <summary>
        /// The four division objects are created before InitializeComponent so they are non-null
        /// while it runs; SetScalingBindings then applies the default mode.
        /// </summary>
        public MultiScaleTypeStretchBox()
        {
            this.WidthScaleRatio = new BoundDivisionObject();
            this.HeightScaleRatio = new BoundDivisionObject();
            this.InnerWidth = new BoundDivisionObject();
            this.InnerHeight = new BoundDivisionObject();
            InitializeComponent();
            SetScalingBindings();            
        }

        private void SetScalingBindings()
        {
            // A ScaleType outside these four values leaves the current bindings untouched.
            switch (this.ScaleType)
            {
                case ScalingTypes.FullSize:
                    this.ResetScaling();
                    break;

                case ScalingTypes.ShrinkScaleBoth:
                    this.ShrinkToFit();
                    break;

                case ScalingTypes.ShrinkScaleHorizontally:
                    this.ShrinkToWidth();
                    break;

                case ScalingTypes.ShrinkScaleVertically:
                    this.ShrinkToHeight();
                    break;
            }
        }

        /// <summary>
        /// Assigning local values to the ratio operands replaces any one-way binding from a
        /// previous mode, giving a scale of 1. Clearing the inner-size bindings lets those operands
        /// fall back to their 1.0 default, so their Result settles at 1.
        /// </summary>
        private void ResetScaling()
        {
            WidthScaleRatio.Numerator = 1;
            WidthScaleRatio.Denominator = 1;
            HeightScaleRatio.Numerator = 1;
            HeightScaleRatio.Denominator = 1;

            BindingOperations.ClearBinding(InnerWidth, BoundDivisionObject.NumeratorProperty);
            BindingOperations.ClearBinding(InnerWidth, BoundDivisionObject.DenominatorProperty);
            BindingOperations.ClearBinding(InnerHeight, BoundDivisionObject.NumeratorProperty);
            BindingOperations.ClearBinding(InnerHeight, BoundDivisionObject.DenominatorProperty);
        }

        /// <summary>
        /// Scales each axis on its own: the width ratio comes from widths, the height ratio from
        /// heights, and both inner sizes are bound. Content 600×200 in a 300×200 control gives
        /// ratios 0.5 and 1 and an inner size of 600×200.
        /// </summary>
        private void ShrinkToFit()
        {
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualWidth") { Source = this});
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualWidth") { Source = this});
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualHeight") { Source = this});
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualHeight") { Source = this});
            
            BindingOperations.SetBinding(InnerWidth, BoundDivisionObject.NumeratorProperty, new Binding("ActualWidth") { Source = this});
            BindingOperations.SetBinding(InnerWidth, BoundDivisionObject.DenominatorProperty, new Binding("WidthScaleRatio.Result") { Source = this});
            BindingOperations.SetBinding(InnerHeight, BoundDivisionObject.NumeratorProperty, new Binding("ActualHeight") { Source = this });
            BindingOperations.SetBinding(InnerHeight, BoundDivisionObject.DenominatorProperty, new Binding("HeightScaleRatio.Result") { Source = this });
        }

        /// <summary>
        /// Uniform scale by width: both ratios divide widths, so height shrinks by the same factor.
        /// InnerWidth is unbound, and only InnerHeight is the available height divided by that
        /// factor.
        /// </summary>
        private void ShrinkToWidth()
        {
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualWidth") { Source = this });
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualWidth") { Source = this });
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualWidth") { Source = this });
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualWidth") { Source = this });

            BindingOperations.ClearBinding(InnerWidth, BoundDivisionObject.NumeratorProperty);
            BindingOperations.ClearBinding(InnerWidth, BoundDivisionObject.DenominatorProperty);
            BindingOperations.SetBinding(InnerHeight, BoundDivisionObject.NumeratorProperty, new Binding("ActualHeight") { Source = this });
            BindingOperations.SetBinding(InnerHeight, BoundDivisionObject.DenominatorProperty, new Binding("HeightScaleRatio.Result") { Source = this });

        }

        /// <summary>
        /// Mirror of ShrinkToWidth on the height axis: both ratios come from heights, and only
        /// InnerWidth stays bound.
        /// </summary>
        private void ShrinkToHeight()
        {
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualHeight") { Source = this });
            BindingOperations.SetBinding(WidthScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualHeight") { Source = this });
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.NumeratorProperty, new Binding("ActualHeight") { Source = this });
            BindingOperations.SetBinding(HeightScaleRatio, BoundDivisionObject.DenominatorProperty, new Binding("StrecthContent.ActualHeight") { Source = this });

            BindingOperations.SetBinding(InnerWidth, BoundDivisionObject.NumeratorProperty, new Binding("ActualWidth") { Source = this });
            BindingOperations.SetBinding(InnerWidth, BoundDivisionObject.DenominatorProperty, new Binding("WidthScaleRatio.Result") { Source = this});
            BindingOperations.ClearBinding(InnerHeight, BoundDivisionObject.NumeratorProperty);
            BindingOperations.ClearBinding(InnerHeight, BoundDivisionObject.DenominatorProperty);
        }
        
    }

    /// <summary>
    /// Holds Numerator / Denominator in Result. The operands are dependency properties so they can
    /// be binding targets, while Result is a plain property announced through
    /// INotifyPropertyChanged so it can be a binding source.
    /// </summary>
    public class BoundDivisionObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        #region Dependency Properties

        public static readonly DependencyProperty NumeratorProperty =
            DependencyProperty.Register("Numerator", typeof(double),
                    typeof(BoundDivisionObject), new PropertyMetadata(1.0, UpdateResult));

        public static readonly DependencyProperty DenominatorProperty =
            DependencyProperty.Register("Denominator", typeof(double),
                    typeof(BoundDivisionObject), new PropertyMetadata(1.0, UpdateResult));

        /// <summary>
        /// Runs on each change of either operand. A zero denominator gives infinity, or NaN for
        /// 0/0, and both are replaced by 1, so content with no size yet yields a scale of 1 rather
        /// than an unusable value.
        /// </summary>
        private static void UpdateResult(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BoundDivisionObject temp = obj as BoundDivisionObject;

            if (temp != null)
            {
                double result = temp.Numerator / temp.Denominator;
            
                // Result falls back to NaN only when an operand reads back as UnsetValue.
                if (temp.GetValue(BoundDivisionObject.NumeratorProperty) != DependencyProperty.UnsetValue && 
                    temp.GetValue(BoundDivisionObject.DenominatorProperty) != DependencyProperty.UnsetValue)
                {

                    temp.Result = Double.IsNaN(result) || Double.IsInfinity(result) ? 1 : result;
                }
                else
                    temp.Result = Double.NaN;
            }       
        }

        #endregion

        public double Numerator
        {
            get { return (double)GetValue(NumeratorProperty); }
            set { SetValue(NumeratorProperty, value); }
        }

        public double Denominator
        {
            get { return (double)GetValue(DenominatorProperty); }
            set { SetValue(DenominatorProperty, value); }
        }

        /// <summary>
        /// Stays NaN until the first operand change computes a value.
        /// </summary>
        private double _Result = Double.NaN;

        public double Result 
        {
            get { return _Result; }
            private set
            {
                // Inverse is derived from Result, so both names are raised together.
                if (value != _Result)
                {
                    _Result = value;
                    OnPropertyChanged("Result");
                    OnPropertyChanged("Inverse");
                }
            }
        }

        /// <summary>
        /// 1 / Result, with 0 mapped to 0 instead of infinity; a Result of 0.5 gives 2.
        /// </summary>
        public double Inverse
        {
            get { return Result != 0.0 ? 1.0/Result : 0.0; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
