/*
 * Describes one validation outcome. It records where the outcome arose (path, page, page group,
 * field and field id), its result type and error source, a pass flag, a message and alternate
 * text, and rule and action ids. The full constructor sets only the location, ResultType and
 * ErrorSource, so Pass, Message, AltText, RuleId and ActionId keep their defaults until assigned.
 */
namespace pelsaZo.Application.ViewModels
{
    using pelsaZo.Domain;
    using pelsaZo.Framework;

    public class ValidationSummaryRecord : Model
    {
        /// <summary>
        /// The parameter order (path, pageId, pageGroupId, field, fieldId) differs from the
        /// assignment order, so positional callers must follow the signature. When omitted,
        /// resultType is Error and errorSource is "SYSTEM".
        /// </summary>
        public ValidationSummaryRecord(string path, string pageId, string pageGroupId, string field, string fieldId, GenerationLoggerMessageType resultType = GenerationLoggerMessageType.Error, string errorSource = "SYSTEM")
        {
            this.PageId = pageId;
            this.PageGroupId = pageGroupId;
            this.ResultType = resultType;
            this.ErrorSource = errorSource;
            this.FieldId = fieldId;
            this.Field = field;
            this.Path = path;
        }

        /// <summary>
        /// Leaves every string null, Pass false, and ResultType at the enum's zero value, which is
        /// not necessarily Error.
        /// </summary>
        public ValidationSummaryRecord()
        {
        }

        /// <summary>
        /// These auto-properties call no change notification, unlike the setters in the view
        /// models.
        /// </summary>
        public bool Pass { get; set; }

        public string Message { get; set; }

        public string AltText { get; set; }

        public string Path { get; set; }

        public string Field { get; set; }

        public string FieldId { get; set; }

        public string PageGroupId { get; set; }

        public string PageId { get; set; }

        public GenerationLoggerMessageType ResultType { get; set; }

        public string ErrorSource { get; set; }

        public string RuleId { get; set; }

        public string ActionId { get; set; }
    }
}
