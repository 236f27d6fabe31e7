/*
 * Declares a fluent command contract. The AddParameter overloads and SetValue return the same
 * command so calls can be chained. One of the As methods then runs it as a scalar, a row count,
 * rows mapped through a caller's function, or a DataTable.
 */
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Framework.Data
{
    public interface ICommand
    {
        ICommand AddParameter(string parameterName, DbType dbType);
        ICommand AddParameter(string parameterName, DbType dbType, int size, bool isNullable);
        ICommand AddParameter(string parameterName, DbType dbType, object value);
        ICommand AddParameter(string parameterName, DbType dbType, bool isNullable, object value);
        ICommand AddParameter(string parameterName, DbType dbType, int size, bool isNullable, object value);

        ICommand SetValue(string parameterName, object value);
        object GetValue(string parameterName);      
       
        T AsScalar<T>();
        int AsNonQuery();
        IEnumerable<T> AsResult<T>(System.Func<IDataReader, T> mapper);
        DataTable AsDataTable();
    }
}
