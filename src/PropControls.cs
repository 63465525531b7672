/*
 * Defines the property-panel user controls, each implementing IPropertyControl so that its
 * ViewModelType names the view model class it edits. The button handlers cast DataContext to that
 * view model and forward the click to one of its Prompt methods, doing nothing when the cast
 * fails. CheckBoxPropControl routes design-mode checkboxes through an application context read
 * once from a static, and DataProviderPropControl steps a combo box through a fixed selection
 * sequence around a static flag on DateTimeSource.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for AbsoluteRelPropControl.xaml
	/// </summary>
	public partial class AbsoluteRelPropControl : UserControl, IPropertyControl
	{
        public AbsoluteRelPropControl()
        {
            InitializeComponent();
        }

		#region IPropertyControl Members
		
		public Type ViewModelType
		{
			get { return typeof(AbsoluteRelProperty); }
		}

		#endregion // IPropertyControl Members
	}

	public partial class AxisPropControl : UserControl, IPropertyControl
	{
        public AxisPropControl()
        {
            InitializeComponent();
        }

		#region IPropertyControl Members
		
		public Type ViewModelType
		{
			get { return typeof(AxisProperty); }
		}

		#endregion // IPropertyControl Members
	}

    public partial class BaseChildWindowPropControl : UserControl, IPropertyControl
    {
        public BaseChildWindowPropControl()
        {
            InitializeComponent();
        }

        #region IPropertyControl Members

        public Type ViewModelType {
            get { return typeof(BaseChildWindowProperties); }
        }

        #endregion // IPropertyControl Members
    }

    public partial class ButtonPropControl : UserControl, IPropertyControl
    {
        public ButtonPropControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext is a ButtonProperty; the prompt itself is left to the
        /// view model.
        /// </summary>
        private void DefineAction_Click(object sender, RoutedEventArgs e)
        {
            ButtonProperty vm = this.DataContext as ButtonProperty;

            if (vm != null)
                vm.PromptNewLogicAction();
        }

        #region IPropertyControl Members

        public Type ViewModelType
        {
            get { return typeof(ButtonProperty); }
        }

        #endregion // IPropertyControl Members
    }

    /// <summary>
    /// Interaction logic for ChartStylePropControl.xaml
    /// </summary>
    public partial class ChartStylePropControl : UserControl, IPropertyControl {
        public static DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ChartStyleProperty));


        public ChartStylePropControl()
        {
            // Title is assigned before InitializeComponent, so the value is already in place when
            // the XAML-defined content is built.
            this.Title = Localizer.LOC("CHART_STYLE");
            this.InitializeComponent();
        }

		#region IPropertyControl Members
		
        public Type ViewModelType
        {
			get { return typeof(ChartStyleProperty); }
		}

        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        #endregion // IPropertyControl Members
    }

    /// <summary>
    /// Interaction logic for CheckBoxPropControl.xaml
    /// </summary>
    public partial class CheckBoxPropControl : UserControl, IPropertyControl {
        /// <summary>
        /// Captured once in the constructor from a static; if that static is null then, the
        /// design-mode handling below stays off for this instance even if the static is set later.
        /// </summary>
        private CalAppContext appContext;

        public CheckBoxPropControl() {
            this.InitializeComponent();
            appContext = this.WorkflowContextProp;
        }

		#region IPropertyControl Members
		
        public Type ViewModelType {
			get { return typeof(CheckBoxProperty); }
		}

        #endregion // IPropertyControl Members

        public CalAppContext WorkflowContextProp {
            get { return CheckBoxProperty.WorkflowContext; }
        }

        /// <summary>
        /// Only checkboxes whose view model is of type DesignMode are acted on; any other checkbox
        /// is left to its XAML bindings.
        /// </summary>
        private void myCheckBox_Click(object sender, RoutedEventArgs e) {
            var cb = sender as CheckBox;
            if (cb == null)
                return;
            var cbType =  cb.DataContext as CheckBoxProperty;
            if (cbType == null)
                return;

            if (appContext != null && cbType.CheckBoxType == CheckBoxTypes.DesignMode) {
                // A null IsChecked counts as unchecked.
                var isChecked = cb.IsChecked.HasValue && cb.IsChecked.Value;
                appContext.HandleUserRequestedDesignMode(isChecked);

                //to clean up the isChecked value.
                var be = BindingOperations.GetBindingExpression(cb, CheckBox.IsCheckedProperty);
                // The click has already toggled IsChecked locally, but the OneWay binding never
                // writes back, so re-reading the source makes the box show the view model's
                // IsRequested value rather than the raw click.
                if (be != null)
                    be.UpdateTarget();
            }
        }

        /// <summary>
        /// Runs on each DataContext change, so every newly bound design-mode view model gets a
        /// fresh binding.
        /// </summary>
        private void myCheckBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var cb = sender as CheckBox;
            if (cb == null)
                return;
            var cbType = cb.DataContext as CheckBoxProperty;
            if (cbType == null)
                return;


            if (appContext != null && cbType.CheckBoxType == CheckBoxTypes.DesignMode) {
                // OneWay keeps clicks from writing IsRequested directly; state changes go only
                // through HandleUserRequestedDesignMode in the click handler.
                var b = new Binding("IsRequested") { Mode = BindingMode.OneWay };

                cb.SetBinding(CheckBox.IsCheckedProperty, b);
            }
        }
    }
    public partial class CheckBoxPropControlContainer : UserControl, IPropertyControl {
        public CheckBoxPropControlContainer()
        {
            this.InitializeComponent();
        }

		#region IPropertyControl Members
		
        public Type ViewModelType
        {
			get { return typeof(CheckBoxPropertyContainer); }
		}

		#endregion // IPropertyControl Members
	}

    /// <summary>
    /// Interaction logic for DataProviderPropControl.xaml
    /// </summary>
    public partial class DataProviderPropControl : UserControl, IPropertyControl {
        public DataProviderPropControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext is a DataProviderProperty.
        /// </summary>
        private void UserField_Click(object sender, RoutedEventArgs e) {
            DataProviderProperty vm = this.DataContext as DataProviderProperty;

            if (vm != null)
                vm.PromptUserFields();
        }

        #region IPropertyControl Members
		
        public Type ViewModelType {
			get { return typeof(DataProviderProperty); }
		}

        /// <summary>
        /// Acts only when the data source's current property key is "Custom Date".
        /// </summary>
        private void cbField_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            DataProviderProperty vm = this.DataContext as DataProviderProperty;
            if (vm != null) {
                if (vm.MyDataSource.CurrentPropertyName.Key == "Custom Date") {
                    // KeyValuePair compares by value, so these new pairs select the existing combo
                    // items with the same key and value. Switching to Short Date first makes the
                    // next Custom Date assignment a real selection change, and that change happens
                    // while the static flag is true. The flag is cleared before the final
                    // assignment, so the combo box ends on Short Date with the flag false.
                    DateTimeSource._CboCustomDateClicked = true;
                    cbField.SelectedItem = new System.Collections.Generic.KeyValuePair<String, String>("Short Date", "Short Date");
                    cbField.SelectedItem = new System.Collections.Generic.KeyValuePair<String, String>("Custom Date", "Custom Date");
                    DateTimeSource._CboCustomDateClicked = false;
                    cbField.SelectedItem = new System.Collections.Generic.KeyValuePair<String, String>("Short Date", "Short Date");
                }
            }
        }
        #endregion // IPropertyControl Members
    }

    /// <summary>
    /// Interaction logic for DataSourcePropControl.xaml
    /// </summary>
    public partial class DataSourcePropControl : UserControl, IPropertyControl
    {
        public DataSourcePropControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each browse handler below does nothing unless DataContext is a DataSourceProperty, and
        /// each calls a different prompt: a single context, multiple contexts, or a layout.
        /// </summary>
        private void DataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            DataSourceProperty vm = this.DataContext as DataSourceProperty;

            if (vm != null)
                vm.PromptNewContext();
        }

        #region IPropertyControl Members

        public Type ViewModelType
        {
            get { return typeof(DataSourceProperty); }
        }

        private void MultiDataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            DataSourceProperty vm = this.DataContext as DataSourceProperty;

            if (vm != null)
                vm.PromptMultiNewContext();
        }

        private void LayoutDataSourceBrowse_Button_Click(object sender, RoutedEventArgs e) {
            DataSourceProperty vm = this.DataContext as DataSourceProperty;

            if (vm != null)
                vm.PromptNewLayout();
        }
        #endregion // IPropertyControl Members
    }

    /// <summary>
    /// Interaction logic for DataStringFormatPropControl.xaml
    /// </summary>
    public partial class DataStringFormatPropControl : UserControl, IPropertyControl
    {
        public DataStringFormatPropControl()
        {
            this.InitializeComponent();
        }

        #region IPropertyControl Members
		
        public Type ViewModelType {
			get { return typeof(DataProviderProperty); }
		}

        #endregion // IPropertyControl Members
    }
}
