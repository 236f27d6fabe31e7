/*
 * Loads the local schema and answers whether a named table exists.
 */
namespace pelsaZo.Synchronization
{
    public interface ILocalTable
    {
        void LoadSchema();
        bool HasTable(string tableName);
    }

}
