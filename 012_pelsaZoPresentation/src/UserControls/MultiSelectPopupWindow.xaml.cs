namespace pelsaZo.Presentation.UserControls
{
	#region Namespaces

	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using pelsaZo.Domain;
	using pelsaZo.Presentation.Views;
	using pelsaZo.UserControlModel;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	#endregion

	/// <summary>
	///     Interaction logic for MultiSelectPopupWindow.xaml
	/// </summary>
	public partial class MultiSelectPopupWindow
	{
		#region Fields declarations

		/// <summary>
		///     The form min height
		/// </summary>
		private int formMinHeight = 317;

		/// <summary>
		///     The form min width
		/// </summary>
		private int formMinWidth = 492;

		/// <summary>
		/// Codes that may not be combined with other selections; lstBox_SelectionChanged enforces
		/// this.
		/// </summary>
		private readonly HashSet<string> NVPNValues = new HashSet<string>
			{
							"7701001",
							"7701003",
							"7701005",
							"8801001",
							"8801003",
							"8801005",
							"8801007",
							"8801009",
							"8801013",
							"8801015",
							"8801017",
							"8801019",
							"8801021",
							"8801023"
						}
			;

		#endregion

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the MultiSelectPopupWindow class.
		/// </summary>
		public MultiSelectPopupWindow()
		{
			InitializeComponent();

			// Starts at 41% of the primary screen's height and 48% of its width, e.g. 442.8 ×
			// 921.6 on 1920 × 1080. WindowBase_SizeChanged holds the 317 × 492 floor.
			Height = SystemParameters.PrimaryScreenHeight * .41;
			Width = SystemParameters.PrimaryScreenWidth * .48;
			Loaded += MultiSelectPopupWindow_Loaded;
			KeyDown += MultiSelectPopupWindow_KeyDown;
			lstBox.SelectionChanged += lstBox_SelectionChanged;
		}

		/// <summary>
		/// Once two or more items are selected, drops the first selected item whose Value is in
		/// NVPNValues, unless its Display is "No Units Available" (any case). A single selection is
		/// never touched.
		/// </summary>
		private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedItems = lstBox.SelectedItems;

			LookupValue item = null;

			if (selectedItems.Count > 1)
			{
				foreach (var selectedItem in selectedItems)
				{
					string code = ((selectedItem as LookupValue)?.Value).ToSafeString();
					string name = ((selectedItem as LookupValue)?.Display).ToSafeString();

					if (NVPNValues.Contains(code) &&
						!name.Equals("No Units Available", StringComparison.InvariantCultureIgnoreCase))
					{
						item = selectedItem as LookupValue;
						// The loop stops at the first match, and removal happens after the loop,
						// so the collection is not changed mid-enumeration. Removing raises
						// SelectionChanged again, which drops the next match while more than one
						// item stays selected.
						break;
					}
				}

				if (item != null)
				{
					lstBox.SelectedItems.Remove(item);
				}

				lstBox.UpdateLayout();
			}

			// Runs on every change, so the filter control always receives the selection after any
			// removal.
			filterControl.SelectedItems = lstBox.SelectedItems;
		}

		#endregion
		/// <summary>
		///     Handles the KeyDown event of the MultiSelectPopupWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
		private void MultiSelectPopupWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// Closing without setting DialogResult makes ShowDialog return false.
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		/// <summary>
		///     Handles the Loaded event of the MultiSelectPopupWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void MultiSelectPopupWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// the List box is not empty ?
			if (lstBox.Items.Count > 0)
			{
				// cast the values to a collection
				var values = (DataContext as pelsaZo.UserControlModel.MultipleSelectPopupDataContext)?.Values as IEnumerable;

				// if not null loop through each
				values?.Cast<LookupValue>().ForEach(i => lstBox.SelectedItems.Add(i));
			}

			// if there is a selected item scroll to it
			if (lstBox.SelectedItem != null)
			{
				// With multiple selection, SelectedItem is the first selected item. Each
				// preselected item added above has also gone through the exclusion rule in
				// lstBox_SelectionChanged.
				lstBox.ScrollIntoView(lstBox.SelectedItem);
			}
		}

		/// <summary>
		///     Handles the Click event of the Button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		/// <summary>
		///     Handles the Click event of the Clear control to clear selection.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void Clear_Click(object sender, RoutedEventArgs e)
		{
			lstBox.SelectedItems.Clear();
		}

		/// <summary>
		///     Handles the Click event of the Button control to cancel the selection.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		///     Handles the SizeChanged event of the WindowBase control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SizeChangedEventArgs" /> instance containing the event data.</param>
		private void WindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Only one dimension is corrected per event, and height takes precedence.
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
			// Assumes the ListBox template's first visual child is a Border holding the
			// ScrollViewer; any other template makes the cast throw.
			ScrollViewer viewer = (ScrollViewer)(VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(lstBox, 0), 0));
			var numberOfLinesScrolled = System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
			// On a downward notch near the end, jumps straight to the bottom when offset plus the
			// system's lines per notch would pass it. For example, offset 18 plus 3 lines gives
			// 21, which exceeds a ScrollableHeight of 20. The event is not handled, so the normal
			// scroll still runs.
			if (viewer != null && e.Delta < 0 && viewer.VerticalOffset + numberOfLinesScrolled > viewer.ScrollableHeight)
			{
				viewer.ScrollToVerticalOffset(viewer.ScrollableHeight);
			}
		}
	}
}
