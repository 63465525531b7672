/*
 * Lets the user pick a specialty pattern and enqueues it on the IO manager as a synchronous
 * command for the current IO context. The button re-sends the current selection, if there is one.
 * After every data context change except the first, two flags make SelectionChanged swallow the
 * next two selection changes: the first call clears fromSourceUpdateEvent and the second clears
 * fromPatternUpdateEvent.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SpecialtyPatternControl.xaml
    /// </summary>
    public partial class SpecialtyPatternControl : UserControl
    {
        bool fromSourceUpdateEvent = false;
        bool firstBind = true;
        /// <summary>
        /// This starts true, so the first selection change after construction is also swallowed.
        /// </summary>
        bool fromPatternUpdateEvent = true;

        public SpecialtyPatternControl()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            ShowCurrentPattern();
        }

        private void PatternSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fromSourceUpdateEvent)
            {
                fromSourceUpdateEvent = false;
                return;
            }

            if (fromPatternUpdateEvent == false)
                ShowCurrentPattern();
            else
                fromPatternUpdateEvent = false;
        }

        void ShowCurrentPattern()
        {
            var pattern = PatternSelector.SelectedItem as CalAppPlatform.SpecialtyPattern;
            if (pattern != null)
            {
                var specialtyPatternCommand = new PatternSourceSpecialtyCommand(
                            pattern.Command, pattern.Key, pattern.ShortName, PatternShowTypes.MostRecentMask);
                // DataContext is cast directly, so it must be a CalAppContext whenever a pattern
                // is selected.
                IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(
                    specialtyPatternCommand,
                    ((CalAppContext)DataContext).CurrentIOContext));
            }
        }

        private void boxWrapper_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (firstBind)
            {
                firstBind = false;
                return;
            }
            fromSourceUpdateEvent = true;
            fromPatternUpdateEvent = true;
        }
    }
}
