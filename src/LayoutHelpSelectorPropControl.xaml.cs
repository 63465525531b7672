/*
 * Lets the user build an ordered list of help topics in the view model's SelectedHelpTopics
 * collection, picking topics from a combo box and managing them in a list box. Each click handler
 * first fetches the LayoutHelpSelectorProperty from DataContext and does nothing if it is missing.
 * Add appends the combo box's topic. MoveUp and MoveDown reorder a topic by removing it and
 * inserting it at the neighbouring index. Remove deletes the entry at the list box's selected
 * index, which the code treats as an index into SelectedHelpTopics.
 */
using CalMAN_Workflow;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LayoutHelpSelectorPropControl.xaml
    /// </summary>
    public partial class LayoutHelpSelectorPropControl : UserControl, IPropertyControl
    {
        public LayoutHelpSelectorPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Names the view model type this editor is paired with through IPropertyControl.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(LayoutHelpSelectorProperty);
            }
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            LayoutHelpSelectorProperty vm = this.DataContext as LayoutHelpSelectorProperty;
            if (vm != null)
            {
                HelpTopic topic = this.TopicSelectorCB.SelectedItem as HelpTopic;
                if (topic != null)
                {
                    // The Contains check keeps each topic at most once, so adding a topic already
                    // in the list changes nothing.
                    if (!vm.SelectedHelpTopics.Contains(topic))
                    {
                        vm.SelectedHelpTopics.Add(topic);
                    }
                }
            }
        }

        private void MoveUp(object sender, RoutedEventArgs e)
        { 
            LayoutHelpSelectorProperty vm = this.DataContext as LayoutHelpSelectorProperty;
            if (vm != null)
            {
                int currentIndex = this.SelectedTopicsLB.SelectedIndex;
                // Index 0 has nowhere to move up to, and -1 means no selection, so both are
                // skipped.
                if (currentIndex > 0)
                {
                    //Get the topic
                    HelpTopic topic = vm.SelectedHelpTopics[currentIndex];

                    //Remove topic from current location
                    vm.SelectedHelpTopics.RemoveAt(currentIndex);

                    //Insert into new location 1 above
                    int newIndex = currentIndex - 1;
                    // Example: with [A,B,C] and B selected at 1, removing B gives [A,C] and
                    // inserting at 0 gives [B,A,C].
                    vm.SelectedHelpTopics.Insert(newIndex, topic);

                    //Set selected index
                    this.SelectedTopicsLB.SelectedIndex = newIndex;
                }
            }
        }

        private void MoveDown(object sender, RoutedEventArgs e)
        {
            LayoutHelpSelectorProperty vm = this.DataContext as LayoutHelpSelectorProperty;
            if (vm != null)
            {
                int currentIndex = this.SelectedTopicsLB.SelectedIndex;
                // The upper bound excludes the last item, which cannot move down; with 3 topics
                // only indexes 0 and 1 pass.
                if (currentIndex >= 0 && currentIndex < (vm.SelectedHelpTopics.Count - 1))
                {
                    //Get the topic
                    HelpTopic topic = vm.SelectedHelpTopics[currentIndex];

                    //Remove topic from current location
                    vm.SelectedHelpTopics.RemoveAt(currentIndex);

                    //Insert into new location 1 below
                    int newIndex = currentIndex + 1;
                    // Example: with [A,B,C] and B at 1, removing gives [A,C] and inserting at 2
                    // gives [A,C,B]. Reselecting afterwards keeps the same topic selected, so
                    // repeated clicks keep moving it.
                    vm.SelectedHelpTopics.Insert(newIndex, topic);

                    //Set selected index
                    this.SelectedTopicsLB.SelectedIndex = newIndex;
                }
            }
        }

        private void Remove(object sender, RoutedEventArgs e)
        {
            LayoutHelpSelectorProperty vm = this.DataContext as LayoutHelpSelectorProperty;
            if (vm != null)
            {
                int currentIndex = this.SelectedTopicsLB.SelectedIndex;
                // Rejects -1 (no selection) and any index past the end of the collection.
                if (currentIndex >= 0 && currentIndex < (vm.SelectedHelpTopics.Count))
                {
                    vm.SelectedHelpTopics.RemoveAt(currentIndex);
                }
            }
        }
    }
}
