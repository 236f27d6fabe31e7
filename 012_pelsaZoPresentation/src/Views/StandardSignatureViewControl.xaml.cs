/*
 * When the control loses focus, it saves signature changes through the view model's SaveCommand.
 * It saves only if some tab item reports a changed signature and no child control, and no ink
 * canvas in a tab template, still holds keyboard focus or mouse or stylus capture. If a tab item
 * of an enclosing TabControl is focused or captured, the control instead captures the mouse and
 * sets the static isRaiseFocus flag. The next mouse move then releases capture and refocuses the
 * control, which starts this check again. The helper searches walk the visual tree depth-first.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Presentation.UserControls;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using pelsaZo.Application;
using System.Windows.Input;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for StandardSignatureViewControl.xaml
    /// </summary>
    public partial class StandardSignatureViewControl : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance: LostFocus sets it when it captures the mouse,
        /// and the next mouse move over a captured control clears it.
        /// </summary>
        public static bool isRaiseFocus = false;
        public StandardSignatureViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lazily yields descendants of type T, each child before its own subtree, and yields
        /// nothing for a null argument. A descendant that is a UserControl has its own descendants
        /// enumerated again and yielded just before it.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                for (int childIndex = 0; childIndex < VisualTreeHelper.GetChildrenCount(dependencyObject); childIndex++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(dependencyObject, childIndex);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        if (childOfChild is UserControl)
                        {
                            foreach (T t in FindVisualChildren<T>(childOfChild))
                            {
                                yield return t;
                            }
                        }
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Lost Focus Functionality :  When Lost focus this will save the data.
        /// If there are some controls which are trying to focus request, then we are capturing the mouse and setting mousecapture to true. This
        /// making mouse frozen.But this is stoping saving opeation too. We are setting capture false in mouse move Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element that actually lost focus, since the event bubbles up
            // from the control's children.
            object obj = e.OriginalSource;

            bool isAnyControlIsFocussed = false, isTabConditionIsTrue = false, isTabControlFocus = false;

            IEnumerable<Control> childnodes = FindAllControls.FindVisualChildren<Control>(this);
            // Focus leaving the clear, lock or delete button counts as focus staying inside the
            // control, which blocks the save, and focus is pulled back onto the control itself.
            if (obj == this.clearBtn || obj == this.lockBtn || obj == this.DeleteBtn)
            {
                isAnyControlIsFocussed = true;
                this.Focus();
            }

            // The scan stops at the first child holding keyboard focus or mouse or stylus capture,
            // because any such child means editing is still going on.
            foreach (Control control in childnodes)
            {
                if (control.IsKeyboardFocused || control.IsMouseCaptured || control.IsStylusCaptured)
                {
                    isAnyControlIsFocussed = true;
                    break;
                }                
                // This is an exact runtime type-name match, so subclasses of TabControl are not
                // matched. One item whose signature has changed is enough to allow the save.
                if (control.GetType().ToString() == "System.Windows.Controls.TabControl")
                {
                    TabControl tabControl = control as TabControl;
                    for (int i = 0; i < tabControl.Items.Count; i++)
                    {
                        if ((tabControl.Items[i] as SignatureTabItem).IsTabSignatureChanged)
                        {
                            isTabConditionIsTrue = true;
                            break;
                        }
                    }

                    // The ink canvas sits inside a data template. It is reached through the first
                    // ContentPresenter below the TabControl and that template's Viewbox named
                    // inkCanvasContainer. Focus or capture on the canvas also blocks the save.
                    ContentPresenter presenter = this.FindVisualChild<ContentPresenter>(control);
                    DataTemplate dataTemplate = presenter.ContentTemplate;
                    if (dataTemplate != null)
                    {
                        Viewbox viewbox = (Viewbox)dataTemplate.FindName("inkCanvasContainer", presenter);
                        InkCanvas canvas = viewbox.Child as InkCanvas;
                        if (canvas.IsKeyboardFocused || canvas.IsMouseCaptured || canvas.IsStylusCaptured)
                        {
                            isAnyControlIsFocussed = true;
                            break;
                        }
                    }
                }
            }

            // Walks up the ancestors from the grandparent until it reaches the tree root or an
            // enclosing TabControl with a focused or captured tab item. TabControls with no such
            // item are passed over.
            DependencyObject node = VisualTreeHelper.GetParent(this);
            while (node != null)
            {
                bool isFoundPrntTab = false;
                node = VisualTreeHelper.GetParent(node);
                if (node != null && node.GetType().ToString() == "System.Windows.Controls.TabControl")                
                {
                    TabControl tabControl = node as TabControl;
                   
                    for (int i = 0; i < tabControl.Items.Count; i++)
                    {
                        TabItem tab = tabControl.Items[i] as TabItem;
                        if (tab.IsFocused || tab.IsMouseCaptured || tab.IsKeyboardFocused || tab.IsStylusCaptured)
                        {
                            isTabControlFocus = true;
                            isFoundPrntTab = true;
                            break;
                        }
                    }
                    if (isFoundPrntTab) break;

                }
            }
            // A focused enclosing tab means the user is working with the tabs. The control holds
            // mouse capture, marks the event handled and returns before saving, until a mouse move
            // releases the capture.
            if (isTabControlFocus)
            {
                this.CaptureMouse();
                isRaiseFocus = true;
                e.Handled = true;
                return;
            }

            // The save needs both conditions: nothing inside still has focus, and at least one
            // tab's signature changed. The DataContext is expected to be a
            // StandardSignatureViewModel.
            if (!isAnyControlIsFocussed && isTabConditionIsTrue)
            {
                (this.DataContext as StandardSignatureViewModel).SaveCommand.Execute(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Depth-first search that checks each child before that child's subtree and returns the
        /// first descendant of the requested type. It returns null when there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }

            }

            return null;
        }

        /// <summary>
        /// Ends the capture started in LostFocus: the first mouse move while captured clears the
        /// flag, releases capture and refocuses the control.
        /// </summary>
        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.IsMouseCaptured && isRaiseFocus)
            {
                isRaiseFocus = false;
                this.ReleaseMouseCapture();
                this.Focus();
            }
        }
    }
}
