namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// One row of the ER chat grid, built from a message the REST service returns.
    /// </summary>
    public class ERMobileChatModel
    {
        public long ID { get; set; }

        public string PRID { get; set; }

        /// <summary>
        /// Sent time as "MM-dd-yyyy HH:mm:ss"; the grid is ordered by this text.
        /// </summary>
        public string Date { get; set; }

        public string Message { get; set; }

        public string MessagePreview { get; set; }

        /// <summary>
        /// Empty while the message is not acknowledged.
        /// </summary>
        public string AckDate { get; set; }

        public string MessageType { get; set; }
    }
}
