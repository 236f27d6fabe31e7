using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// Interface for chart View
    /// </summary>
    public interface IChartView : IView
    {
        /// <summary>
        /// set group tab header item in left panel
        /// </summary>
        /// <param name="groupName">selected groupname</param>
        void SetGroupTab(string groupName);

        /// <summary>
        /// Reset the scroll viewer position
        /// </summary>
        void ResetScrollViewer();
        /// <summary>
        /// Shows the protocol panel when true and hides it when false.
        /// </summary>
        void OnShowProtocol(bool isShow);

        /// <summary>
        /// Change selected color on left panel
        /// </summary>
        void ChangeLeftPanelSelectedColor(string selectedHeader, string brush);

        /// <summary>
        /// Show clinical defaults panel
        /// </summary>
        void OnShowCBDefaults(bool isShow);
        /// <summary>
        /// Hides the splitter next to the clinical defaults panel.
        /// </summary>
        void HideCBSplitter();
        /// <summary>
        /// Shows the clinical defaults panel as a separate window when true.
        /// </summary>
        void OnShowCBDefaultsWindow(bool isShow);

        /// <summary>
        /// Raise Size change event when Budget window size modified
        /// </summary>
        void RaiseSizeChangeEvent();

    }
}
