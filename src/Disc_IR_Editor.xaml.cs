using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Edits the chapters of a calibration disc and the remote commands that reach each one from
    /// the disc menu; they are kept in the user data folder.
    /// </summary>
    public partial class Disc_IR_Editor : UserControl
    {
        /// <summary>
        /// Without a bootstrapper, the default user data folder is used. Load and Save both use
        /// this one folder.
        /// </summary>
        private readonly string folder = Bootstrapper.Instance == null ? UsersFileInfo.DefaultUserDataDirPath : Bootstrapper.Instance.ConfigManager.UsersFileInfo.UserDataDirPath;
        private readonly DiscIR_Set discSet;

        public Disc_IR_Editor()
        {
            InitializeComponent();
            discSet = DiscIR_Set.Load(folder);
            Root.DataContext = discSet;
        }

        private DiscChapter Selected
        {
            get { return ChapterList.SelectedItem as DiscChapter; }
        }

        private void AddChapter(object sender, RoutedEventArgs e)
        {
            // The name comes from the count. After a removal, names can repeat: with two chapters,
            // removing "Chapter 1" and adding a chapter gives a second "Chapter 2".
            var chapter = new DiscChapter { Name = "Chapter " + (discSet.Chapters.Count + 1) };
            discSet.Chapters.Add(chapter);
            ChapterList.SelectedItem = chapter;
        }

        private void RemoveChapter(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
            {
                discSet.Chapters.Remove(Selected);
            }
        }

        private void AddCommand(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
            {
                // The button's Tag must hold a DVDCommands value, or this cast throws.
                Selected.Commands.Add((DVDCommands)((Button)sender).Tag);
            }
        }

        private void RemoveLastCommand(object sender, RoutedEventArgs e)
        {
            if (Selected != null && Selected.Commands.Count > 0)
            {
                // Commands are removed from the end only, undoing the most recent addition.
                Selected.Commands.RemoveAt(Selected.Commands.Count - 1);
            }
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            // Edits stay in memory until this is called.
            discSet.Save(folder);
        }
    }
}
