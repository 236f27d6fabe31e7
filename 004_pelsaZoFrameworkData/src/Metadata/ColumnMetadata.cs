/*
 * Describes one column read from a database catalogue and converts its textual type name into
 * ADO.NET and CLR types. The conversions use fixed dictionaries keyed by lower-case type names, so
 * DataType must hold one of those keys. The SQLite provider supplies such names by lower-casing
 * the declared type in SQL. Whether the CLR type is the nullable or plain form depends on
 * IsNullable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Framework.Data.Metadata
{
    public class ColumnMetadata
    {
        #region Type Mappings
        /// <summary>
        /// Keys are lower-case and mix SQL Server names such as nvarchar and image with SQLite
        /// names such as integer and blob, so one table serves either catalogue.
        /// </summary>
        private Dictionary<string, DbType> dbTypeMapping = new Dictionary<string, DbType>
        {
            { "datetime", DbType.DateTime },
            { "image", DbType.Binary },
            { "int", DbType.Int32 },
            { "nchar", DbType.String },
            { "ntext", DbType.String },
            { "numeric", DbType.Decimal },
            { "nvarchar", DbType.String },
            { "real", DbType.Decimal },
            { "varbinary", DbType.Binary },
            { "text", DbType.String },
            { "integer", DbType.Int64 },
            { "blob", DbType.Binary },
            { "int identity", DbType.Int32 },
            { "rowversion", DbType.Binary}
        };
        /// <summary>
        /// CLR types used when IsNullable is true: value types become Nullable, while string and
        /// byte[] are reference types and stay as they are.
        /// </summary>
        private Dictionary<string, Type> nullableTypeMappings = new Dictionary<string, Type>
        {
            { "datetime", typeof(DateTime?) },
            { "image", typeof(byte[]) },
            { "int", typeof(int?) },
            { "int identity", typeof(int?) },
            { "nchar", typeof(string) },
            { "ntext", typeof(string) },
            { "numeric", typeof(decimal?) },
            { "nvarchar", typeof(string) },
            { "real", typeof(double?) },
            { "varbinary", typeof(byte[]) },
            { "text", typeof(string) },
            { "integer", typeof(long?) },
            { "blob", typeof(byte[]) },
            { "rowversion", typeof(byte[]) }
        };
        /// <summary>
        /// CLR types used when IsNullable is false; datetime and numeric still map to DateTime? and
        /// decimal? here, so those two names yield the same type either way.
        /// </summary>
        private Dictionary<string, Type> typeMappings = new Dictionary<string, Type>
        {
            { "datetime", typeof(DateTime?) },
            { "image", typeof(byte[]) },
            { "int", typeof(int) },
            { "int identity", typeof(int) },
            { "nchar", typeof(string) },
            { "ntext", typeof(string) },
            { "numeric", typeof(decimal?) },
            { "nvarchar", typeof(string) },
            { "real", typeof(double) },
            { "varbinary", typeof(byte[]) },
            { "text", typeof(string) },
            { "integer", typeof(long) },
            { "blob", typeof(byte[]) },
            { "rowversion", typeof(byte[]) }
        };
        /// <summary>
        /// Used only by the ToDbType overload that takes a SqlDbType; that overload does not read
        /// DataType.
        /// </summary>
        private Dictionary<SqlDbType, DbType> _sqlDbTypeToDbType = new Dictionary<SqlDbType, DbType>
        {
            { SqlDbType.BigInt, DbType.Int64 },
            { SqlDbType.Binary, DbType.Binary },
            { SqlDbType.Bit, DbType.Boolean },
            { SqlDbType.Char, DbType.AnsiStringFixedLength },
            { SqlDbType.Date, DbType.Date },
            { SqlDbType.DateTime, DbType.DateTime },
            { SqlDbType.DateTime2, DbType.DateTime2 },
            { SqlDbType.DateTimeOffset, DbType.DateTimeOffset },
            { SqlDbType.Decimal, DbType.Decimal },
            { SqlDbType.Float, DbType.Double },
            { SqlDbType.Image, DbType.Binary },
            { SqlDbType.Int, DbType.Int32 },
            { SqlDbType.Money, DbType.Decimal },
            { SqlDbType.NChar, DbType.StringFixedLength },
            { SqlDbType.NText, DbType.String },
            { SqlDbType.NVarChar, DbType.String },
            { SqlDbType.Real, DbType.Single },
            { SqlDbType.SmallDateTime, DbType.DateTime },
            { SqlDbType.SmallInt, DbType.Int16 },
            { SqlDbType.SmallMoney, DbType.Decimal },
            { SqlDbType.Text, DbType.String },
            { SqlDbType.Time, DbType.Time },
            { SqlDbType.Timestamp, DbType.Binary },
            { SqlDbType.TinyInt, DbType.Byte },
            { SqlDbType.VarChar, DbType.String },
            { SqlDbType.Variant, DbType.Object },
            { SqlDbType.VarBinary, DbType.Binary }
        };
       
        /// <summary>
        /// Lower-cases DataType before both the check and the lookup, so NVARCHAR resolves through
        /// the nvarchar key to DbType.String; an unlisted name such as varchar throws an Exception
        /// naming the type.
        /// </summary>
        public DbType ToDbType()
        {
            if (!dbTypeMapping.ContainsKey(DataType.ToLower()))
            {
                throw new Exception($"{DataType}DbType is not supported.");
            }

            return dbTypeMapping[DataType.ToLower()];
        }
        /// <summary>
        /// Any SqlDbType absent from the table, for example Xml, throws an Exception whose message
        /// does not name the value.
        /// </summary>
        public DbType ToDbType(SqlDbType type)
        {
            if (!_sqlDbTypeToDbType.ContainsKey(type))
            {
                throw new Exception($"SqlDbType is not supported.");
            }

            return _sqlDbTypeToDbType[type];
        }
        /// <summary>
        /// Looks up DataType exactly as stored, without the lower-casing ToDbType applies, so a
        /// missing key or one that differs in case makes the dictionary throw KeyNotFoundException.
        /// </summary>
        public DbType DbType
        {
            get
            {

                return dbTypeMapping[DataType];
            }           
        }
        /// <summary>
        /// Picks the map by IsNullable. For example, int gives int when not nullable and int? when
        /// nullable, while text gives string in both cases. An unlisted DataType throws
        /// KeyNotFoundException.
        /// </summary>
        public Type MetadataType
        {
            get
            {
                return IsNullable == false ? typeMappings[DataType] : nullableTypeMappings[DataType];
            }
        }
        #endregion

        public string ColumnName { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// The SQLite provider sets this only when the declared type has a single numeric argument,
        /// such as 50 from varchar(50); otherwise it is null.
        /// </summary>
        public int?  Size { get; set; }
        public int OrdinalPosition { get; set; }
        public bool IsNullable { get; set; }      
        public bool IsPrimaryKeyColumn { get; set; }       
        public bool IsRowGuid { get; set; }
        public bool IsIdentity { get; set; }       
    }
}
