using pelsaZo.Framework.Data.Metadata;
using System.Collections.Generic;
using System.Linq;


namespace pelsaZo.Framework.Data.Sqlite
{
    public class SQLiteMetadataProvider : IMetadataProvider
    {
        private IDatabase database; 
        /// <summary>
        /// Returns views as well as tables, with IS_TABLE 1 only for type table. It skips sqlite_
        /// internal objects and always yields a null schema.
        /// </summary>
        private const string TableSql = @"SELECT  null as  TABLE_SCHEMA, name as TABLE_NAME, case when type='table' then 1 else 0 end IS_TABLE
                                    FROM sqlite_master 
                                    WHERE (type ='table' OR type='view') 
                                    AND name NOT LIKE 'sqlite_%';";
           
        /// <summary>
        /// Splits the declared type at its first parenthesis. For example, varchar(50) gives
        /// datatype varchar and length 50, decimal(10,2) gives decimal with a null length because
        /// of the comma, and an empty type becomes text. IS_NULLABLE carries the raw notnull flag.
        /// IS_IDENTITY is 1 for a key column whose table's CREATE statement contains AUTOINCREMENT.
        /// </summary>
        private const string ColumnSql = @"SELECT 
                                          m.name as table_name, 
                                          upper(p.name) as column_name,
                                         lower(case 
	                                        when instr(p.type,'(') >0 then 
		                                        substr(p.type,1, instr(p.type,'(')-1)
                                            when p.type is null  OR P.TYPE ='' then
                                                 'text'
	                                        else p.type 
                                         end) as Datatype,
                                         case 
	                                        when instr(p.type,'(') >0 and instr(p.type,',') =0 then 
		                                        substr(p.type, instr(p.type,'(')+1, length(p.type)-instr(p.type,'(')-1)	
	                                        else null
                                         end as  CHARACTER_MAXIMUM_LENGTH,
                                         p.cid as ORDINAL_POSITION,
                                           p.'notnull' as IS_NULLABLE,
                                          case when p.pk and m.sql like '%AUTOINCREMENT%' then 1 else 0 end  AS IS_IDENTITY                                     
                                        FROM 
                                          sqlite_master AS m
                                        JOIN 
                                          pragma_table_info(m.name) AS p
                                        ORDER BY 
                                          m.name, 
                                          p.cid;";

        private const string PrimaryKeyColumnSql = @"select m.name as TABLE_NAME,
                                                   upper(p.name) as column_name
                                                FROM 
                                                sqlite_master AS m
                                            JOIN 
                                                pragma_table_info(m.name) AS p
                                                where p.pk =1
                                            ORDER BY 
                                                m.name;";
        public SQLiteMetadataProvider(IDatabase database)
        {           
            this.database = database;
        }

        /// <summary>
        /// Columns are attached only to tables already listed, and keys are flagged only on columns
        /// already attached.
        /// </summary>
        private TableMetadata[] GetTableSchema()
        {
            var tables = GetTableMetadata();
            UpdateColumnMetadata(tables);
            UpdatePrimaryKeyColumn(tables);
            return tables.ToArray();
        }
        private  List<TableMetadata> GetTableMetadata()
        {
            // Reads by ordinal in TableSql's select order: name at 1, the null schema at 0 turned
            // into an empty string, and the IS_TABLE flag at 2.
            return database.CreateCommand(TableSql).AsResult(d=> new TableMetadata
            {
                TableName = d.GetString(1),
                Schema = d.IsDBNull(0) ? string.Empty : d.GetString(0),
                IsTable = d.GetInt32(2) == 1
            }).ToList();
            
          
        }

        private  void UpdateColumnMetadata(List<TableMetadata> tables)
        {
            // Only receives TryParse's output; Size comes from a second int.Parse in the
            // initializer.
            var   parsedSize = 0;
            database.CreateCommand(ColumnSql).AsResult(d =>
            {
                string tableName = d.GetString(0);
                // Size stays null when the length is NULL or not an integer, so varchar(max)
                // yields null while varchar(50) yields 50; IsNullable inverts the notnull flag.
                ColumnMetadata column = new ColumnMetadata
                {
                    ColumnName = d.GetString(1),
                    DataType = d.GetString(2),
                    Size = d.IsDBNull(3) == true ? null : !int.TryParse(d.GetString(3), out parsedSize) == true ? null : (int?) int.Parse(d.GetString(3)),
                    OrdinalPosition = d.GetInt32(4),
                    IsNullable = d.GetInt32(5) == 0,
                    IsIdentity = d.GetInt32(6) == 1
                };

                return new { TableName = tableName, Column = column };
            }).GroupBy(c => c.TableName).ToList().ForEach(c=>
            {
                // Matches tables by exact, case-sensitive name. Groups with no matching table are
                // dropped, and a table with no column rows keeps Columns null.
                var table = tables.Where(t => t.TableName == c.Key).FirstOrDefault();
                if (table != null)
                {
                    table.Columns = c.Select(c1=>c1.Column).ToList();
                }
            }); 
        }
        private void UpdatePrimaryKeyColumn(List<TableMetadata> tables)
        {
            // The key rows are fully read into a list before any table is updated.
            database.CreateCommand(PrimaryKeyColumnSql).AsResult(d =>
            {
                return new {TableName = d.GetString(0), ColumnName = d.GetString(1) } ;
            }).ToList().ForEach(c => {
                // A key row whose table or column is not found changes nothing.
                var table = tables.Where(t => t.TableName == c.TableName).FirstOrDefault();
                if (table != null)
                {
                    // Names are compared exactly; both queries upper-case them.
                    var column = table.Columns.Where(c1 => c1.ColumnName == c.ColumnName ).FirstOrDefault();
                    if (column != null)
                    {
                       column.IsPrimaryKeyColumn = true;
                    }
                    
                }
            });
        }
        /// <summary>
        /// Reruns all three queries on each call and returns a new array.
        /// </summary>
        public TableMetadata[] GetAllTables()
        {           
           return   GetTableSchema();
            
        }
    }
}
