using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cal.CalIO;
using CalMAN_Workflow;
using Orientation = System.Windows.Controls.Orientation;

namespace CalUI
{
    /// <summary>
    /// Makes the visual of a display control: its name beside the adapter of its kind.
    /// </summary>
    public class DisplayControlVisuals : IValueConverter
    {
        /// <summary>
        /// This must stay above Template. Static fields initialise in textual order, and
        /// NewTemplate reads Instance.
        /// </summary>
        public static readonly DisplayControlVisuals Instance = new DisplayControlVisuals();

        /// <summary>The item template of the adjustment panels' lists of display controls.</summary>
        public static readonly DataTemplate Template = NewTemplate();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var control = value as DynamicControl;
            if (control == null)
                return null;
            var panel = new DockPanel { Margin = new Thickness(2) };
            panel.Children.Add(new TextBlock { Text = control.Name, Width = 120, VerticalAlignment = VerticalAlignment.Center });
            // Each conversion builds a new adapter and visuals. GetVisuals must return a
            // UIElement, or the cast throws.
            panel.Children.Add((UIElement)DisplayControlAdapters.Create(control).GetVisuals());
            return panel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display only; there is no way back from a panel to a control.
            throw new NotSupportedException();
        }

        private static DataTemplate NewTemplate()
        {
            var item = new FrameworkElementFactory(typeof(ContentControl));
            // A binding with no path passes the item itself to Convert.
            item.SetBinding(ContentControl.ContentProperty, new Binding { Converter = Instance });
            return new DataTemplate { VisualTree = item };
        }
    }

    /// <summary>
    /// The adapter that shows a display control, by the control's kind.
    /// </summary>
    public static class DisplayControlAdapters
    {
        /// <summary>
        /// The first matching type wins. A control type deriving from more than one of these gets
        /// the earliest adapter, so a subclass must be tested before its base. Unknown kinds get a
        /// blank adapter.
        /// </summary>
        public static BaseInteractiveDisplayControl Create(DynamicControl control)
        {
            if (control is BoolDisplayControl)
                return new BoolInteractiveDisplayControl((BoolDisplayControl)control);
            if (control is ButtonDisplayControl)
                return new ButtonInteractiveDisplayControl((ButtonDisplayControl)control);
            if (control is EnumDisplayControl)
                return new EnumInteractiveDisplayControl((EnumDisplayControl)control);
            if (control is TextDisplayControl)
                return new TextInteractiveDisplayControl((TextDisplayControl)control);
            if (control is RangedDisplayControl)
                return new RangeInteractiveDisplayControl((RangedDisplayControl)control);
            if (control is NumericDynamicControl)
                return new NumericnteractiveDisplayControl((NumericDynamicControl)control);
            return new BlankInteractiveDisplayControl(control);
        }
    }

    /// <summary>
    /// The panel of a display's general controls (the DataContext's ControlsList), editable while
    /// AllowListEdit is true.
    /// </summary>
    public class DDC_ControlsBase : UserControl
    {
        /// <summary>
        /// Defaults to true, so the list can be edited until this is turned off.
        /// </summary>
        public static readonly DependencyProperty AllowListEditProperty = DependencyProperty.Register("AllowListEdit", typeof(bool), typeof(DDC_ControlsBase), new PropertyMetadata(true));

        protected DDC_ControlsBase(Orientation orientation)
        {
            var list = new ItemsControl { ItemTemplate = DisplayControlVisuals.Template };
            // A vertical panel keeps ItemsControl's default stacking panel; a horizontal one wraps
            // items onto new rows.
            if (orientation == Orientation.Horizontal)
                list.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            // No Source is given, so ControlsList is read from the inherited DataContext, the
            // display's.
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ControlsList"));
            // The source is set explicitly because the DataContext is the display's. Disabling the
            // list disables every control inside it.
            list.SetBinding(IsEnabledProperty, new Binding { Path = new PropertyPath(AllowListEditProperty), Source = this });
            Content = list;
        }

        public bool AllowListEdit
        {
            get { return (bool)GetValue(AllowListEditProperty); }
            set { SetValue(AllowListEditProperty, value); }
        }
    }

    public class DDC_ControlsVertical : DDC_ControlsBase
    {
        public DDC_ControlsVertical() : base(Orientation.Vertical)
        {
        }
    }

    public class DDC_ControlsHorizontal : DDC_ControlsBase
    {
        public DDC_ControlsHorizontal() : base(Orientation.Horizontal)
        {
        }
    }

    /// <summary>The CMS lists of CMS_ControlsVertical serve the horizontal layout too.</summary>
    public class CMS_ControlsHorizontal : CMS_ControlsVertical
    {
    }

    /// <summary>The cube-LUT panel is one for both layouts.</summary>
    public class CubeLUT_ControlsVertical : CubeLUT_ControlsHorizontal
    {
    }
}
