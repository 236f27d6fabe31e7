using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Repositories
{
	/// <summary>
	/// One row of a table, bindable by column name. It keeps the values read from the database (or
	/// last accepted) beside the current ones, so edits can be rejected and saves know the state.
	/// </summary>
	public class TableRow : Model
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, object> originalValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		private readonly HashSet<string> addedColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> propertyNames = new List<string>();
		private string tableAliasName;

		public TableRow(string tableName)
		{
			TableName = tableName;
			RowState = TableRowState.New;
		}

		/// <summary>
		/// The table the row is saved to; callers may rename it to point at an in-memory alias.
		/// </summary>
		public string TableName { get; set; }

		/// <summary>
		/// The name the row is kept under in a screen's tables; the table name until set.
		/// </summary>
		public string TableAliasName
		{
			get { return tableAliasName ?? TableName; }
			set { tableAliasName = value; }
		}

		/// <summary>
		/// The column the database fills on insert, or null.
		/// </summary>
		public string IdentityColumn { get; set; }

		public bool HasDefaultValue { get; set; }

		public TableRowState RowState { get; set; }

		/// <summary>
		/// While true, value changes are stored without raising PropertyChanged.
		/// </summary>
		public bool IsStopRaiseChange { get; set; }

		/// <summary>
		/// The column names in table order, then the added working fields.
		/// </summary>
		public string[] PropertyNames
		{
			get { return propertyNames.ToArray(); }
		}

		/// <summary>
		/// A missing column reads as null; setting one adds it. Every set raises the change, an
		/// equal value too: pages assign a column to itself to run its handlers. "Item[]" is raised
		/// only when the value changed.
		/// </summary>
		public object this[string columnName]
		{
			get
			{
				object value;
				return values.TryGetValue(columnName, out value) ? value : null;
			}
			set
			{
				if (!values.ContainsKey(columnName))
				{
					AddColumn(columnName, value == null ? typeof(object) : value.GetType(), null);
				}
				value = value == DBNull.Value ? null : value;
				var changed = !Equals(values[columnName], value);
				values[columnName] = value;
				if (changed && RowState == TableRowState.Original)
				{
					RowState = TableRowState.Updated;
				}
				OnValueChanged(columnName, changed);
			}
		}

		public object Value(string columnName)
		{
			return this[columnName];
		}

		public T Value<T>(string columnName)
		{
			return this[columnName].SafeConvert<T>();
		}

		public bool HasColumn(string columnName)
		{
			return values.ContainsKey(columnName);
		}

		public Type Type(string columnName)
		{
			Type type;
			return types.TryGetValue(columnName, out type) ? type : typeof(object);
		}

		/// <summary>
		/// True for the columns the row's type describes: its table's columns and the fields added
		/// to it.
		/// </summary>
		public bool IsPropertyInType(string columnName)
		{
			return types.ContainsKey(columnName);
		}

		/// <summary>
		/// True for a working field added with Add: it is bound like a column but never saved.
		/// </summary>
		public bool IsAddedColumn(string columnName)
		{
			return addedColumns.Contains(columnName);
		}

		/// <summary>
		/// Adds a working field of type T that is not a column of the table, or sets it when it is
		/// already there.
		/// </summary>
		public void Add<T>(string columnName, T value)
		{
			if (values.ContainsKey(columnName))
			{
				this[columnName] = value;
				return;
			}
			AddColumn(columnName, typeof(T), value);
			addedColumns.Add(columnName);
		}

		/// <summary>
		/// Adds a table column with its value as read; used when the row is filled.
		/// </summary>
		internal void AddColumn(string columnName, Type type, object value)
		{
			value = value == DBNull.Value ? null : value;
			if (!values.ContainsKey(columnName))
			{
				propertyNames.Add(columnName);
			}
			values[columnName] = value;
			originalValues[columnName] = value;
			types[columnName] = type;
		}

		/// <summary>
		/// Stores a value the database gave (an identity) without marking the row changed.
		/// </summary>
		internal void SetStoredValue(string columnName, object value)
		{
			if (!values.ContainsKey(columnName))
			{
				AddColumn(columnName, value == null ? typeof(object) : value.GetType(), value);
				return;
			}
			values[columnName] = value;
			originalValues[columnName] = value;
		}

		public object GetOriginalValue(string columnName)
		{
			object value;
			return originalValues.TryGetValue(columnName, out value) ? value : null;
		}

		/// <summary>
		/// Takes the current values as the original ones; the row then matches the database.
		/// </summary>
		public void AcceptChanges()
		{
			foreach (var name in propertyNames)
			{
				originalValues[name] = values[name];
			}
			RowState = TableRowState.Original;
		}

		/// <summary>
		/// Puts the original values back and raises a change for each column that moved.
		/// </summary>
		public void RejectChanges()
		{
			foreach (var name in propertyNames)
			{
				if (!Equals(values[name], originalValues[name]))
				{
					values[name] = originalValues[name];
					OnValueChanged(name, true);
				}
			}
			if (RowState == TableRowState.Updated)
			{
				RowState = TableRowState.Original;
			}
		}

		public TableRow Copy()
		{
			var copy = new TableRow(TableName)
			{
				tableAliasName = tableAliasName,
				IdentityColumn = IdentityColumn,
				HasDefaultValue = HasDefaultValue,
				IsStopRaiseChange = IsStopRaiseChange,
			};
			foreach (var name in propertyNames)
			{
				copy.AddColumn(name, types[name], originalValues[name]);
				copy.values[name] = values[name];
				if (addedColumns.Contains(name))
				{
					copy.addedColumns.Add(name);
				}
			}
			copy.RowState = RowState;
			return copy;
		}

		/// <summary>
		/// The current values as the one row of a new DataTable named after the table.
		/// </summary>
		public DataRow ToDataRow()
		{
			var table = new DataTable(TableName);
			foreach (var name in propertyNames)
			{
				var type = types[name];
				table.Columns.Add(name, Nullable.GetUnderlyingType(type) ?? type);
			}
			var row = table.NewRow();
			foreach (var name in propertyNames)
			{
				row[name] = values[name] ?? DBNull.Value;
			}
			table.Rows.Add(row);
			return row;
		}

		private void OnValueChanged(string columnName, bool changed)
		{
			if (!IsStopRaiseChange)
			{
				RaisePropertyChanged(columnName);
				if (changed)
				{
					RaisePropertyChanged("Item[]");
				}
			}
		}
	}
}
