namespace CalUI
{
    public partial class Window1VM
    {
        partial void OpenFindSource()
        {
            using (var finder = new SourceFinder(new UI_SourceSettingsVM(this)))
                finder.ShowDialog();
        }

        partial void OpenFindDisplay()
        {
            using (var finder = new DisplayFinder(new UI_DisplaySettingsVM(this), true))
                finder.ShowDialog();
        }
    }
}
