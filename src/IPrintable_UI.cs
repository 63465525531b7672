/*
 * Contract for UI elements that can be switched into and out of print mode.
 */
namespace CalUI
{
    interface IPrintable_UI
    {
        bool PrintMode { get; set; }
    }
}
