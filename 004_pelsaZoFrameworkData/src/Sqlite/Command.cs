using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace pelsaZo.Framework.Data.Sqlite
{
    /// <summary>
    /// Builds a parameterized statement and runs it through DataAccess on the connection it was
    /// given. Disposing a Command also disposes that connection.
    /// </summary>
    public class Command : ICommand, IDisposable
    {
        private string CommandText;
        private DbConnection Connection;
        private ICollection<DbParameter> Parameters;

        public Command(string commandText, DbConnection connection)
        {
            Parameters = new Collection<DbParameter>();
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="dbType">The type associated with it</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, DbType dbType)
        {
            var parameter = DataAccessHelper.BuildSqliteParameter(parameterName, dbType);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="dbType">The type associated with it</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, DbType dbType, int size, bool isNullable)
        {
            var parameter = DataAccessHelper.BuildSqliteParameter(parameterName, dbType, size, isNullable);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="dbType">The type associated with it</param>
        /// <param name="value">The value of that parameter</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, DbType dbType, object value)
        {
            var parameter = DataAccessHelper.BuildSqliteParameter(parameterName, dbType, value);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="value">The value of that parameter</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, object value)
        {
            var parameter =
                DataAccessHelper.BuildSqliteParameter(parameterName, DbType.String, value);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="dbType">The type associated with it</param>
        /// <param name="isNullable">If the parameter should accept nulls</param>
        /// <param name="value">The value of that parameter</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, DbType dbType, bool isNullable, object value)
        {
            var parameter = DataAccessHelper.BuildSqliteParameter(parameterName, dbType, isNullable, value);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Add a parameter for the command being built
        /// </summary>
        /// <param name="parameterName">The name of that parameter</param>
        /// <param name="dbType">The type associated with it</param>
        /// <param name="size">The Size of the string</param>
        /// <param name="isNullable">If the parameter should accept nulls</param>
        /// <param name="value">The value of that parameter</param>
        /// <returns>The command</returns>
        public ICommand AddParameter(string parameterName, DbType dbType, int size, bool isNullable, object value)
        {
            var parameter =
                DataAccessHelper.BuildSqliteParameter(parameterName, dbType, size, isNullable, value);
            Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Set the current value of a parameter
        /// </summary>
        /// <param name="parameterName">The name of the parameter to set</param>
        /// <param name="value">The value you would like to set as the current value of the parameter</param>
        /// <returns>The command</returns>
        public ICommand SetValue(string parameterName, object value)
        {
            // Only the first parameter whose name matches exactly (case-sensitive) is set. An
            // unknown name is ignored, and the command is returned unchanged.
            var parameter = Parameters.Where(p => p.ParameterName == parameterName).FirstOrDefault();
            if (parameter != null)
            {
                parameter.Value = value;
            }

            return this;
        }

        /// <summary>
        /// Get a parameter by name
        /// </summary>
        /// <param name="parameterName">The name of a parameter</param>
        public object GetValue(string parameterName)
        {
            // Returns null both when no parameter has that name and when the parameter's value is
            // null.
            return Parameters.Where(p => p.ParameterName == parameterName).Select(p => p.Value).FirstOrDefault();
        }

        public T AsScalar<T>()
        {


            return DataAccess.ExecuteScalar<T>(Connection, CommandText, Parameters.ToArray());
        }

        /// <summary>
        /// Executes the query with the given parameters against the Sqlite Client connection; 
        /// list the amount of rows affected or updated (used for insert, update and delete operations)
        /// </summary>
        public int AsNonQuery()
        {
            var commandText = CommandText;
            // Check if the command text is an insert query
            if (Regex.IsMatch(CommandText, @"\bINSERT\b"))
            {
                // Only text containing the whole uppercase word INSERT reaches here. The regex is
                // case-sensitive, so "insert into" runs unpadded. The padded text is used for this
                // run only; CommandText is left as given.
                commandText = GetUpdatedQuery(Connection, CommandText, Parameters.ToArray());
            }
            return DataAccess.ExecuteNonQuery(Connection, commandText, Parameters.ToArray());
        }

        public IEnumerable<T> AsResult<T>(Func<IDataReader, T> mapper)
        {
            using (IDataReader reader = DataAccess.ExecuteReader(Connection, CommandText, Parameters.ToArray()))
            {
                // ToArray maps every row before the reader is disposed. The lazy Convert iterator
                // would otherwise be read after the using block closed the reader.
                return Convert(reader, mapper).ToArray();
            }
        }

        /// <summary>
        /// Lazy: rows are read only while the caller enumerates, so the reader must still be open
        /// then.
        /// </summary>
        private IEnumerable<T> Convert<T>(IDataReader reader, Func<IDataReader, T> mapper)
        {
            while (reader.Read())
            {
                yield return mapper(reader);
            }
        }

        /// <summary>
        /// Executes the query with the given parameters against the Sqlite Client connection; 
        /// return a DataTable
        /// </summary>
        public DataTable AsDataTable()
        {
            return DataAccess.ExecuteDataTable(Connection, CommandText, Parameters.ToArray());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (Connection != null)
                {
                    Connection.Dispose();
                }
            }
		}

        /// <summary>
        /// This method checks if a column has been added to the table that is not 
        /// a query parameter and appends '' to the query accordingly
        /// </summary>
        public string GetUpdatedQuery(DbConnection connection, string commandText,params DbParameter[] parameters)
        {
            // On any exception, such as a column value that is not an int or string, the text held
            // by this command is returned instead.
            try
            {
                // Get the index of the bracket after table name and index of VALUES
                int bracket = commandText.IndexOf(")");
                int index = commandText.IndexOf("VALUES", StringComparison.OrdinalIgnoreCase);
                
                // If the index of the bracket is less than the starting position of VALUES
                // then the commandText has no column names defined. 
                if (bracket < index)
                {
                    // Returned unchanged whenever a ')' comes before VALUES. "INSERT INTO t (a)
                    // VALUES (@a)" stops here, while "INSERT INTO t VALUES (@a)" goes on to
                    // padding. When VALUES is absent, index is -1 and this never returns.
                    return commandText;
                }

                // Get a list of all the columns in the table
                var columns = new Command(DataAccess.GetColumnDetailsQuery(commandText), connection).AsResult(d =>
                            new GetColumns
                            {
                                Cid = d.GetInt32(0),
                                Name = d.GetString(1),
                                Type = d.GetString(2),
                                NotNull = d.GetInt32(3),
                                Pk = d.GetInt32(5)
                            }).ToList();

                // Check if the colums are greater and the parameters available then strip the values and columns and update data with default values
                // ''(Empty String).
                if (columns.Count > parameters.Count())
                {
                    // Columns are matched to parameters by position only. With 5 rows from the
                    // column query and 3 parameters, the last 2 rows each add one value. With no
                    // parameters, every column is padded.
                    var extraColumns = columns.Skip(Math.Max(0, parameters.Count()));
                    // ConvertToQuery throws if the text has no ')', and the catch below then
                    // applies.
                    commandText = ConvertToQuery(extraColumns, commandText);
                }

                return commandText;
            }
            catch (Exception)
            {
                return CommandText;
            }
        }

        /// <summary>
        /// This adds '' to the query for extra table columns
        /// </summary>
        private string ConvertToQuery(IEnumerable<GetColumns> extraColumns, string query)
        {
            // Each extra column puts ,'' before the last ')'. With two extra columns, "VALUES
            // (@a)" becomes "VALUES (@a,'','')".
            foreach (var column in extraColumns)
            {
                // use lastIndexOf to get the index of ')'. This indicates the end of the columns declaration
                var columnEndIndex = query.LastIndexOf(")");

                // Insert ,'' before the end of column declaration ')'
                query = query.Insert(columnEndIndex, ",''");
            }

            return query;
        }

    }


}
