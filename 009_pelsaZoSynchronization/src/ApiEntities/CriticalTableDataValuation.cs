/*
 * Pairs a table name with its row count, the item type of critical-table valuations.
 */
namespace pelsaZo.Synchronization.ApiEntities
{
    public class CriticalTableDataValuation
    {
        public int RowCount { get; set; }
        public string TableName { get; set; }
    }
}
