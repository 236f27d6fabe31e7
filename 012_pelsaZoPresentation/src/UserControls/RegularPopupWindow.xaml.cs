namespace pelsaZo.Presentation.UserControls
{
	#region Namespaces

	using pelsaZo.Presentation.Views;
	using pelsaZo.UserControlModel;
	using pelsaZo.Application.Views.Interfaces;
	using System;
	using System.Configuration;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	#endregion

	/// <summary>
	///     Interaction logic for RegularPopupWindow.xaml
	/// </summary>
	public partial class RegularPopupWindow : IRegularPopupView
	{
		#region Fields decalarations

		/// <summary>
		///     The is key down flag
		/// </summary>
		private bool isKeyDown = true;

		/// <summary>
		///     The form min height
		/// </summary>
		private double formMinHeight = SystemParameters.PrimaryScreenHeight * .4;

		/// <summary>
		///     The form min width
		/// </summary>
		private double formMinWidth = SystemParameters.PrimaryScreenWidth * .4;

		#endregion

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the RegularPopupWindow class.
		/// </summary>
		public RegularPopupWindow()
		{
			InitializeComponent();

			// Starts at 41% × 48% of the primary screen, just above the 40% × 40% floor kept by
			// WindowBase_SizeChanged. On a 1080-pixel screen that is 442.8 high against a 432
			// minimum.
			Height = SystemParameters.PrimaryScreenHeight * .41;
			Width = SystemParameters.PrimaryScreenWidth * .48;

			// Only a setting equal to "True", in any case, selects the night style. Both styles
			// attach the item MouseLeftButtonUp handler, so click-to-pick works in either mode.
			if (ConfigurationManager.AppSettings["IsNightMode"].ToSafeString().Equals("True", StringComparison.InvariantCultureIgnoreCase))
			{
				lstBox.ItemContainerStyle = this.TryFindResource("PopupListboxItemStyleNite") as Style;
			}
			else
			{
				lstBox.ItemContainerStyle = this.TryFindResource("PopupListboxItemStyleDay") as Style;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Hooks the events.
		/// </summary>
		public void HookEvents()
		{
			// Enter-to-confirm exists only after the caller runs HookEvents; the constructor does
			// not hook it.
			lstBox.PreviewKeyDown += lstBox_PreviewKeyDown;
		}

		/// <summary>
		/// Handles the MouseLeftButtonUp event of the window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
		private void RegularPopupWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// An item click closes with DialogResult true, but only once the bound Value is
			// non-null and the window is showing.
			var dataContext = DataContext as PopupDataContext;

			// if open from the filter panel of the vitals
			if (dataContext?.Value != null && IsVisible)
			{
				// close
				DialogResult = true;
			}
		}

		/// <summary>
		/// Handles the PreviewKeyDown event of the lstBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
		private void lstBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			isKeyDown = false;
			if (e.Key == Key.Enter)
			{
				// Enter confirms whatever is selected, including no selection.
				DialogResult = true;
			}
		}

		/// <summary>
		/// Handles the Loaded event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// scroll the selected on the list
			if (lstBox.SelectedItem != null)
			{
				// Brings the preselected item into view when the window opens.
				lstBox.ScrollIntoView(lstBox.SelectedItem);
			}
		}

		/// <summary>
		/// Handles the SizeChanged event of the WindowBase control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SizeChangedEventArgs" /> instance containing the event data.</param>
		private void WindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Same one-dimension-per-event floor as the multi-select window, here relative to
			// screen size.
			if (e.NewSize.Height < formMinHeight)
			{
				Height = formMinHeight;
			}
			else if (e.NewSize.Width < formMinWidth)
			{
				Width = formMinWidth;
			}
		}
		private void lstBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Same template assumption and end-of-list jump as in MultiSelectPopupWindow.
			ScrollViewer viewer = (ScrollViewer)(VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(lstBox, 0), 0));
			var numberOfLinesScrolled = System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
			if (viewer != null && e.Delta < 0 && viewer.VerticalOffset + numberOfLinesScrolled > viewer.ScrollableHeight)
			{
				viewer.ScrollToVerticalOffset(viewer.ScrollableHeight);
			}
		}
		#endregion
	}
}
