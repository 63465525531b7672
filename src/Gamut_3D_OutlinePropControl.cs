using System;
using System.Windows;
using System.Windows.Controls;

using Cal.CalIO;

using CalMAN_Workflow;

namespace CalUI
{
	#region Gamut Outline Control

	/// <summary>
	/// User Control used for gamut viewer property control.
	/// </summary>
	public partial class Gamut_3D_OutlinePropControl : UserControl, IPropertyControl
	{
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public Gamut_3D_OutlinePropControl()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// prompts the user for the user fields to be displayed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UserField_Click(object sender, RoutedEventArgs e)
		{
			// The data context is used as its DataProviderProperty base, so the prompt works for
			// any property of that type.
			DataProviderProperty prop = this.DataContext as DataProviderProperty;
			if (prop != null)
			{
				prop.PromptUserFields();
			}
		}

		/// <summary>
		/// type of the view model
		/// </summary>
		public Type ViewModelType
		{
			// This type ties the control to its view model, and must match the view model the
			// control is bound to.
			get
			{
				return typeof(Gamut_3D_OutlineProperty);
			}
		}
	}
	#endregion
}
