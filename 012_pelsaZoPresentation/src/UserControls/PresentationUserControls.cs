using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using pelsaZo.Presentation.Views;
using System.Windows.Threading;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.UserControlModel;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Timers;

namespace pelsaZo.Presentation.UserControls
{
#if OLD_HUMANBODYPARTHELPER // older copy of HumanBodyPartHelper (HumanBodyPartHelper.cs and its HumanBodyPartHelper.*.cs pieces are built)
    /// <summary>
    /// Lookup tables built once, on first use of the class. Both dictionaries are shared by all
    /// callers. The properties have no setter, but the dictionary contents can still be changed.
    /// </summary>
    public static class HumanBodyPartHelper
    {
        #region Properties
        public static Dictionary<String, String> BodyPartNames { get; }
        public static Dictionary<String, String> BodyImagePath { get; }

        #endregion

        #region Constructor

        static HumanBodyPartHelper()
        {
            // Keys are compared case-sensitively, and the indexer throws KeyNotFoundException for
            // a code not listed here. A duplicate key in this initializer would make the static
            // constructor throw, so every later use of the class would fail with
            // TypeInitializationException.
            BodyPartNames = new Dictionary<string, string>()
            {
                { "Abdomen", "Abdomen" },
                { "Chest", "Chest" },
                { "Head", "Head" },
                { "Face", "Face" },
                { "LeftLowerQuadrant", "Left Lower Quadrant" },
                { "LeftUpperQuadrant", "Left Upper Quadrant" },
                { "Neck", "Neck" },
                { "None", "None" },
                { "Pelvic", "Pelvic" },
                { "RightLowerQuadrant", "Right Lower Quadrant" },
                { "RightUpperQuadrant", "Right Upper Quadrant" },
                { "AnkleLeft", "Ankle Left" },
                { "AnkleRight", "Ankle Right" },
                { "LeftLowerArm", "Left Lower Arm" },
                { "RightLowerArm", "Right Lower Arm" },
                { "LeftUpperArm", "Left Upper Arm" },
                { "RightUpperArm", "Right Upper Arm" },
                { "LeftPalmHand", "Left Palm Hand" },
                { "RightPalmHand", "Right Palm Hand" },
                { "LeftKnee", "Left Knee" },
                { "RightKnee", "Right Knee" },
                { "LeftLowerLeg", "Left Lower Leg" },
                { "LeftUpperLeg", "Left Upper Leg" },
                { "RightLowerLeg", "Right Lower Leg" },
                { "RightUpperLeg", "Right Upper Leg" },
                { "RightWrist", "Right Wrist" },
                { "LeftWrist", "Left Wrist" },
                { "LeftForearm", "Left Forearm" },
                { "RightForearm", "Right Forearm" },
                { "LeftDorsalFoot", "Left Dorsal Foot" },
                { "RightDorsalFoot", "Right Dorsal Foot" },
                { "Eye", "Eye" },
                { "Finger2NDIndexRight", "Right Index Finger" },
                { "Finger3RDMiddleRight", "Right Middle Finger" },
                { "Finger4THRingRight", "Right Ring Finger" },
                { "Finger5THSmallestRight", "Right Smallest Finger" },
                { "RightThumb", "Right Thumb" },
                { "Finger2NDIndexLeft", "Left Index Finger" },
                { "Finger3RDMiddleLeft", "Left Middle Finger" },
                { "Finger4THRingLeft", "Left Ring Finger" },
                { "Finger5THSmallestLeft", "Left Smallest Finger" },
                { "LeftThumb", "Left Thumb" },
                { "Left5THToeSmallest", "Left Fifth Toe" },
                { "Left4THToe", "Left Fourth Toe" },
                { "Left3RDToe", "Left Third Toe" },
                { "Left2NDToe", "Left Second Toe" },
                { "Left1STToeBig", "Left Big Toe" },
                { "Right5THToeSmallest", "Right Fifth Toe " },
                { "Right4THToe", "Right Fourth Toe" },
                { "Right3RDToe", "Right Third Toe" },
                { "Right2NDToe", "Right Second Toe" },
                { "Right1STToeBig", "Right Big Toe" },
                { "RightShoulder", "Right Shoulder" },
                { "LeftShoulder", "Left Shoulder" },
                { "BackSpine", "BackSpine" },
                { "RightElbow", "Right Elbow" },
                { "LeftElbow", "Left Elbow" },
                { "RightHip", "Right Hip" },
                { "LeftHip", "Left Hip" },
                { "Periumbilical", "Periumbilical" },
                { "LeftDorsalHand", "Left Dorsal Hand" },
                { "RightDorsalHand", "Right Dorsal Hand" },
                { "LeftPlanterFoot", "Left Planter Foot" },
                { "RightPlanterFoot", "Right Planter Foot" },
                { "CervicalMidline", "Cervical Midline" },
                { "ThoracicMidline", "Thoracic Midline" },
                { "LumbarMidline", "Lumbar Midline" },
                { "SacralMidline", "Sacral Midline" },
                { "Left", "Left" },
                { "Right", "Right" },
                { "Bilateral", "Bilateral" },
                { "Generalized", "Generalized" },
                { "CervicalLeft", "Cervical Left" },
                { "ThoracicLeft", "Thoracic Left" },
                { "LumbarLeft", "Lumbar Left" },
                { "SacralLeft", "Sacral Left" },
                { "CervicalRight", "Cervical Right" },
                { "ThoracicRight", "Thoracic Right" },
                { "LumbarRight", "Lumbar Right" },
                { "SacralRight", "Sacral Right" },
                { "GeneralizedBack", "Generalized Back" },
                { "Epigastric", "Epigastric" },
                { "RightAnteriorChest", "RightAnteriorChest" },
                { "LeftAnteriorChest", "LeftAnteriorChest" },
                { "Neurological", "Neurological" },
                { "MentalStatus", "MentalStatus" },
                { "Heart", "Heart"},
                { "LeftPosteriorChest", "Left Posterior Chest" },
                { "RightPosteriorChest", "Right Posterior Chest" },
                { "RightLateralChest", "Right Lateral Chest" },
                { "LeftLateralChest", "Left Lateral Chest" },
                { "GeneralizedAnteriorChest", "Generalized Anterior Chest" },
                { "GeneralizedPosteriorChest", "Generalized Posterior Chest" },
                { "Lung", "General Lung" },
                { "LeftLung", "Left Lung" },
                { "RightLung", "Right Lung" },
                { "BilateralLung", "Bilateral Lung" },
                { "LeftLeg", "Left Whole Leg" },
                { "RightLeg", "Righ Whole Leg" },
                { "RightArmHand", "Right Arm Hand" },
                { "LeftArmHand", "Left Arm Hand" },
                { "RightWholeHand", "Right Whole Hand" },
                { "LeftWholeHand", "Left Whole Hand" },
                { "LeftWholeFoot", "Left Whole Foot" },
                { "RightWholeFoot", "Right Whole Foot" },
                { "Extremities", "Extremities" },
                {"Skin", "Skin" },


                };

            // Each key is the body type's text followed directly by the view name, with no
            // separator. Four types times ten views give forty entries. A repeated key would throw
            // ArgumentException during type initialization.
            BodyImagePath = new Dictionary<string, string>();
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Front.ToString(), "..\\Images\\Male_Front.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Rear.ToString(), "..\\Images\\Male_Back.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Top.ToString(), "..\\Images\\Male_Top.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Bottom.ToString(), "..\\Images\\Male_Bottom.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Left.ToString(), "..\\Images\\Male_Left_Side.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.Right.ToString(), "..\\Images\\Male_Right_Side.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.FrontLeftAngle.ToString(), "..\\Images\\Male_Front_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.FrontRightAngle.ToString(), "..\\Images\\Male_Front_Right_Angle.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.RearLeftAngle.ToString(), "..\\Images\\Male_Back_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Male + HumanBodyView.RearRightAngle.ToString(), "..\\Images\\Male_Back_Right_Angle.png");

            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Front.ToString(), "..\\Images\\Female_Front.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Rear.ToString(), "..\\Images\\Female_Back.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Top.ToString(), "..\\Images\\Female_Top.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Bottom.ToString(), "..\\Images\\Female_Bottom.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Left.ToString(), "..\\Images\\Female_Left_Side.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.Right.ToString(), "..\\Images\\Female_Right_Side.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.FrontLeftAngle.ToString(), "..\\Images\\Female_Front_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.FrontRightAngle.ToString(), "..\\Images\\Female_Front_Right_Angle.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.RearLeftAngle.ToString(), "..\\Images\\Female_Back_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Female + HumanBodyView.RearRightAngle.ToString(), "..\\Images\\Female_Back_Right_Angle.png");

            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Rear.ToString(), "..\\Images\\Boy_Back.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Front.ToString(), "..\\Images\\Boy_Front.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Top.ToString(), "..\\Images\\Boy_Top.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Bottom.ToString(), "..\\Images\\Boy_Bottom.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Left.ToString(), "..\\Images\\Boy_Left_Side.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.Right.ToString(), "..\\Images\\Boy_Right_Side.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.FrontLeftAngle.ToString(), "..\\Images\\Boy_Front_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.FrontRightAngle.ToString(), "..\\Images\\Boy_Front_Right_Angle.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.RearLeftAngle.ToString(), "..\\Images\\Boy_Back_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Boy + HumanBodyView.RearRightAngle.ToString(), "..\\Images\\Boy_Back_Right_Angle.png");

            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Front.ToString(), "..\\Images\\Infant_Front.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Rear.ToString(), "..\\Images\\Infant_Back.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Top.ToString(), "..\\Images\\Infant_Top.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Bottom.ToString(), "..\\Images\\Infant_Bottom.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Left.ToString(), "..\\Images\\Infant_Left_Side.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.Right.ToString(), "..\\Images\\Infant_Right_Side.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.FrontLeftAngle.ToString(), "..\\Images\\Infant_Front_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.FrontRightAngle.ToString(), "..\\Images\\Infant_Front_Right_Angle.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.RearLeftAngle.ToString(), "..\\Images\\Infant_Back_Left_Angle.png");
            BodyImagePath.Add(HumanBodyType.Infant + HumanBodyView.RearRightAngle.ToString(), "..\\Images\\Infant_Back_Right_Angle.png");
        }
        #endregion

    }
#endif

    /// <summary>
    /// Interaction logic for ImageSelectPopupWindow.xaml
    /// </summary>
    public partial class ImageSelectPopupWindow : pelsaZo.Presentation.Views.WindowBase
    {
        public ImageSelectPopupWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Must be called after DataContext is set to a PopupDataContext. Otherwise the cast yields
        /// null and the subscription throws NullReferenceException.
        /// </summary>
        public void HookEvents()
        {
            (this.DataContext as PopupDataContext).PropertyChanged += ImageCombo_PropertyChanged;
        }

        /// <summary>
        /// Any property change on the context, not only Value, closes the popup once Value is
        /// non-null.
        /// </summary>
        private void ImageCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((this.DataContext as PopupDataContext).Value != null)
            {
                // Setting DialogResult closes the window; it is valid only while the window is
                // shown through ShowDialog.
                DialogResult = true;
            }
        }

        /// <summary>
        /// Closing without a DialogResult makes ShowDialog return false.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    /// <summary>
    /// Attached properties that turn a Button into an image picker. A click opens
    /// ImageSelectPopupWindow over ItemsSource and stores the chosen value in ModelProperty.
    /// </summary>
    public static class ImageLookupButton
    {
        /// <summary>
        /// Only ItemsSource has a change callback, so it must be set for the button to react to
        /// clicks. The other properties are read at click time.
        /// </summary>
        public static readonly DependencyProperty ItemsSource =
        DependencyProperty.RegisterAttached(
            "ItemsSource",
            typeof(System.Collections.IEnumerable),
            typeof(ImageLookupButton),
            new PropertyMetadata(OnItemsSourceChanged));

        public static readonly DependencyProperty ModelProperty =
                  DependencyProperty.RegisterAttached(
                    "ModelProperty",
                    typeof(object),
                    typeof(ImageLookupButton));

        public static readonly DependencyProperty DisplayMember =
          DependencyProperty.RegisterAttached(
            "DisplayMember",
            typeof(string),
            typeof(ImageLookupButton));

        public static readonly DependencyProperty ValueMember =
          DependencyProperty.RegisterAttached(
            "ValueMember",
            typeof(string),
            typeof(ImageLookupButton));

        private static void OnItemsSourceChanged(
          DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            // The click handler is attached only when ItemsSource is set on a Button; other
            // elements are ignored.
            Button button = d as Button;

            if (button == null)
                return;

            // Removing before adding keeps exactly one Click handler however often ItemsSource
            // changes. Removing a handler that was never added does nothing.
            button.Click -= button_Click;
            button.Click += button_Click;
        }

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            Button ctl = sender as Button;

            if (ctl == null)
                return;

            ImageSelectPopupWindow win = new ImageSelectPopupWindow();

            Window parent = OptiMobileContext.Current.ActiveWindow;
            // Only an active window becomes the owner; otherwise the popup opens without one.
            win.Owner = parent != null && parent.IsActive ? parent : null;
            // DisplayMember becomes a pack path, e.g. "Chest" gives
            // "/pelsaZo;component/Images/Chest.JPG". Value is seeded with the current model value
            // before events are hooked, so that initial value does not close the popup.
            win.DataContext = new PopupDataContext()
            {
                List = GetItemsSource(ctl),
                DisplayMember = "/pelsaZo;component/Images/" + GetDisplayMember(ctl) + ".JPG",
                ValueMember = GetValueMember(ctl),
                Value = GetModelProperty(ctl),
                SelectionType = System.Windows.Controls.SelectionMode.Single
            };
            (win as ImageSelectPopupWindow).HookEvents();
            // True only when the popup set DialogResult after Value became non-null. Closing
            // through the close button gives false and leaves both Tag and the model value
            // unchanged.
            if (win.ShowDialog().GetValueOrDefault())
            {
                var val = (win.DataContext as PopupDataContext).Value;
                // The picked value is kept both in Tag and in the ModelProperty attached property.
                ctl.Tag = val;

                SetModelProperty(ctl, val);
            }
        }

        public static System.Collections.IEnumerable GetItemsSource(DependencyObject dp)
        {
            return (System.Collections.IEnumerable)dp.GetValue(ItemsSource);
        }

        public static string GetDisplayMember(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayMember);
        }

        public static string GetValueMember(DependencyObject dp)
        {
            return (string)dp.GetValue(ValueMember);
        }

        public static object GetModelProperty(DependencyObject dp)
        {
            return dp.GetValue(ModelProperty);
        }

        public static void SetItemsSource(DependencyObject dp, System.Collections.IEnumerable value)
        {
            dp.SetValue(ItemsSource, value);
        }

        public static void SetDisplayMember(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayMember, value);
        }

        public static void SetValueMember(DependencyObject dp, string value)
        {
            dp.SetValue(ValueMember, value);
        }

        public static void SetModelProperty(DependencyObject dp, object value)
        {
            dp.SetValue(ModelProperty, value);
        }
        /// <summary>
        /// Returns null for a null source rather than an empty collection. Items are added in
        /// source order.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList != null)
            {
                // Create an ObservableCollection object
                var observableCollection = new ObservableCollection<T>();

                // Loop through all the items in the enumerable and add to collection
                foreach (var cur in enumerableList)
                {
                    observableCollection.Add(cur);
                }

                return observableCollection;
            }

            return null;
        }
    }
    /// <summary>
    /// Interaction logic for KeyboardToggle.xaml
    /// </summary>
    public partial class KeyboardToggle : UserControl
    {
        public bool ToggleStatus
        {
            get { return (bool)GetValue(ToggleStatusProperty); }
            set { SetValue(ToggleStatusProperty, value); }
        }

        public static readonly DependencyProperty ToggleStatusProperty =
            DependencyProperty.Register("ToggleStatus", typeof(bool), typeof(KeyboardToggle), new UIPropertyMetadata(OnValueChanged));


        /// <summary>
        /// Pushes ToggleStatus onto the button in one direction only; clicking the button changes
        /// IsChecked but not ToggleStatus.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as KeyboardToggle).keyboardBtn.IsChecked = (sender as KeyboardToggle).ToggleStatus;
        }
        public KeyboardToggle()
        {
            InitializeComponent();
        }
        public event EventHandler ShowKeyboard;

        /// <summary>
        /// Raised with the inner button as sender, not this control. Nothing happens when there are
        /// no subscribers.
        /// </summary>
        private void keyboardBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ShowKeyboard != null)
            {
                ShowKeyboard(sender, e);
            }
        }
    }

    /// <summary>
    /// DataGrid whose selection is kept in step with the MultipleSelectItems list in both
    /// directions, or set from a ';'-separated id string.
    /// </summary>
    public class MultipleSelectionGrid : DataGrid
    {
        public static readonly DependencyProperty MultipleSelectItemsProperty =
          DependencyProperty.Register("MultipleSelectItems", typeof(System.Collections.IList), typeof(MultipleSelectionGrid), new PropertyMetadata(
            (s, e) =>
            {
                // Set first and reset on both exits, so the flag never stays true once the
                // callback returns.
                changedStatus = true;
                var MultipleSelectionGrid = s as MultipleSelectionGrid;
                // SelectedItems accepts several items only when the grid allows multiple
                // selection. In Single mode the bound list is therefore ignored.
                if (MultipleSelectionGrid.SelectionMode == DataGridSelectionMode.Single)
                {
                    changedStatus = false;
                    return;
                }
                // Existing selections are not cleared first, so incoming items are added to
                // whatever is already selected.
                var MultipleSelectItems = MultipleSelectionGrid.MultipleSelectItems;
                if (MultipleSelectItems != null)
                {
                    var items = (MultipleSelectItems as System.Collections.IEnumerable).Cast<object>();
                    if (items.Count() > 0)
                    {
                        for (int i = 0; i < items.Count(); i++)
                        {

                            MultipleSelectionGrid.SelectedItems.Add(items.ElementAt(i));
                        }
                    }
                }
                changedStatus = false;
            }));

        /// <summary>
        /// Static, so one flag is shared by every grid. It is true only while the
        /// MultipleSelectItems callback copies items into SelectedItems, which stops the
        /// SelectionChanged handler from writing a half-built selection back to the property.
        /// </summary>
        private static bool changedStatus = false;

        public MultipleSelectionGrid() : base()
        {
            this.SelectionChanged += (a, b) =>
            {
                if (!changedStatus)
                {
                    // SelectedItems is the grid's live list, so after the first assignment the
                    // property already holds that same reference. WPF raises no change callback
                    // when a dependency property is set to an equal value, so the copy-in callback
                    // does not run again from here.
                    MultipleSelectItems = this.SelectedItems;
                }
            };
        }
        /// <summary>
        /// Write-only. The string replaces the current selection and must not be null, since Split
        /// is called on it.
        /// </summary>
        public string MultipleSelectItemIds
        {
            set
            {
                SetSelectedListItems(value);
            }
        }
        public System.Collections.IList MultipleSelectItems
        {
            get { return (System.Collections.IList)GetValue(MultipleSelectItemsProperty); }
            set { SetValue(MultipleSelectItemsProperty, value); }
        }

        /// <summary>
        /// Each ';'-separated token is checked against every item, so n tokens over m items take
        /// n×m comparisons. An empty string yields one empty token.
        /// </summary>
        private void SetSelectedListItems(string semicolonSeparatedIds)
        {
            // Cleared first so the id string replaces the previous selection rather than adding to
            // it.
            this.SelectedItems.Clear();
            semicolonSeparatedIds.Split(new char[] { ';' }).ToList().ForEach(o =>
            {
                foreach (var item in (this.Items as System.Collections.IEnumerable).Cast<object>())
                {
                    if (item != null)
                    {
                        MultiSelectionTable lookup = item as MultiSelectionTable;
                        bool idMatches = lookup != null && lookup.Id != null && lookup.Id.Value.ToString() == o.Split(new char[] { '|' })[0];


                        // The token is split on '|'. A part equal to "P" marks the item whose Id
                        // matches the first part as Primary and clears the other flags. The "S"
                        // check runs afterwards, so a token holding both ends with Secondary set.
                        if (idMatches && o.Split(new char[] { '|' }).Contains("P"))
                        {
                            lookup.Secondary = 0;
                            lookup.Other = 0;
                            lookup.Primary = 1;
                            lookup.NotPresent = 0;
                        }
                        if (idMatches && o.Split(new char[] { '|' }).Contains("S"))
                        {
                            lookup.Primary = 0;
                            lookup.Other = 0;
                            lookup.Secondary = 1;
                            lookup.NotPresent = 0;
                        }

                        if (lookup != null)
                        {
                            if (lookup.Id != null)
                            {
                                // The part before the first '|' is compared with the Id text. For
                                // example, "12" and "12|P" both select the item whose Id prints as
                                // 12.
                                if (lookup.Id.Value.ToString() == o.Split(new char[] { '|' })[0])
                                {
                                    this.SelectedItems.Add(item);
                                }
                            }
                        }
                    }
                }
            }
           );
        }
    }

    /// <summary>
    /// ListBox of LookupValue items whose selection is kept in step with MultipleSelectItems, or
    /// set from a ';'-separated value string.
    /// </summary>
    public class MultipleSelectionListBox : ListBox
    {
        /// <summary>
        /// Shared by every list box; it plays the same role as the flag in MultipleSelectionGrid.
        /// </summary>
        private static bool changedStatus = false;

        public static readonly DependencyProperty MultipleSelectItemsProperty =
          DependencyProperty.Register("MultipleSelectItems", typeof(System.Collections.IList), typeof(MultipleSelectionListBox), new PropertyMetadata(
            (s, e) =>
            {
                changedStatus = true;
                var MultipleSelectionListBox = s as MultipleSelectionListBox;
                // The list box's own SelectedItems, written back by SelectionChanged, already
                // holds the user's choice, so it is not copied in again.
                if (MultipleSelectionListBox.SelectionMode == SelectionMode.Single
                    || ReferenceEquals(MultipleSelectionListBox.MultipleSelectItems, MultipleSelectionListBox.SelectedItems))
                {
                    changedStatus = false;
                    return;
                }
                // Cleared first so the bound list replaces the current selection.
                MultipleSelectionListBox.SelectedItems.Clear();
                var MultipleSelectItems = MultipleSelectionListBox.MultipleSelectItems;
                if (MultipleSelectItems != null)
                {
                    // Cast<LookupValue> throws InvalidCastException during enumeration if any
                    // element is not a LookupValue.
                    var items = (MultipleSelectItems as System.Collections.IEnumerable).Cast<LookupValue>();
                    if (items.Count() > 0)
                    {
                        for (int i = 0; i < items.Count(); i++)
                        {

                            MultipleSelectionListBox.SelectedItems.Add(items.ElementAt(i));
                        }
                    }
                    else
                    {
                        // An empty, non-null list selects the first item instead of nothing. A
                        // null list leaves the selection cleared.
                        if (MultipleSelectionListBox.Items.Count > 0)
                        {
                            MultipleSelectionListBox.SelectedItems.Add(MultipleSelectionListBox.Items[0]);
                        }
                    }
                }
                changedStatus = false;


            }));

        public MultipleSelectionListBox() : base()
        {

            this.SelectionChanged += (a, b) =>
            {
                var bindingExpression = this.GetBindingExpression(ItemsSourceProperty);
                // Writes back only while ItemsSource is bound and its binding has resolved a data
                // item. Selection changes made before the data context arrives therefore do not
                // overwrite the bound list.
                if (!changedStatus && bindingExpression != null && bindingExpression.DataItem != null)
                {
                    MultipleSelectItems = SelectedItems;
                }
            };

        }

        public string MultipleSelectItemIds
        {
            set
            {
                SetSelectedListItems(value);
            }
        }
        public System.Collections.IList MultipleSelectItems
        {
            get { return (System.Collections.IList)GetValue(MultipleSelectItemsProperty); }
            set { SetValue(MultipleSelectItemsProperty, value); }
        }


        private void SetSelectedListItems(string semicolonSeparatedIds)
        {
            this.SelectedItems.Clear();
            semicolonSeparatedIds.Split(new char[] { ';' }).ToList().ForEach(o =>
            {
                // The cast throws if Items holds anything other than LookupValue.
                foreach (LookupValue lookup in (this.Items as System.Collections.IEnumerable).Cast<LookupValue>())
                {
                    // Matches on the text of Value. For example, token "3" selects the item whose
                    // Value prints as 3. Items with a null Value are never selected.
                    if (lookup != null && lookup.Value != null && lookup.Value.ToString() == o)
                    {
                        this.SelectedItems.Add(lookup);
                    }
                }


            }
           );
        }
    }
}
