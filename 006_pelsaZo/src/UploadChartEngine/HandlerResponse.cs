namespace pelsaZo.UploadChartEngine
{
    /// <summary>
    /// This data structure is used via the UploadEngine passed into the handlers the indexs into the referenced.
    /// </summary>
    public class HandlerResponse
    {
        /// <summary>
        /// Gets or sets the UploadSuccess flag.
        /// </summary>
        public bool UploadSuccess { get; set; }

        /// <summary>
        /// Gets or sets the UploadStateType.
        /// </summary>
        public UploadStateType NextState { get; set; } = UploadStateType.Error;

        /// <summary>
        /// Gets or Sets the Chart's Primary Record Id on the server.
        /// </summary>
        public int? ServerPrid { get; set; }

        /// <summary>
        /// Gets or Sets the Chart's Local Primary Record Id.
        /// </summary>
        public int? LocalPrid { get; set; }
    }

}
