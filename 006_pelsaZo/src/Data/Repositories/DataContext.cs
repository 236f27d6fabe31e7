using pelsaZo.Framework.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Repositories
{
	/// <summary>
	/// The local database as tables of TableRows: Current.Query(table) builds a select, insert,
	/// update or delete with parameterised values over the database handed in.
	/// </summary>
	public class DataContext
	{
		private readonly ConcurrentDictionary<string, TableSchema> schemas = new ConcurrentDictionary<string, TableSchema>(StringComparer.OrdinalIgnoreCase);

		public DataContext(IDatabase database)
		{
			Database = database;
		}

		/// <summary>
		/// The context of the running program, set when its database is registered.
		/// </summary>
		public static DataContext Current { get; set; }

		public IDatabase Database { get; private set; }

		public TableQuery Query(string tableName)
		{
			return new TableQuery(this, tableName);
		}

		/// <summary>
		/// The table's columns, primary key and identity, read once from the database.
		/// </summary>
		internal TableSchema GetSchema(string tableName)
		{
			TableSchema schema;
			if (schemas.TryGetValue(tableName, out schema))
			{
				return schema;
			}
			var tableInfo = Database.CreateCommand("PRAGMA table_info(" + Quote(tableName) + ")").AsDataTable();
			schema = new TableSchema(tableInfo);
			// A table that is not there yet (the database is still being made) is asked for again later.
			if (tableInfo.Rows.Count > 0)
			{
				schemas[tableName] = schema;
			}
			return schema;
		}

		/// <summary>
		/// Brackets, not double quotes: SQLite reads an unknown double-quoted name as a text
		/// literal, so a wrong column would read back as its own name instead of failing.
		/// </summary>
		internal static string Quote(string name)
		{
			return "[" + name + "]";
		}

		internal class TableSchema
		{
			public TableSchema(DataTable tableInfo)
			{
				Columns = new HashSet<string>(tableInfo.Rows.Cast<DataRow>().Select(r => r["name"].ToString()), StringComparer.OrdinalIgnoreCase);
				var keys = tableInfo.Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["pk"]) > 0).ToList();
				PrimaryKey = keys.Select(r => r["name"].ToString()).ToList();
				// A lone INTEGER key is the rowid, which the database fills on insert.
				if (keys.Count == 1 && string.Equals(keys[0]["type"].ToString(), "INTEGER", StringComparison.OrdinalIgnoreCase))
				{
					IdentityColumn = PrimaryKey[0];
				}
			}

			public HashSet<string> Columns { get; private set; }

			public List<string> PrimaryKey { get; private set; }

			public string IdentityColumn { get; private set; }
		}
	}
}
