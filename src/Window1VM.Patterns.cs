namespace CalUI
{
    public partial class Window1VM
    {
        private FloatingPatternWindow appPatternWindow;

        /// <summary>
        /// The floating pattern window, made on first use; closing it only hides it.
        /// </summary>
        public FloatingPatternWindow AppPatternWindow
        {
            get { return appPatternWindow ?? (appPatternWindow = new FloatingPatternWindow(this)); }
        }
    }
}
