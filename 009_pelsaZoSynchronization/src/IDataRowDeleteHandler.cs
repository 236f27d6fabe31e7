/*
 * Deletes the queued rows for a table and returns how many were removed.
 */
namespace pelsaZo.Synchronization
{
    public interface IDataRowDeleteHandler
    {
        int DeleteRows(string tableName);
    }
}
