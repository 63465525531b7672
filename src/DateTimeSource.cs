using Cal.CalIO;
using System;
using System.ComponentModel;

namespace CalUI
{
    /// <summary>
    /// Represents a class that handles date and time data. 
    /// </summary>
	public class DateTimeSource : ICalDataSourceProvider, INotifyPropertyChanged
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeSource" /> class.
		/// </summary>
		public DateTimeSource()
		{

		}

		/// <summary>
		/// The stored time.
		/// </summary>
		DateTime _StoredTime = DateTime.Now;
		/// <summary>
		/// Gets or sets the stored time.
		/// </summary>
		/// <value>
		/// The stored time.
		/// </value>
		public DateTime StoredTime
		{
			get { return _StoredTime; }
			set
			{
				// Assigning the same moment raises no PropertyChanged, so bindings refresh only on
				// real changes.
				if (value != _StoredTime)
				{
					_StoredTime = value;
					OnPropertyChanged("StoredTime");
				}
			}
		}

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property names
        /// </summary>
        static String[] _PropertyNames = new String[] { "Short Date", "Long Date", "Short Date and Time", "Long Date and Time", "Time Only", "Custom Date" };

        /// <summary>
        /// Set while the property panel selects "Custom Date" again after a click on the field
        /// list; that selection asks the user for the date to show.
        /// </summary>
        public static bool _CboCustomDateClicked;
        /// <summary>
        /// Gets the property names.
        /// </summary>
        /// <value>
        /// The property names.
        /// </value>
        public String[] PropertyNames { get { return _PropertyNames; } }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public IFieldValue GetPropertyValue(String propertyName)
		{
			// Names must match _PropertyNames exactly, case included; each uses a standard .NET
			// format specifier rendered in the current culture.
			switch(propertyName)
			{
			case "Short Date":
				return new StringFieldValue(StoredTime.ToString("d"));
			case "Long Date":
				return new StringFieldValue(StoredTime.ToString("D"));
			case "Short Date and Time":
				return new StringFieldValue(StoredTime.ToString("g"));
			case "Long Date and Time":
				return new StringFieldValue(StoredTime.ToString("f"));
			case "Time Only":
				return new StringFieldValue(StoredTime.ToString("t"));
			case "Custom Date":
				if (_CboCustomDateClicked)
				{
					PromptCustomDate();
				}
				return new StringFieldValue(StoredTime.ToString("d"));
			}
			// Any other name, null included, yields an empty string value rather than null or an
			// exception.
			return new StringFieldValue("");
		}

		/// <summary>
		/// Asks the user for a date; one that reads as a date becomes the stored time.
		/// </summary>
		void PromptCustomDate()
		{
			PromptDialog dialog = new PromptDialog(CalAppPlatform.Localizer.LOC("CUSTOM_DATE"), CalAppPlatform.Localizer.LOC("ENTER_DATE"));
			dialog.TextBox1.Text = StoredTime.ToString("d");
			DateTime date;
			if (dialog.ShowDialog() == true && DateTime.TryParse(dialog.TextBox1.Text, out date))
			{
				StoredTime = date;
			}
		}

		void OnPropertyChanged(String propertyName)
		{
			// Copying the delegate first keeps a subscriber that unsubscribes after the null check
			// from causing a null call.
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler!=null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

	}
}
