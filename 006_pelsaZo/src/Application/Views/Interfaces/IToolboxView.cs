using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// the interface for the toolbox  view model
    /// </summary>
    public interface IToolboxView : IView
    {
        /// <summary>
        /// Loads the html formatted value in the WPF Viewer via HTML parser into Toolbox
        /// </summary>
        /// <param name="htmlValue">HTML Values</param>
        void LoadHtmlValue(string htmlValue);
    }
}
