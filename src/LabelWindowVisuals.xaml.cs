using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// A UserControl for displaying the Label to the user.
    /// </summary>
    public partial class LabelWindowVisuals
    {
        /// <summary>
        /// Creates a LabelWindowVisuals.
        /// </summary>
        public LabelWindowVisuals()
        {
            // Everything shown here comes from the markup; no logic runs in code behind.
            InitializeComponent();
        }
    }
}
