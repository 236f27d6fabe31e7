/*
 * Code-behind for the chart window, sized from the primary screen and driven by a ChartViewModel
 * held in DataContext. It shows and hides the left panel, the protocol area and the CBE defaults
 * area by switching the Visibility and Margin of named XAML elements, either from its own click
 * handlers or through the public IChartView methods. It can optionally catch dispatcher exceptions
 * and show a message box instead of ending the process. When the window closes, it shuts down its
 * dispatcher. The static LeftPanelVisibility string records whether the left panel is shown.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using pelsaZo.Application.Services;
using System.Data.SqlTypes;
using System.Windows.Markup;
using System.Windows.Automation.Peers;
using pelsaZo.Common.Logger;
using pelsaZo.Application;
using System.Runtime.CompilerServices;

namespace pelsaZo.Presentation.Views
{
   /// <summary>
   /// Interaction logic for ChartViewWindow.xaml
   /// </summary>
   public partial class ChartViewWindow : WindowBase, pelsaZo.Application.Views.Interfaces.IChartView
   {
      /// <summary>
      /// Static, so one value is shared by every ChartViewWindow; maxbutton_Click reads it, and it
      /// holds "visible" or "collapsed".
      /// </summary>
      public static string LeftPanelVisibility = "visible";

      public event EventHandler<RoutedEventArgs> HandlecbeButtonClick = delegate { };

      public ChartViewWindow()
      {
         // Set before InitializeComponent so the flag is false until Window_ContentRendered has
         // run.
         ChartLoaded = false;
         InitializeComponent();
        
          // Sizes the window relative to the primary screen: on a 1920x1080 screen this gives
          // 1478.4 wide by 993.6 high.
          this.Width = SystemParameters.PrimaryScreenWidth * 0.77;
          this.Height = SystemParameters.PrimaryScreenHeight * 0.92;

          this.Closed += ChartViewWindow_Closed;
          cbedefaults.Click += new RoutedEventHandler(cbedefaults_Click);
          // The handler is attached only when the setting is exactly "1"; a missing key gives
          // null, which leaves the default crash behaviour.
          var isHookOnUndhandledExceptionEvent = ConfigurationManager.AppSettings["HookOnUndhandledExceptionEvent"];
         if (isHookOnUndhandledExceptionEvent == "1")
         {
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
         }
         SizeChanged += ChartViewWindow_SizeChanged;
      }

      public bool ChartLoaded { get; set; }

      /// <summary>
      /// Runs after the first render, so the view model is told LOADED only once the chart is
      /// actually on screen.
      /// </summary>
      private void Window_ContentRendered(object sender, EventArgs e)
      {
         (DataContext as ChartViewModel).UpdateChartStatus(ChartStatusType.LOADED);
         ChartLoaded = true;
      }

      /// <summary>
      /// The view model's protocol layout is recalculated only while the protocol splitter is
      /// visible; otherwise a resize is ignored here.
      /// </summary>
      private void ChartViewWindow_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         if (protocolsplitter.Visibility == System.Windows.Visibility.Visible)
         {
            (DataContext as ChartViewModel).UpdateProtocolLayoutOnResize();
         }
      }

      /// <summary>
      /// Lets callers force a protocol layout update without a real resize; passing null is fine
      /// because the handler never reads its event args.
      /// </summary>
      public void RaiseSizeChangeEvent()
      {
         this.ChartViewWindow_SizeChanged(this, null);
      }

      /// <summary>
      /// Logs the exception to file, then picks a message by comparing the string form of the
      /// exception's type: one type gets a fixed no-network text, a second shows the exception's
      /// own message, and anything else gets a generic reopen-the-chart text.
      /// </summary>
      void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         LogManager.GetLogger(LogType.FILE).Error("Dispatcher_UnhandledException", e.Exception);
         var custErrorMessage = e.Exception.GetType().ToSafeString();
         UserControls.MessageBoxWindow msgWindow;
         if (custErrorMessage == "meldaRel.ComConfigurationException")
         {
            msgWindow = new UserControls.MessageBoxWindow(StringsResource.Information, pelsaZo.Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, "Error 0 No network available/connected on your computer. Check plug or verify wireless is on.", false, "", "", "", "");
         }
         else if (custErrorMessage == "lorvaNix.MonitorConfgiurationException")
         {
            msgWindow = new UserControls.MessageBoxWindow(StringsResource.Information, pelsaZo.Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, e.Exception.Message, false, "", "", "", "");
         }
         else
         {
            msgWindow = new UserControls.MessageBoxWindow(StringsResource.Information, pelsaZo.Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, "Unexpected error has occurred. Please close and reopen the chart.", false, "", "", "", "");
         }

         // The message box is queued with BeginInvoke, so it opens after this handler has returned
         // and marked the exception handled.
         this.Dispatcher.BeginInvoke(new Action(() =>
         {
            msgWindow.ShowMessageWindow();           
         }));

         // Marking it handled stops WPF from treating the exception as fatal, so the window stays
         // open.
         e.Handled = true;
      }

     

      private void ChartViewWindow_Closed(object sender, EventArgs e)
      {
         // Ends the message loop of this window's dispatcher, so nothing queued on it runs after
         // the close.
         this.Dispatcher.InvokeShutdown();
      }
          

      private void leftPanel_popup(object sender, EventArgs e)
      {        
         Vitals window = new Vitals();
         window.ShowDialog();        
      }

      /// <summary>
      /// Toggles the left panel using the shared flag: when it is "visible", the OnLeftPanelOpen
      /// storyboard plays and the layout is switched in sb_Completed after the animation ends;
      /// otherwise OnLeftPanelClose plays and the panel is restored at once.
      /// </summary>
      private void maxbutton_Click(object sender, RoutedEventArgs e)
      {
         if(LeftPanelVisibility == "visible")
         {
            Storyboard storyBoard = TryFindResource("OnLeftPanelOpen") as Storyboard;
            storyBoard.Completed += sb_Completed;
            storyBoard.Begin();            
         }
         else
         {
            Storyboard story = TryFindResource("OnLeftPanelClose") as Storyboard;
            story.Begin();
            leftPanel.Visibility = Visibility.Visible;
            minbutton.Visibility = Visibility.Hidden;
            maxbutton.Visibility = Visibility.Visible;
            contentgrid.Margin = new Thickness(5);
            LeftPanelVisibility = "visible";

         }
      }

      /// <summary>
      /// Runs when the storyboard finishes: it hides the panel, swaps which of maxbutton and
      /// minbutton is shown, narrows the left margin to 1 and records "collapsed".
      /// </summary>
      void sb_Completed(object sender, EventArgs e)
      {        
         leftPanel.Visibility = Visibility.Hidden;
         maxbutton.Visibility = Visibility.Hidden;
         minbutton.Visibility = Visibility.Visible;
         contentgrid.Margin = new Thickness(1, 5, 5, 5);
         LeftPanelVisibility = "collapsed";
      }

      private void Button_Click(object sender, RoutedEventArgs e)
      {
         cbesplitter.Visibility = Visibility.Hidden;
         protocolborder.Visibility = Visibility.Visible;
         protocolsplitter.Visibility = Visibility.Hidden;
         protocolborder.Margin = new Thickness(0);
      }

      private void protocolwindow_protocolbtnshow(object sender, System.EventArgs e)
      {
         protocolborder.Visibility = Visibility.Visible;
      }

      private void cbeButton_Click(object sender, RoutedEventArgs e)
      {
         this.HideCBSplitter();
      }

      /// <summary>
      /// Shows the CBE border with zero margin and hides its splitter.
      /// </summary>
      public void HideCBSplitter()
      {
         cbeborder.Visibility = Visibility.Visible;
         cbesplitter.Visibility = Visibility.Hidden;
         cbeborder.Margin = new Thickness(0);
      }

      private void cbedefaults_Click(object sender, RoutedEventArgs e)
      {
         protocolborder.Visibility = Visibility.Visible;
         protocolsplitter.Visibility = Visibility.Hidden;
         protocolborder.Margin = new Thickness(0);
      }

      private void cbedefaults_cbedefaultsborder(object sender, System.EventArgs e)
      {
         cbeborder.Visibility = Visibility.Visible;
      }

      /// <summary>
      /// Expands the left-panel Expander whose header matches groupName, ignoring case. It follows
      /// first children down from the active item control (main when IsFullChart, otherwise second)
      /// to the first Expander. It then climbs to the StackPanel that holds the Expanders and, for
      /// each child in order, follows first children down to an Expander. It compares that
      /// Expander's header and stops at the first match. If nothing matches, nothing changes.
      /// </summary>
      public void SetGroupTab(string groupName)
      {
         var rootPanel = (DataContext as ChartViewModel).IsFullChart ? leftPanel.itmControlMain : leftPanel.itmControlSecond;
         var child = VisualTreeHelper.GetChild(rootPanel, 0);
         while (child != null && child.GetType() != typeof(Expander))
         {
            child = VisualTreeHelper.GetChild(child, 0);
         }

         if (child != null && child.GetType() == typeof(Expander))
         {
            child = GetParentObjectFromVisualTree(child, typeof(StackPanel));
            var childCount = VisualTreeHelper.GetChildrenCount(child);

            for (var ctr = 0; ctr < childCount; ctr++)
            {
               var dep = VisualTreeHelper.GetChild(child, ctr);

               dep = GetChildObjectFromVisualTree(dep, typeof(Expander));

               if (string.Compare((dep as Expander).Header.ToSafeString(), groupName, true) == 0)
               {
                  (dep as Expander).IsExpanded = true;
                 
                  return;
               }
            }
         }
      }

      public void ChangeLeftPanelSelectedColor(string strSelectedHeader, string brush)
      {
         
      }

      private DependencyObject GetChildDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
      {
         var childCount = VisualTreeHelper.GetChildrenCount(startObject);
         for (var ctr = 0; ctr < childCount; ctr++)
         {
            if (type.IsInstanceOfType(VisualTreeHelper.GetChild(startObject, ctr)))
            {
               return VisualTreeHelper.GetChild(startObject, ctr);
            }

            DependencyObject depObject = GetChildDependencyObjectFromVisualTree(VisualTreeHelper.GetChild(startObject, ctr), type);
            if (type.IsInstanceOfType(depObject))
            {
               return depObject;
            }
         }

         return null;
      }

      /// <summary>
      /// Climbs parents until an element of exactly the given type is found, not a subclass;
      /// returns null if the root is passed without a match.
      /// </summary>
      private DependencyObject GetParentObjectFromVisualTree(DependencyObject startObject, Type type)
      {
         while (startObject != null && startObject.GetType() != type)
         {
            startObject = VisualTreeHelper.GetParent(startObject);
         }

         return startObject;
      }

      /// <summary>
      /// Descends through first children only until an exact type match; siblings are never
      /// searched.
      /// </summary>
      private DependencyObject GetChildObjectFromVisualTree(DependencyObject startObject, Type type)
      {
         while (startObject != null && startObject.GetType() != type)
         {
            startObject = VisualTreeHelper.GetChild(startObject, 0);
         }

         return startObject;
      }

      public void ResetScrollViewer()
      {
        
      }

      /// <summary>
      /// Toggles the protocol splitter between Visible and Hidden and always hides the CBE
      /// splitter, so the two splitters are not shown together from this button.
      /// </summary>
      private void Protocol_Click(object sender, RoutedEventArgs e)
      {

         if (protocolsplitter.Visibility.Equals(Visibility.Visible))
         {
            protocolsplitter.Visibility = Visibility.Hidden;
         }
         else
         {
            protocolsplitter.Visibility = Visibility.Visible;
         }
         cbesplitter.Visibility = Visibility.Hidden;
         protocolborder.Margin = new Thickness(0);
      }

      /// <summary>
      /// Opposite states on purpose: showing the protocol collapses the border and shows the
      /// splitter; hiding it does the reverse.
      /// </summary>
      public void OnShowProtocol(bool isShow)
      {
         protocolborder.Visibility = isShow ? Visibility.Collapsed : Visibility.Visible;
         protocolsplitter.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
         protocolborder.Margin = new Thickness(0);
      }

      public void OnShowCBDefaults(bool isShow)
      {
         cbeborder.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
         cbeborder.Margin = new Thickness(0);
      }

      /// <summary>
      /// If the CBE splitter is already visible when asked to show, the call switches to the border
      /// layout through HideCBSplitter instead of showing both again; otherwise the border and
      /// splitter are both shown or both collapsed.
      /// </summary>
      public void OnShowCBDefaultsWindow(bool isShow)
      {
         if (isShow && cbesplitter.Visibility == Visibility.Visible)
         {
            HideCBSplitter();
            return;
         }

         cbeborder.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
          cbesplitter.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed; 
         cbeborder.Margin = new Thickness(0);
      }

      /// <summary>
      /// Each time the window is activated, the view model's IsIdle is cleared.
      /// </summary>
      protected override void WindowBaseActivated(object sender, EventArgs e)
      {
         base.WindowBaseActivated(sender, e);
         (DataContext as ChartViewModel).IsIdle = false;
      }
   }
}
