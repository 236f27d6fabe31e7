using System.Collections.Generic;
using pelsaZo.Framework.Dynamic.Views;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// A chart field that validation rules check: where it is stored, where it is shown, and the
    /// rules (actions) and highlighting criteria attached to it.
    /// </summary>
    public class ValidationField
    {
        public int Id { get; set; }
        public int FieldId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public DataType DataType { get; set; }
        public string Where { get; set; }
        public string Path { get; set; }
        public string PageId { get; set; }
        public string PageName { get; set; }
        public string PageGroupName { get; set; }
        public PageGroup PageGroup { get; set; }
        public Page Page { get; set; }
        public List<ValidationAction> validationActions { get; set; }
        public List<ValidationAction> Criteria { get; set; }
    }
}
