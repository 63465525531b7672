/*
 * Opens the source finder and the display finder as modal dialogs, and disposes each finder once
 * its dialog closes.
 */
namespace CalUI
{
    public partial class Window1VM
    {
        public override void ShowFindSource()
        {
            using (var finder = new SourceFinder(new UI_SourceSettingsVM(this)))
                finder.ShowDialog();
        }

        public override void ShowFindDisplay()
        {
            using (var finder = new DisplayFinder(new UI_DisplaySettingsVM(this), true))
                finder.ShowDialog();
        }
    }
}
