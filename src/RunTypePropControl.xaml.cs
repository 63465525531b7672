/*
 * A property editor whose code only names RunTypeProperty as its view model type, so a host can
 * bind and show it when that view model is listed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for RunTypePropControl.xaml
    /// </summary>
    public partial class RunTypePropControl : UserControl, IPropertyControl
    {
        public RunTypePropControl()
        {
            InitializeComponent();
        }

        #region IPropertyControl Members

        public Type ViewModelType
        {
            get { return (typeof(RunTypeProperty)); }
        }


        #endregion
    }
}
