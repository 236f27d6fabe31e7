/*
 * Declares database lifecycle operations, connection control, and creation of ICommand objects
 * from SQL text.
 */
using System.Data;

namespace pelsaZo.Framework.Data
{
    public interface IDatabase
    {
        bool Exists();
        void Create();
        bool  Drop();
        void Shrink();
        ICommand CreateCommand(string commandText);
        void CloseConnection();
        void OpenConnection();
        IDbConnection Connection();

    }
}
