namespace CalMAN_Workflow
{
    public partial class Preferences
    {
        /// <summary>
        /// The name of the database column-name definition the user picked.
        /// </summary>
        public string SelectedDB_Definition { get; set; }
    }
}
