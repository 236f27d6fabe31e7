namespace pelsaZo.UploadChartEngine
{
    // NOTE: The sequence of this enum is used to set the handler sequence
    public enum UploadStateType
    {
        /// <summary>
        /// Order matters: handlers run in this sequence, so moving a member reorders the upload
        /// workflow.
        /// </summary>
        VerifyChartComplete,
        VerifyLocalChartClosedWithoutErrors,
        Upload,
        VerifyChartClosed,
        Error,
        Complete
    }
}
