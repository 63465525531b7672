namespace Cal.CalIO
{
    public partial class CalDisplay
    {
        /// <summary>Writes every control's value to the display again, then reads them back.</summary>
        public void CommitValues()
        {
            Drive(() =>
            {
                foreach (DynamicControl control in Controls.Values)
                {
                    var text = control as TextDisplayControl;
                    if (text != null)
                        Driver.SetText(text.Key, text.TextValue);
                    else
                        Driver.SetValue(control.Key, control.Value);
                }
            });
            RefreshCache();
        }

        /// <summary>Loads the identity 1D LUT, so the display's curves pass the signal unchanged.</summary>
        public void Reset1DLut()
        {
            Drive(() => Driver.Load1DLut(new[] { new[] { 0.0, 1 }, new[] { 0.0, 1 }, new[] { 0.0, 1 } }));
        }
    }
}
