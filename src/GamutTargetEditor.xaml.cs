/*
 * A WPF user control's code-behind that forwards button clicks and read requests to a gamut target
 * view model, which it looks up from its DataContext on each use. If no view model is present,
 * setting TheAppContext builds one from the given context, wraps it in a private context object
 * and makes that the DataContext. Every handler except ReadColor does nothing when there is no
 * view model. When the DataContext changes, the view model inside an outgoing private wrapper is
 * disposed.
 */
using System;
using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    public partial class GamutTargetEditor : System.Windows.Controls.UserControl
    {
        public GamutTargetEditor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Because this type is private, only wrappers this control creates pass the type test in
        /// colorEditor_DataContextChanged_1, so contexts supplied from outside are never disposed
        /// there.
        /// </summary>
        private class SimpleGamutEditorContext : IGamutTargetDataContext
        {
            public GamutTargetEditorVM GamutVM { get; private set; }

            public SimpleGamutEditorContext(GamutTargetEditorVM vm)
            {
                GamutVM = vm;
            }
        }

        public ChildWindowBaseVM TheAppContext
        {
            get
            {
                return gamutVM == null ? null : gamutVM.ChildWindowContext;
            }

            set
            {
                // Once any IGamutTargetDataContext is in place, later assignments are ignored and
                // do not replace the existing view model.
                if (gamutVM == null)
                {
                    this.DataContext = new SimpleGamutEditorContext(new GamutTargetEditorVM(value));
                }
            }
        }

        /// <summary>
        /// Returns null when the DataContext does not implement IGamutTargetDataContext.
        /// </summary>
        GamutTargetEditorVM gamutVM
        {
            get
            {
                if (this.DataContext is IGamutTargetDataContext)
                {
                    return (this.DataContext as IGamutTargetDataContext).GamutVM;
                }

                return null;
            }
        }

        private void CopyGamutClick(object sender, RoutedEventArgs e)
        {
            if (gamutVM != null)
            {
                gamutVM.CopyGamut();
            }
        }

        private void RemoveGamutClick(object sender, RoutedEventArgs e)
        {
            if (gamutVM != null)
            {
                gamutVM.RemoveCurrentGamut();
            }
        }

        private void Sorting_NoSort(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            // Marking the event handled suppresses the DataGrid's built-in column sorting.
            e.Handled = true;
        }

        private void ReadInFullGamut(object sender, RoutedEventArgs e)
        {
            if (this.gamutVM != null)
            {
                if (gamutVM.IsQuickMode)
                {
                    // A null IsChecked on the checkbox counts as false.
                    this.gamutVM.SetupQuickGamut(measureGammaCheck.IsChecked == true);
                }

                this.gamutVM.ReadAllGamutData();
            }
        }

        private void ReadColor(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag must hold the name of a GamutColor member, or Enum.Parse
            // throws.
            GamutColor color = (GamutColor)Enum.Parse(typeof(GamutColor), (sender as System.Windows.Controls.Button).Tag.ToString());
            this.gamutVM.ReadSingle(color);
        }

        private void ReadInGamma(object sender, RoutedEventArgs e)
        {
            if (gamutVM != null)
            {
                gamutVM.ReadAndSetCustomGamma();
            }
        }

        private void CreateNewGamut(object sender, RoutedEventArgs e)
        {
            if (gamutVM != null)
            {
                gamutVM.AdNewGamut();
            }
        }

        private void colorEditor_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the outgoing value is disposed; the new DataContext's view model stays live.
            SimpleGamutEditorContext context = e.OldValue as SimpleGamutEditorContext;
            if (context != null)
            {
                context.GamutVM.Dispose();
            }
        }
    }
}
