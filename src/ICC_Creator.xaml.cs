/*
 * Gives the ICC creator view its view model. Setting TheAppContext builds an ICC_CreatorVM and
 * wraps it as the DataContext. The start and cancel buttons read the view model back through the
 * IiccCreatorDataContext interface.
 */
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using static CalMAN_Workflow.ICC_CreatorVM;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ICC_Creator.xaml
    /// </summary>
    public partial class ICC_Creator : UserControl
    {
        public ICC_Creator()
        {
            InitializeComponent();
        }

        public CalAppContext TheAppContext
        {
            // Write-only. A null context clears the DataContext, and both buttons then do nothing.
            set
            {
                if (value != null)
                {
                    var icc_vm = new ICC_CreatorVM(value);

                    this.DataContext = new SimpleICC_DataContext(icc_vm);
                }
                else
                {
                    this.DataContext = null;
                }
            }
        }


        private ICC_CreatorVM iccVM
        {
            get

            {
                // Yields null whenever the DataContext does not implement IiccCreatorDataContext,
                // so the null-conditional calls in the handlers skip the action.
                var  dataContext = this.DataContext as IiccCreatorDataContext;

                return dataContext?.ICC_VM;

            }
        }

        private class SimpleICC_DataContext : IiccCreatorDataContext
        {
            public ICC_CreatorVM ICC_VM { get; private set; }

            public SimpleICC_DataContext(ICC_CreatorVM vm)
            {
                this.ICC_VM = vm;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.iccVM?.StartICC_Measurements();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.iccVM?.CancelMeasurements();
        }
    }
}
