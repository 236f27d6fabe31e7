/*
 * Setting RememberWindowSize to true on a Window restores a saved height and width from
 * ConfigurationService, keyed by the window's Name. It also hooks SizeChanged and Closed. On
 * close, the size is written back as "height-width" if a resize was recorded and the window was
 * active at its last size change. The handlers cast the window to IView, so the window must
 * implement it.
 */
using pelsaZo.Application;
using pelsaZo.Framework;
using pelsaZo.Framework.Services;
using System;
using System.Linq;
using System.Windows;
namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Attached property to remember window size
    /// </summary>
    public static class RememberWindowSize
    {
        /// <summary>
        /// Identifies the RememberWindowSize.RememberWindowSizeProperty attached property.
        /// </summary>
        public static readonly DependencyProperty RememberWindowSizeProperty =

            DependencyProperty.RegisterAttached("RememberWindowSize", typeof(bool), typeof(RememberWindowSize), new FrameworkPropertyMetadata((bool)false, OnWindowClosed));

        /// <summary>
        /// Gets the value RememberWindowSize
        /// </summary>
        /// <param name="obj">dependency object</param>
        /// <returns>boolean</returns>
        public static bool GetRememberWindowSize(DependencyObject obj)
        {
            return (bool)obj.GetValue(RememberWindowSizeProperty);
        }

        /// <summary>
        /// Sets value RememberWindowSize
        /// </summary>
        /// <param name="obj">dependency object</param>
        /// <param name="value">boolean</param>
        public static void SetRememberWindowSize(DependencyObject obj, bool value)
        {
            obj.SetValue(RememberWindowSizeProperty, value);
        }

        /// <summary>
        /// Closed and SizeChanged are removed before being added, so setting the property to true
        /// again does not stack handlers.
        /// </summary>
        private static void OnWindowClosed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Window w = d as Window;
                if (w != null)
                {
                    w.Closed -= window_Closed;
                    w.Closed += window_Closed;

                    w.SizeChanged -= window_SizeChanged;
                    w.SizeChanged += window_SizeChanged;

                    // Windows with the same Name share one setting. A saved "600-800" gives Height
                    // 600 and Width 800. A first or second part of 400 or less, as in "300-800",
                    // is ignored, and the window keeps its own size.
                    var setting = new ConfigurationService().GetSetting(w.Name);
                    if (!string.IsNullOrEmpty(setting) && setting.Split('-') != null &&
                            setting.Split('-').Count() > 0 && setting.Split('-')[0].GetDecimal() > 400 && setting.Split('-')[1].GetDecimal() > 400)
                    {
                        var indSize = setting.Split('-');
                        w.Height = (indSize[0]).GetDouble();
                        w.Width = (indSize[1]).GetDouble();
                    }
                }
            }
        }

        /// <summary>
        /// Tag keeps the event source only when the window is active, and a resize while inactive
        /// sets it to null. As a result, the last size change before closing decides whether the
        /// size is saved.
        /// </summary>
        private static void window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (sender as Window).Tag = (sender as Window).IsActive == true ? e.Source : null;
            (sender as IView).IsWindowSizeChanged =true;
        }

        /// <summary>
        /// The saved text uses the same "Height-Width" order that the restore step parses. For
        /// example, a height of 600.5 and a width of 800 are saved as "600.5-800".
        /// </summary>
        private static void window_Closed(object sender, System.EventArgs e)
        {
            Window window = sender as Window;
            if (window != null && window.Tag != null && (sender as IView).IsWindowSizeChanged)
            {
                ConfigurationService configurationService = new ConfigurationService();
                configurationService.UpdateSetting(window.Name, window.Height + "-" + window.Width);
                configurationService.SaveSettings();
            }
        }
    }
}
