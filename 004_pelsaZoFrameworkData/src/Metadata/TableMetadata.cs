/*
 * Holds one table or view with its columns and answers lookups by filtering Columns with LINQ on
 * every access, with nothing cached. Every member needs Columns to be non-null, because Where on a
 * null list throws ArgumentNullException.
 */
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Framework.Data.Metadata
{
    public class TableMetadata
    {      
        public string TableName { get; set; }
        public string Schema { get; set; }
        public bool IsTable { get; set; }
        public List<ColumnMetadata> Columns { get; set; }
       

        /// <summary>
        /// Lower-cases both sides before comparing, so ID matches id; returns null when no column
        /// matches.
        /// </summary>
        public ColumnMetadata GetColumn(string columnName)
        {
            return Columns.Where(c => c.ColumnName.ToLower() == columnName.ToLower()).FirstOrDefault();
        }
        public IEnumerable<ColumnMetadata> PrimaryColumns
        {
            get
            {
                return Columns.Where(c => c.IsPrimaryKeyColumn);
            }
        }
        public IEnumerable<ColumnMetadata> NonPrimaryColumns
        {
            get
            {
                return Columns.Where(c => !c.IsPrimaryKeyColumn);
            }
        }
        public ColumnMetadata IdentityColumn
        {
            get
            {
                return Columns.Where(c => c.IsIdentity).FirstOrDefault();
            }
        }
        /// <summary>
        /// True when at least one column has IsIdentity; IdentityColumn returns the first such
        /// column in list order.
        /// </summary>
        public bool HasIdentity
        {
            get
            {
                return Columns.Where(c => c.IsIdentity).Count() > 0;
            }
        }
        public bool HasPrimaryKey
        {
            get
            {
                return Columns.Where(c => c.IsPrimaryKeyColumn).Count() > 0;
            }
        }
    }
}
