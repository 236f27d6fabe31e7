using pelsaZo.Framework.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace pelsaZo.Data.Repositories
{
	/// <summary>
	/// Starts a statement on one table: a select of all or some columns, or a write of a row.
	/// </summary>
	public class TableQuery
	{
		private readonly DataContext context;
		private readonly string tableName;

		internal TableQuery(DataContext context, string tableName)
		{
			this.context = context;
			this.tableName = tableName;
		}

		public TableCommand SelectAllColumns()
		{
			return new TableCommand(context, tableName, TableCommand.Kind.Select, null, null);
		}

		public TableCommand Select(params string[] columns)
		{
			return new TableCommand(context, tableName, TableCommand.Kind.Select, columns, null);
		}

		public TableCommand Insert(TableRow row)
		{
			return new TableCommand(context, tableName, TableCommand.Kind.Insert, null, row);
		}

		public TableCommand Update(TableRow row)
		{
			return new TableCommand(context, tableName, TableCommand.Kind.Update, null, row);
		}

		/// <summary>
		/// Deletes by the Where criteria, else by the row's key.
		/// </summary>
		public TableCommand Delete(TableRow row = null)
		{
			return new TableCommand(context, tableName, TableCommand.Kind.Delete, null, row);
		}
	}

	/// <summary>
	/// Column criteria written as col => col.Column(name).IsEqualTo(value).
	/// </summary>
	public class WhereClause
	{
		internal readonly Dictionary<string, object> Criteria = new Dictionary<string, object>();

		public ColumnClause Column(string columnName)
		{
			return new ColumnClause(this, columnName);
		}
	}

	public class ColumnClause
	{
		private readonly WhereClause clause;
		private readonly string columnName;

		internal ColumnClause(WhereClause clause, string columnName)
		{
			this.clause = clause;
			this.columnName = columnName;
		}

		public WhereClause IsEqualTo(object value)
		{
			clause.Criteria[columnName] = value;
			return clause;
		}
	}

	/// <summary>
	/// A statement with its criteria (column = value, ANDed); the As* calls run it.
	/// </summary>
	public class TableCommand
	{
		internal enum Kind { Select, Insert, Update, Delete }

		private static readonly object insertLock = new object();
		private readonly DataContext context;
		private readonly string tableName;
		private readonly Kind kind;
		private readonly string[] columns;
		private readonly TableRow row;
		private readonly Dictionary<string, object> criteria = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal TableCommand(DataContext context, string tableName, Kind kind, string[] columns, TableRow row)
		{
			this.context = context;
			this.tableName = tableName;
			this.kind = kind;
			this.columns = columns;
			this.row = row;
		}

		public TableCommand Where(IDictionary<string, object> columnValues)
		{
			foreach (var pair in columnValues)
			{
				criteria[pair.Key] = pair.Value;
			}
			return this;
		}

		public TableCommand Where(Func<WhereClause, WhereClause> clause)
		{
			return Where(clause(new WhereClause()).Criteria);
		}

		/// <summary>
		/// Each public property of the object (new { PRID = prid }) is a column criterion.
		/// </summary>
		public TableCommand Where(object columnValues)
		{
			var dictionary = columnValues as IDictionary<string, object>;
			if (dictionary != null)
			{
				return Where(dictionary);
			}
			return Where(columnValues.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(columnValues, null)));
		}

		public IEnumerable<TableRow> AsRows()
		{
			var table = AsTable();
			var identity = context.GetSchema(tableName).IdentityColumn;
			return table.Rows.Cast<DataRow>().Select(r =>
			{
				var tableRow = NewRow(table, identity);
				foreach (DataColumn column in table.Columns)
				{
					tableRow.AddColumn(column.ColumnName, ColumnType(column), r[column]);
				}
				tableRow.RowState = TableRowState.Original;
				return tableRow;
			}).ToArray();
		}

		public DataTable AsTable()
		{
			var parameters = new List<KeyValuePair<string, object>>();
			var sql = new StringBuilder("SELECT ");
			sql.Append(columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns.Select(DataContext.Quote)));
			sql.Append(" FROM ").Append(DataContext.Quote(tableName));
			sql.Append(WhereSql(criteria, parameters));
			var table = Run(sql.ToString(), parameters).AsDataTable();
			table.TableName = tableName;
			return table;
		}

		/// <summary>
		/// A new row with the selected columns, all null, ready to be inserted.
		/// </summary>
		public TableRow EmptyRow()
		{
			var table = context.Database.CreateCommand("SELECT " + (columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns.Select(DataContext.Quote)))
													   + " FROM " + DataContext.Quote(tableName) + " LIMIT 0").AsDataTable();
			var tableRow = NewRow(table, context.GetSchema(tableName).IdentityColumn);
			foreach (DataColumn column in table.Columns)
			{
				tableRow.AddColumn(column.ColumnName, ColumnType(column), null);
			}
			return tableRow;
		}

		/// <summary>
		/// Runs the write and returns the rows affected. Without identityColumn, an inserted row
		/// takes the value the database gave the table's identity (so that a later save of the row
		/// updates it). With identityColumn, the row takes the value the database gave that column
		/// instead, not the table's identity, and the insert returns that value.
		/// </summary>
		public int AsNonQuery(string identityColumn = null)
		{
			var parameters = new List<KeyValuePair<string, object>>();
			switch (kind)
			{
				case Kind.Insert:
					var names = SavedColumns().Where(c => row[c] != null && !IsStoredIdentity(c)).ToList();
					var insert = "INSERT INTO " + DataContext.Quote(tableName)
								 + " (" + string.Join(", ", names.Select(DataContext.Quote)) + ") VALUES ("
								 + string.Join(", ", names.Select(c => AddParameter(parameters, row[c]))) + ")";
					if (names.Count == 0)
					{
						insert = "INSERT INTO " + DataContext.Quote(tableName) + " DEFAULT VALUES";
					}
					lock (insertLock)
					{
						var affected = Run(insert, parameters).AsNonQuery();
						var column = string.IsNullOrEmpty(identityColumn) ? context.GetSchema(tableName).IdentityColumn : identityColumn;
						if (string.IsNullOrEmpty(column) || affected == 0)
						{
							return affected;
						}
						var identity = context.Database.CreateCommand("SELECT " + DataContext.Quote(column) + " FROM " + DataContext.Quote(tableName)
																	  + " WHERE rowid = last_insert_rowid()").AsScalar<object>();
						row.SetStoredValue(column, identity == DBNull.Value ? null : identity);
						if (string.IsNullOrEmpty(identityColumn))
						{
							return affected;
						}
						return identity == null || identity == DBNull.Value ? 0 : Convert.ToInt32(identity);
					}
				case Kind.Update:
					var where = criteria.Count > 0 ? criteria : KeyCriteria(false);
					var set = SavedColumns().Where(c => !where.ContainsKey(c) && !string.Equals(c, row.IdentityColumn, StringComparison.OrdinalIgnoreCase)).ToList();
					if (set.Count == 0)
					{
						return 0;
					}
					var update = "UPDATE " + DataContext.Quote(tableName) + " SET "
								 + string.Join(", ", set.Select(c => DataContext.Quote(c) + " = " + AddParameter(parameters, row[c])));
					return Run(update + WhereSql(where, parameters), parameters).AsNonQuery();
				case Kind.Delete:
					var delete = "DELETE FROM " + DataContext.Quote(tableName);
					return Run(delete + WhereSql(criteria.Count > 0 || row == null ? criteria : KeyCriteria(true), parameters), parameters).AsNonQuery();
				default:
					throw new InvalidOperationException("A select is run with AsRows, AsTable or EmptyRow.");
			}
		}

		private TableRow NewRow(DataTable table, string identity)
		{
			return new TableRow(tableName) { IdentityColumn = identity };
		}

		/// <summary>
		/// The row's columns that the table has: not the working fields added to it, nor the
		/// fields screens set through the indexer.
		/// </summary>
		private IEnumerable<string> SavedColumns()
		{
			var columns = context.GetSchema(tableName).Columns;
			return row.PropertyNames.Where(c => !row.IsAddedColumn(c) && columns.Contains(c));
		}

		/// <summary>
		/// True when the column is the table's identity and a stored row already holds the row's
		/// value: the race and obtained-from screens insert through one row that carries the key
		/// of a stored row, which the database then gives anew. A free value the caller set stays.
		/// </summary>
		private bool IsStoredIdentity(string column)
		{
			var parameters = new List<KeyValuePair<string, object>>();
			return string.Equals(column, context.GetSchema(tableName).IdentityColumn, StringComparison.OrdinalIgnoreCase)
				   && Run("SELECT COUNT(*) FROM " + DataContext.Quote(tableName)
						  + WhereSql(new Dictionary<string, object> { { column, row[column] } }, parameters), parameters).AsScalar<long>() > 0;
		}

		/// <summary>
		/// The row's identity, else its primary key, else all its values: as read for an update,
		/// as held now for a delete (screens put the key of the row to delete into a loaded row).
		/// </summary>
		private Dictionary<string, object> KeyCriteria(bool current)
		{
			var schema = context.GetSchema(tableName);
			Func<string, object> value = c => current ? row[c] : row.GetOriginalValue(c) ?? row[c];
			var key = !string.IsNullOrEmpty(row.IdentityColumn) ? new List<string> { row.IdentityColumn }
					  : schema.PrimaryKey.Count > 0 ? schema.PrimaryKey
					  : SavedColumns().Where(c => value(c) != null).ToList();
			return key.ToDictionary(c => c, value);
		}

		private static string WhereSql(Dictionary<string, object> where, List<KeyValuePair<string, object>> parameters)
		{
			if (where.Count == 0)
			{
				return string.Empty;
			}
			return " WHERE " + string.Join(" AND ", where.Select(c => c.Value == null || c.Value == DBNull.Value
				? DataContext.Quote(c.Key) + " IS NULL"
				: DataContext.Quote(c.Key) + " = " + AddParameter(parameters, c.Value)));
		}

		private static string AddParameter(List<KeyValuePair<string, object>> parameters, object value)
		{
			var name = "@p" + parameters.Count;
			parameters.Add(new KeyValuePair<string, object>(name, value));
			return name;
		}

		private ICommand Run(string sql, List<KeyValuePair<string, object>> parameters)
		{
			var command = context.Database.CreateCommand(sql);
			foreach (var parameter in parameters)
			{
				command.AddParameter(parameter.Key, DbTypeOf(parameter.Value), parameter.Value ?? DBNull.Value);
			}
			return command;
		}

		private static DbType DbTypeOf(object value)
		{
			if (value is string) return DbType.String;
			if (value is decimal) return DbType.Decimal;
			if (value is int || value is short || value is byte) return DbType.Int32;
			if (value is long) return DbType.Int64;
			if (value is double || value is float) return DbType.Double;
			if (value is DateTime) return DbType.DateTime;
			if (value is bool) return DbType.Boolean;
			if (value is byte[]) return DbType.Binary;
			return value == null ? DbType.Object : DbType.String;
		}

		/// <summary>
		/// Value columns bind as nullable, since any column may hold NULL.
		/// </summary>
		private static Type ColumnType(DataColumn column)
		{
			var type = column.DataType;
			return type.IsValueType ? typeof(Nullable<>).MakeGenericType(type) : type;
		}
	}
}
