namespace pelsaZo.Presentation.UserControls
{
	/// <summary>
	///     Interaction logic for UCDateTimePicker.xaml
	/// </summary>

	#region Namespaces

	using System;
	using System.Windows;
	using System.Windows.Controls;

	#endregion

	public partial class UCDateTimePicker : UserControl
	{
		#region Properties

		/// <summary>
		///     The selected date time property
		/// </summary>
		public static readonly DependencyProperty SelectedDateTimeProperty =
			DependencyProperty.Register("SelectedDateTime", typeof(DateTime?), typeof(UCDateTimePicker));

		#endregion

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the UCDateTimePicker class.
		/// </summary>
		public UCDateTimePicker()
		{
			InitializeComponent();

			// DataContext is set on the two inner controls rather than on this control. Their
			// bindings reach SelectedDateTime, while a host can still bind SelectedDateTime from
			// its own inherited context.
			DateControl.DataContext = this;
			TimeControl.DataContext = this;
		}

		#endregion

		/// <summary>
		///     Gets or sets the selected date time.
		/// </summary>
		/// <value>
		///     The selected date time.
		/// </value>
		public DateTime? SelectedDateTime
		{
			get { return (DateTime?)GetValue(SelectedDateTimeProperty); }
			set { SetValue(SelectedDateTimeProperty, value); }
		}
	}
}
