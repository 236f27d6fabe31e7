/*
 * Attached properties turn a Button into a single-choice picker backed by a PertinentListBox
 * popup. Setting ItemsSource wires the button's Click and Loaded handlers. A click opens the popup
 * just below the button with the choices and the current ModelProperty value. When the popup
 * raises Changed, the chosen LookupValue, or null for "Delete" or cancel, is written back to both
 * the button's Tag and ModelProperty, and the popup is then closed at idle priority. Each
 * ModelProperty change, and each Loaded, switches the button between the popup's SELECTSTYLE and
 * UNSELECTSTYLE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelsaZo.Presentation.UserControls
{
    public static class PertinentSingleSelect
    {

        /// <summary>
        /// Its change callback is the only place the Click and Loaded handlers are attached, so a
        /// button that never gets ItemsSource never opens the popup.
        /// </summary>
        public static readonly DependencyProperty ItemsSource =
           DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(PertinentSingleSelect), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Holds the current selection; its change callback restyles the button, and
        /// viewPopup_Changed writes the popup's result back here.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
          DependencyProperty.RegisterAttached("ModelProperty", typeof(object), typeof(PertinentSingleSelect), new PropertyMetadata(OnModelPropertyChanged));

        public static readonly DependencyProperty DisplayMember =
          DependencyProperty.RegisterAttached("DisplayMember", typeof(string), typeof(PertinentSingleSelect));

        public static readonly DependencyProperty ValueMember =
          DependencyProperty.RegisterAttached("ValueMember", typeof(string), typeof(PertinentSingleSelect));

        /// <summary>
        /// Kept as a string, not a bool, and handed unchanged to the popup's WarningMessageFlag; it
        /// defaults to "false".
        /// </summary>
        public static readonly DependencyProperty WarningFlag =
         DependencyProperty.RegisterAttached("WarningFlag", typeof(string), typeof(PertinentSingleSelect),new PropertyMetadata("false"));

        public static readonly DependencyProperty WarningMessage =
         DependencyProperty.RegisterAttached("WarningMessage", typeof(string), typeof(PertinentSingleSelect),new PropertyMetadata("Are you sure you want clear the value  to set the not value?"));



        /// <summary>
        /// Builds and shows a fresh popup on each click; the button itself is the source of every
        /// setting, read through its attached properties.
        /// </summary>
        private static void SingleSelect_Click(object sender , RoutedEventArgs e)
        {
            if (!(sender is Button singleSelectBtn)) return;

            var pertinentListBox = new PertinentListBox();
            var ownerWindow = Window.GetWindow(singleSelectBtn);
            // The popup is owned by the window only while that window is active; otherwise it has
            // no owner, and ActivateOwner later skips reactivation.
            pertinentListBox.Owner = ownerWindow != null && ownerWindow.IsActive ? ownerWindow:null;
            // PointToScreen returns device pixels, while Top and Left are in device-independent
            // units, so the point is scaled back before the popup is placed under the button.
            var correctedLocation = ScalePoint(singleSelectBtn.PointToScreen(new System.Windows.Point()),ownerWindow);
            pertinentListBox.Top = correctedLocation.Y + singleSelectBtn.Height;
            pertinentListBox.Left = correctedLocation.X;
            var list = new ObservableCollection<object>();
            // When a value is already chosen, the items are copied and a "Delete" entry is
            // appended so the user can clear it. For example, 3 items plus a value gives 4 rows.
            if (GetModelProperty(singleSelectBtn) != null)
            {
                foreach (var i in GetItemsSource(singleSelectBtn))
                    list.Add(i as pelsaZo.Domain.LookupValue);
                list.Add(new pelsaZo.Domain.LookupValue { Display = "Delete",Value = "Delete"});
            }
            // With no current value the list stays empty, so ItemsSource itself is cast to
            // ObservableCollection<object>; in that case the bound source must be that type or the
            // cast throws.
            var oList = (ObservableCollection<object>)(list.Count > 0 ? list as IEnumerable : GetItemsSource(singleSelectBtn));
            // An empty list is only logged; the popup still opens.
            if(oList.Count == 0)
                pelsaZo.Common.Logger.LogManager.GetLogger(pelsaZo.Common.Logger.LogType.Database).Error("No Pertinent Narratives were found.");
            pertinentListBox.DataContext = new pelsaZo.UserControlModel.PopupDataContext
            {
                List = oList
                , DisplayMember = GetDisplayMember(singleSelectBtn)
                , ValueMember = GetValueMember(singleSelectBtn)
                , Value = GetModelProperty(singleSelectBtn)
                ,Title = singleSelectBtn.Content

            };
            pertinentListBox.WarningMessageFlag = GetWarningFlag(singleSelectBtn);
            pertinentListBox.WarningMessage = GetWarningMessage(singleSelectBtn);
            // The popup carries its button in Tag so viewPopup_Changed can write the result back
            // to the right button.
            pertinentListBox.Tag = singleSelectBtn;
            pertinentListBox.HookEvents();
            pertinentListBox.Changed += viewPopup_Changed;
           
            pertinentListBox.Show();

        }

        /// <summary>
        /// Divides by the DPI scale of the window's device transform. At 150% scaling M11 is 1.5,
        /// so a screen X of 300 becomes 200. Zero coordinates are returned as zero without
        /// dividing.
        /// </summary>
        private static Point ScalePoint( Point p,Window ownerWindow)
        {
            var source = PresentationSource.FromVisual(ownerWindow);
            var m = source.CompositionTarget.TransformToDevice;
            return new System.Windows.Point
            {
                X = p.X == 0 ? 0 : p.X / m.M11,
                Y = p.Y == 0 ? 0 : p.Y / m.M22
            };
        }

        /// <summary>
        /// Handles the popup's Changed event. EventArgs.Empty means nothing is written back; the
        /// popup is only closed and its owner reactivated.
        /// </summary>
        static void viewPopup_Changed(object sender, System.EventArgs e)
        {
            var popup = sender as PertinentListBox;
            if (popup != null && e != System.EventArgs.Empty)
            {
                var originalButton = popup.Tag as Button;
                var lookupValue = (popup.DataContext as pelsaZo.UserControlModel.PopupDataContext).Value as pelsaZo.Domain.LookupValue;

               
            
                // Picking the "Delete" row clears both the button's Tag and the model value, which
                // also makes OnModelPropertyChanged show the unselected style.
                if(lookupValue != null && lookupValue.Value.ToSafeString() == "Delete"){
                    originalButton.Tag = null;
                    SetModelProperty(originalButton, null);
                }
                   
                else if (popup?.CancelFlag ==true)
                {
                    originalButton.Tag = null;
                    SetModelProperty(originalButton,null);
                }
                
                else
                {
                    // If the popup holds no LookupValue, the button's current value is written
                    // again, so the selection stays as it was.
                    if (lookupValue == null)
                        lookupValue = GetModelProperty(originalButton) as pelsaZo.Domain.LookupValue;
                    originalButton.Tag = lookupValue;
                    SetModelProperty(originalButton, lookupValue);
                }
            }
            // Runs for every Changed event, including EventArgs.Empty.
            ActivateOwner(popup);
        }

        /// <summary>
        /// Queued at ApplicationIdle so it runs only after the dispatcher has finished pending
        /// work. It brings the owner window back to the front, then closes the popup if it is still
        /// showing.
        /// </summary>
        private static void ActivateOwner(PertinentListBox pertinentListBox)
        {
            if (pertinentListBox == null) return;
            pertinentListBox.Dispatcher.InvokeAsync(() =>
            {

                pelsaZo.Common.Logger.LogManager.GetLogger(pelsaZo.Common.Logger.LogType.Database).Debug("Activate Called");
                if (pertinentListBox.Owner != null)
                {
                    pertinentListBox.Owner.Activate();
                    pertinentListBox.Owner.Focus();
                }
                if(pertinentListBox.IsVisible)
                    pertinentListBox.Close();
                
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Only Buttons are wired. Removing each handler before adding it keeps exactly one
        /// subscription when ItemsSource is set more than once.
        /// </summary>
        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as Button;
            if (button == null) return;

            button.Click -= new RoutedEventHandler(SingleSelect_Click);
            button.Click += new RoutedEventHandler(SingleSelect_Click);

            button.Loaded -= new RoutedEventHandler(SingleSelect_Loaded);
            button.Loaded += new RoutedEventHandler(SingleSelect_Loaded);

        }

        /// <summary>
        /// A throwaway PertinentListBox is created only to read its two button styles. A "Delete"
        /// value counts as unselected.
        /// </summary>
        static void OnModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as Button;

            if (button == null) return;
            var pertinentListBox = new PertinentListBox();
            
            var lValue = GetModelProperty(button) as pelsaZo.Domain.LookupValue;
            button.Style = lValue != null && lValue.Value.ToSafeString() != "Delete" ? pertinentListBox.SELECTSTYLE : pertinentListBox.UNSELECTSTYLE;
            pertinentListBox = null;
        }

        /// <summary>
        /// Applies the same style rule as OnModelPropertyChanged once the button is loaded, so a
        /// value set before load is shown correctly.
        /// </summary>
        private static void SingleSelect_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button)) return;
            var pertinentListBox = new PertinentListBox();

            var lookupValue = GetModelProperty(button) as pelsaZo.Domain.LookupValue;
            button.Style = lookupValue != null && lookupValue.Value.ToSafeString() != "Delete" ? pertinentListBox.SELECTSTYLE : pertinentListBox.UNSELECTSTYLE;

            pertinentListBox = null;
        }

        /// <summary>
        /// These Get/Set pairs follow the attached-property naming that lets XAML set and bind
        /// these properties on any element.
        /// </summary>
        public static IEnumerable GetItemsSource(DependencyObject dp)
        {
            return (IEnumerable)dp.GetValue(ItemsSource);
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
            return (object)dp.GetValue(ModelProperty);
        }

        public static string GetWarningFlag(DependencyObject dp)
        {
            return (string)dp.GetValue(WarningFlag);
        }

        public static string GetWarningMessage(DependencyObject dp)
        {
            return (string)dp.GetValue(WarningMessage);
        }

        public static void SetItemsSource(DependencyObject dp, IEnumerable value)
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

        public static void SetWarningFlag(DependencyObject dp, string value)
        {
            dp.SetValue(WarningFlag, value);
        }

        public static void SetWarningMessage(DependencyObject dp, string value)
        {
            dp.SetValue(WarningMessage, value);
        }
        /// <summary>
        /// Copies the sequence in order into a new collection. A null input returns null instead of
        /// an empty collection.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList != null)
            {
                var observableCollection = new ObservableCollection<T>();
                foreach (T item in enumerableList)
                {
                    observableCollection.Add(item);
                }
                return observableCollection;
            }
            return null;
        }

    }
}
