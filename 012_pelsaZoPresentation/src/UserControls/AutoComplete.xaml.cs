/*
 * An editable ComboBox that narrows its items to Meds and LookupValue entries matching the typed
 * text. A key press in the inner text box sets isKeyEvent. The TextChanged that follows calls
 * Interval_Elapsed, which clears the flag, opens the drop-down and adds a prefix filter. Text set
 * from code does not trigger this unless KeyboardService.KeyboardVisibility is true. The inner
 * text box comes from the template, so its handlers are attached only in OnApplyTemplate. On
 * losing focus, the text is reset to the selected item's display value or emptied.
 */
namespace pelsaZo.Presentation.UserControls
{
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Domain;
    using pelsaZo.Presentation.Services;
    using Funq;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AutoComplete.xaml
    /// </summary>
    public partial class AutoComplete : ComboBox
    {

        private const int defaultDelay = 100;
        private bool typeAhead;
        private int maxRecords = 10;
        private bool clearOnEmpty = true;
        private int delay = defaultDelay;
        /// <summary>
        /// Set by each key press in the inner text box, and cleared once the resulting text change
        /// is handled or focus leaves, so that only typed changes reopen the drop-down.
        /// </summary>
        private bool isKeyEvent = false;

        public AutoComplete()
        {
            this.InitializeComponent();

            // Keeps Meds whose Name, and LookupValue whose Display, contains the current text,
            // ignoring case, and hides every other item type; text "asp" keeps a Meds named "Baby
            // Aspirin".
            this.Items.Filter += s =>
            {
                var validMeds = s is Meds && (s != null && (s as Meds).Name.ToLower().Contains(this.Text.ToLower()));
                var validLookupValue = s is LookupValue && s != null && (s as LookupValue).Display.ToLower().Contains(this.Text.ToLower());
                return !validMeds ? validLookupValue : validMeds;
            };
        }


        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        [DefaultValue(defaultDelay)]
        public int Delay
        {
            get { return this.delay; }
            set { this.delay = value; }
        }

        /// <summary>
        /// Gets or sets the maximum records to load into the control.
        /// </summary>
        public int MaxRecords
        {
            get { return this.maxRecords; }
            set { this.maxRecords = value; }
        }

        /// <summary>
        /// Gets or sets the whether the control will type the suggestion in to the editable part of the control.
        /// </summary>
        public bool TypeAhead
        {
            get { return this.typeAhead; }
            set { this.typeAhead = value; }
        }




        /// <summary>
        /// Looked up by template part name on each access, so it is null until the template is
        /// applied, or if the template has no such part.
        /// </summary>
        protected TextBox EditableTextBox => this.GetTemplateChild("PART_EditableTextBox") as TextBox;


        /// <summary>
        /// Reads the property named by DisplayMemberPath from the selected item through reflection;
        /// with "Name", a selected Meds gives its name, and with nothing selected the result is
        /// empty.
        /// </summary>
        public string SelectedText =>
            this.SelectedIndex == -1 ? string.Empty :
                               this.SelectedItem.GetType().GetProperty(this.DisplayMemberPath).GetValue(this.SelectedItem, null).ToString();

        /// <summary>
        /// Gets or sets the whether the control is to clear the content if
        /// nothing is selected.
        /// </summary>
        public bool ClearOnEmpty
        {
            get { return this.clearOnEmpty; }
            set
            {
                this.clearOnEmpty = true;
            }
        }

        /// <summary>
        /// Called with null arguments from EditableTextBox_TextChanged after a typed change, so
        /// sender and e are not read.
        /// </summary>
        void Interval_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Cleared first so that text changes made later from code are not treated as typing.
            this.isKeyEvent = false;

            this.IsDropDownOpen = true;

            AutoCompleteArgs args = new AutoCompleteArgs(this.Text);

            var searchText = this.Text.ToLower();


            if (!args.CancelBinding)
            {
                // Adds a predicate keeping Meds whose Name, or LookupValue whose Display, starts
                // with the typed text, ignoring case; "asp" matches "Aspirin" but not "Baby
                // Aspirin".
                this.Items.Filter += s =>
                {
                    var meds = s as Meds;
                    if (meds != null)
                    {
                        return meds.Name.ToLower().StartsWith(searchText);
                    }

                    var lookupValue = s as LookupValue;
                    return lookupValue != null && lookupValue.Display.ToLower().StartsWith(this.Text.ToLower());
                };

                // Without type-ahead, the typed text is written back and the caret is placed after
                // it, at index 3 for "asp", so typing continues at the end.
                if (!this.TypeAhead)
                {
                    this.Text = args.Pattern;
                    this.EditableTextBox.CaretIndex = args.Pattern.Length;
                }
            }
        }



        /// <summary>
        /// isKeyEvent is cleared before Text is set, so this change from code does not reopen the
        /// drop-down through EditableTextBox_TextChanged.
        /// </summary>
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.isKeyEvent = false;
            if (this.SelectedIndex == -1)
            {
                this.Text = string.Empty;
            }
            else
            {
                this.Text = this.SelectedText;
            }
            // Any exception from moving the caret is ignored, for instance when the template has
            // no editable part and the lookup returns null.
            try
            {
                this.EditableTextBox.CaretIndex = 0;
            }
            catch
            {

            }

        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The handlers are attached only when the template provides the editable part;
            // otherwise typing never triggers filtering.
            if (EditableTextBox != null)
            {
                this.EditableTextBox.PreviewKeyDown += this.EditableTextBox_PreviewKeyDown;
                this.EditableTextBox.TextChanged += this.EditableTextBox_TextChanged;
            }
        }

        private void EditableTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.isKeyEvent = true;
        }

        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isKeyEvent || KeyboardService.KeyboardVisibility)
            {
                this.Interval_Elapsed(null, null);
            }
        }

        protected void ResetTimer()
        {
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Compares the runtime type name with "Meds" rather than the type itself, then moves
            // focus to the element named autocompleteControl.
            if (this.Items.CurrentItem != null && this.Items.CurrentItem.GetType().Name.Equals("Meds"))
            {
                this.autocompleteControl.Focus();
            }
        }


        /// <summary>
        /// Event data holding the typed pattern, which is read-only after construction, plus a
        /// settable data source and a flag that, when true, makes Interval_Elapsed skip filtering.
        /// </summary>
        public class AutoCompleteArgs : EventArgs
        {

            private string pattern;
            private IEnumerable dataSource;
            private bool cancelBinding;


            public string Pattern
            {
                get { return this.pattern; }
            }

            public IEnumerable DataSource
            {
                get { return this.dataSource; }
                set { this.dataSource = value; }
            }

            public bool CancelBinding
            {
                get { return this.cancelBinding; }
                set { this.cancelBinding = value; }
            }

            public AutoCompleteArgs(string Pattern)
            {
                this.pattern = Pattern;

            }
        }

        public delegate void AutoCompleteHandler(object sender, AutoCompleteArgs args);
    }
}
