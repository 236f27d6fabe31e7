namespace pelsaZo.Presentation.UserControls
{
	#region Namespaces

	using System;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;


	#endregion

	/// <summary>
	///     Interaction logic for UCTimePicker.xaml
	/// </summary>
	public partial class UCTimePicker : UserControl
	{
		#region Constructors

		/// <summary>
		///     Initializes a new instance of the UCTimePicker class.
		/// </summary>
		public UCTimePicker()
		{
			InitializeComponent();

			// The inner Border, not the control itself, takes this as its DataContext. The Hours,
			// Minutes and AMPM bindings then resolve here, and the control's own DataContext stays
			// inherited for whoever binds SelectedTime.
			TimeControl.DataContext = this;
		}

		#endregion

		#region SelectedTime dependency property

		/// <summary>
		///     The _selected time dependency prop
		/// </summary>
		public static readonly DependencyProperty SelectedTimeProperty =
			DependencyProperty.Register("SelectedTime", typeof(DateTime), typeof(UCTimePicker),
										new UIPropertyMetadata(OnValueChanged));

		/// <summary>
		///     Gets or sets the selected time.
		/// </summary>
		/// <value>
		///     The selected time.
		/// </value>
		public DateTime SelectedTime
		{
			get { return (DateTime)GetValue(SelectedTimeProperty); }
			set { SetValue(SelectedTimeProperty, value); }
		}

		/// <summary>
		///     Called when [value changed].
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
		private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UCTimePicker ucTime = obj as UCTimePicker;
			// The time is written in the invariant "hh:mm tt" form whatever the current culture,
			// so "09:05 AM" gives ["09", "05", "AM"].
			string[] timeArray = ((DateTime)e.NewValue).ToString("hh:mm tt", CultureInfo.InvariantCulture).Split(':', ' ');

			if (timeArray.Length == 3)
			{
				string hours = timeArray[0];
				if (hours.Length == 1)
				{
					// Pads to two digits, the same form ChangeHours writes, e.g. "9" becomes "09".
					hours = "0" + hours;
				}

				// Each of these three assignments fires OnTimeChanged, which writes SelectedTime
				// back from the fields as they stand at that moment.
				ucTime.Hours = hours;
				ucTime.Minutes = timeArray[1];
				ucTime.AMPM = timeArray[2];
			}
		}

		#endregion

		#region Hours property

		/// <summary>
		///     The _hours property
		/// </summary>
		public static readonly DependencyProperty HoursProperty =
			DependencyProperty.Register("Hours", typeof(string), typeof(UCTimePicker),
										new UIPropertyMetadata(OnTimeChanged));

		/// <summary>
		///     Gets or sets the hours.
		/// </summary>
		/// <value>
		///     The hours.
		/// </value>
		public string Hours
		{
			get { return (string)GetValue(HoursProperty); }
			set { SetValue(HoursProperty, value); }
		}

		#endregion

		#region Minutes property

		/// <summary>
		///     The _minutes property
		/// </summary>
		public static readonly DependencyProperty MinutesProperty =
			DependencyProperty.Register("Minutes", typeof(string), typeof(UCTimePicker),
										new UIPropertyMetadata(OnTimeChanged));

		/// <summary>
		///     Gets or sets the minutes.
		/// </summary>
		/// <value>
		///     The minutes.
		/// </value>
		public string Minutes
		{
			get { return (string)GetValue(MinutesProperty); }
			set { SetValue(MinutesProperty, value); }
		}

		#endregion

		#region AMPM property

		/// <summary>
		///     The _ampm property
		/// </summary>
		public static readonly DependencyProperty AMPMProperty =
			DependencyProperty.Register("AMPM", typeof(string), typeof(UCTimePicker), new UIPropertyMetadata(OnTimeChanged));

		/// <summary>
		///     Gets or sets the ampm.
		/// </summary>
		/// <value>
		///     The ampm.
		/// </value>
		public string AMPM
		{
			get { return (string)GetValue(AMPMProperty); }
			set { SetValue(AMPMProperty, value); }
		}

		#endregion

		#region OnTimeChanged

		/// <summary>
		///     Called when [time changed].
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
		private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Shared handler for Hours, Minutes and AMPM; it rebuilds SelectedTime from all three.
			UCTimePicker ucTime = obj as UCTimePicker;

			// Empty or non-numeric text leaves the value at 0.
			int.TryParse(ucTime.Hours, out int hours);

			int.TryParse(ucTime.Minutes, out int minutes);

			// Minutes are not padded here, e.g. 9, 5 and "PM" give "9:5 PM".
			string timeString = $"{hours}:{minutes} {ucTime.AMPM}";
			// Parse uses the invariant culture, so AMPM must be "AM" or "PM" or a
			// FormatException is thrown. A time-only string takes the current date; a date
			// already selected is kept.
			DateTime time = DateTime.Parse(timeString, CultureInfo.InvariantCulture);
			ucTime.SelectedTime = ucTime.SelectedTime == DateTime.MinValue ? time : ucTime.SelectedTime.Date + time.TimeOfDay;
		}

		#endregion

		#region Events

		/// <summary>
		///     Handles the Down Click event of the button control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void btnDown_Click(object sender, RoutedEventArgs e)
		{
			// The arrow buttons are not focusable, so a click leaves focus in the field being
			// edited. With no field focused the name is empty and nothing changes.
			string controlName = GetControlWithFocus().Name;

			if ("txtHours".Equals(controlName))
			{
				ChangeHours(false);
			}
			else if ("txtMinutes".Equals(controlName))
			{
				ChangeMinutes(false);
			}
			else if ("txtAmPm".Equals(controlName))
			{
				ToggleAmPm();
			}
		}

		/// <summary>
		///     Handles the Up Click event of the button control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void btnUp_Click(object sender, RoutedEventArgs e)
		{
			string controlName = GetControlWithFocus().Name;

			if ("txtHours".Equals(controlName))
			{
				ChangeHours(true);
			}
			else if ("txtMinutes".Equals(controlName))
			{
				ChangeMinutes(true);
			}
			else if ("txtAmPm".Equals(controlName))
			{
				ToggleAmPm();
			}
		}

		/// <summary>
		///     Handles the PreviewTextInput event of the txtAmPm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
		private void txtAmPm_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// All typed text is swallowed, so AM/PM changes only through ToggleAmPm.
			e.Handled = true;
		}

		/// <summary>
		///     Handles the KeyUp event of the textbox control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
		private void txt_KeyUp(object sender, KeyEventArgs e)
		{
			if (Key.Up.Equals(e.Key))
			{
				btnUp_Click(this, null);
			}
			else if (Key.Down.Equals(e.Key))
			{
				btnDown_Click(this, null);
			}
		}

		/// <summary>
		///     Handles the MouseWheel event of the textbox control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseWheelEventArgs" /> instance containing the event data.</param>
		private void txt_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// A positive delta (wheel turned away from the user) steps up; zero or negative steps
			// down.
			if (e.Delta > 0)
			{
				btnUp_Click(this, null);
			}
			else
			{
				btnDown_Click(this, null);
			}
		}

		/// <summary>
		///     Handles the PreviewKeyUp event of the textbox control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
		private void txt_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			// Runs after the key has already reached the text; text containing any non-digit is
			// left as is. Empty text passes this check and parses as 0.
			if (!textBox.Text.All(char.IsNumber))
			{
				e.Handled = true;
				return;
			}

			int.TryParse(textBox.Text, out int imputValue);

			if ("txtHours".Equals(textBox.Name))
			{
				if (imputValue > 12)
				{
					// E.g. "1" followed by "5" gives "15", which EnforceLimits cuts back to "1".
					EnforceLimits(e, textBox);
				}
			}
			else if ("txtMinutes".Equals(textBox.Name))
			{
				if (imputValue > 59)
				{
					EnforceLimits(e, textBox);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///     Changes the hours.
		/// </summary>
		/// <param name="isUp">if set to <c>true</c> [is up].</param>
		private void ChangeHours(bool isUp)
		{
			// Leaves the field as is if it is empty or not numeric.
			if (!int.TryParse(txtHours.Text, out int hours))
			{
				return;
			}

			if (isUp)
			{
				hours++;
				// Hours wrap within 1–12: up from 12 gives 1, down from 1 gives 12.
				if (hours == 13)
				{
					hours = 1;
				}
			}
			else
			{
				hours--;
				if (hours == 0)
				{
					hours = 12;
				}
			}

			string txtHoursValue = Convert.ToString(hours);

			if (hours < 10)
			{
				txtHoursValue = "0" + Convert.ToString(hours);
			}

			txtHours.Text = txtHoursValue;
		}

		/// <summary>
		///     Changes the minutes.
		/// </summary>
		/// <param name="isUp">if set to <c>true</c> [is up].</param>
		private void ChangeMinutes(bool isUp)
		{
			if (!int.TryParse(txtMinutes.Text, out int minutes))
			{
				return;
			}

			if (isUp)
			{
				minutes++;
				// Minutes wrap within 0–59.
				if (minutes == 60)
				{
					minutes = 0;
				}
			}
			else
			{
				minutes--;
				if (minutes == -1)
				{
					minutes = 59;
				}
			}

			string txtMinutesValue = Convert.ToString(minutes);

			if (minutes < 10)
			{
				txtMinutesValue = "0" + Convert.ToString(minutes);
			}

			txtMinutes.Text = txtMinutesValue;
		}

		/// <summary>
		///     Enforces the limits.
		/// </summary>
		/// <param name="e">The instance containing the event data.</param>
		/// <param name="textBox">The text box.</param>
		private static void EnforceLimits(KeyEventArgs e, TextBox textBox)
		{
			string enteredValue = GetEnteredValue(e.Key);

			// Replace removes every occurrence of the digit. "15" with key 5 gives "1"; "22" with
			// key 2 gives "", so the fallback below keeps just "2".
			string value = textBox.Text.Replace(enteredValue, "");

			if (string.IsNullOrEmpty(value))
			{
				value = enteredValue;
			}

			textBox.Text = value;
			e.Handled = true;
		}

		/// <summary>
		///     Gets the control with focus.
		/// </summary>
		/// <returns></returns>
		private TextBox GetControlWithFocus()
		{
			// Falls back to a new unnamed TextBox so callers can read Name without a null check.
			TextBox textBox = new TextBox();
			if (txtHours.IsFocused)
			{
				textBox = txtHours;
			}
			else if (txtMinutes.IsFocused)
			{
				textBox = txtMinutes;
			}
			else if (txtAmPm.IsFocused)
			{
				textBox = txtAmPm;
			}

			return textBox;
		}

		/// <summary>
		///     Gets the entered value.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		private static string GetEnteredValue(Key key)
		{
			// Only top-row and numpad digit keys map to a digit; every other key yields an empty
			// string.
			string value = string.Empty;

			switch (key)
			{
				case Key.D0:
				case Key.NumPad0:
					value = "0";
					break;
				case Key.D1:
				case Key.NumPad1:
					value = "1";
					break;
				case Key.D2:
				case Key.NumPad2:
					value = "2";
					break;
				case Key.D3:
				case Key.NumPad3:
					value = "3";
					break;
				case Key.D4:
				case Key.NumPad4:
					value = "4";
					break;
				case Key.D5:
				case Key.NumPad5:
					value = "5";
					break;
				case Key.D6:
				case Key.NumPad6:
					value = "6";
					break;
				case Key.D7:
				case Key.NumPad7:
					value = "7";
					break;
				case Key.D8:
				case Key.NumPad8:
					value = "8";
					break;
				case Key.D9:
				case Key.NumPad9:
					value = "9";
					break;
			}

			return value;
		}

		/// <summary>
		///     Toggles the ampm.
		/// </summary>
		private void ToggleAmPm()
		{
			// Any text other than exactly "AM", including empty, becomes "AM".
			if ("AM".Equals(txtAmPm.Text))
			{
				txtAmPm.Text = "PM";
			}
			else
			{
				txtAmPm.Text = "AM";
			}
		}

		#endregion
	}
}
