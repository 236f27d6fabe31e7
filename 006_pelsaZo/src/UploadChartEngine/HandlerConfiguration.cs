using pelsaZo.Domain;
using pelsaZo.Framework;
namespace pelsaZo.UploadChartEngine
{
    /// <summary>
    /// This data structure is used to send data to and from the IChartUpload_Handler and the UploadChartEngine.
    /// </summary>
    public class HandlerConfiguration
    {
        /// <summary>
        /// Gets or sets the chart
        /// </summary>
        public Chart Chart { get; set; }
        
        /// <summary>
        /// Gets or sets the Local Primary Record's Id.
        /// </summary>
        public int? LocalPrid { get; set; }

        /// <summary>
        /// Gets or Sets the Server Chart's Primary Record's Id.
        /// </summary>
        public int? ServerPrid { get; set; }

        /// <summary>
        /// Gets or Sets the parent IVIew as the current selected workspaceITile from the ApplicationShell.
        /// </summary>
        public IView ParentWindow { get; set; }

        /// <summary>
        /// Gets or Sets the Last Handler Response.
        /// </summary>
        public HandlerResponse LastHandlerResponse { get; set; }
    }
}
