/*
 * Two-value mode enum, MANUAL or SEARCH, shared across the UI.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    public enum IP_MODE { MANUAL, SEARCH};
}
