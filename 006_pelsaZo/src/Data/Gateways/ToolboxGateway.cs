/*
 * Reads Broselow color bands by height or weight, the procedure rows for a color, report field
 * metadata, single lookup values from named tables, and the medical report XSL text. Most methods
 * run one command on the injected IDatabase and map rows by column position. The report lookups
 * build their SQL text from the table and column names they are given and bind only the compared
 * value as @VALUE. Those lookups and the XSL read catch every exception and return null, false or
 * an empty string instead, so callers cannot tell a failed query from no data.
 * CloseDatabaseConnection lets a caller close the shared connection once its calls are done.
 */
namespace pelsaZo.Data.Gateways
{
    using System;
    using System.Data;
    using System.Linq;
    using telviRo.Data.Gateways;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;

    internal class ToolboxGateway : IToolboxGateway
    {
        private IDatabase database;
        public ToolboxGateway(IDatabase database)
        {
            this.database = database;
        }

        public BroselowToolModel[] GetAllProcedureSectionData(decimal colorId)
        {
            // ValueUnit is "N/A" only when both value and unit are empty. Otherwise the two are
            // joined with a space, so "5" and "mg" give "5 mg", and "5" with no unit gives "5 ".
            return this.database.CreateCommand(telviRo.Data.Gateways.GatewayQueriesResource.GetAllProcedureSectionData)
                .AddParameter("@COLORID", DbType.Int32, colorId)
                .AsResult(p => new BroselowToolModel()
                {
                    ProcedureId = p.GetValue<string>(0),
                    MedEnergy = p.GetValue<string>(1),
                    SectionId = p.GetValue<decimal>(2),
                    SectionName = p.GetValue<string>(3),
                    ColorId = p.GetValue<decimal>(4),
                    UnitId = p.GetValue<decimal>(5),
                    Name = p.GetValue<string>(6),
                    Value = p.GetValue<string>(7),
                    Unit = p.GetValue<string>(8),
                    ValueUnit = string.IsNullOrEmpty(p.GetValue<string>(7)) && string.IsNullOrEmpty(p.GetValue<string>(8)) ? "N/A" : (p.GetValue<string>(7) + " " + p.GetValue<string>(8))
                }).ToArray();
        }

        public BroselowColorModel GetBroselowColorModel(decimal height, decimal weight)
        {
            // A weight of zero selects the height lookup, and any other weight is used on its own
            // with the height ignored. For example, height 90 with weight 0 looks up by height,
            // while weight 12 looks up by weight.
            if (weight == 0)
            {
                // FirstOrDefault yields null when no color band matches.
                return this.database.CreateCommand(GatewayQueriesResource.GetBroselowColorByHeight)
               .AddParameter("@HEIGHT", DbType.Int32, height)
               .AsResult(p => new BroselowColorModel()
               {
                   Id = p.GetValue<decimal>(0),
                   Name = p.GetValue<string>(1),
                   ColorImage = p.GetValue<byte[]>(2)
               }).FirstOrDefault();
            }
            else
            {
                return this.database.CreateCommand(GatewayQueriesResource.GetBroselowColorByWeight)
                .AddParameter("@WEIGHT", DbType.Int32, weight)
                .AsResult(p => new BroselowColorModel()
                {
                    Id = p.GetValue<decimal>(0),
                    Name = p.GetValue<string>(1),
                    ColorImage = p.GetValue<byte[]>(2)
                }).FirstOrDefault();
            }
        }

        public ReportData[] GetReportData()
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetReportDataQuery)
                 .AsResult(p => new ReportData()
                 {
                     Id = p.GetValue<int>(0),
                     TableName = p.GetValue<string>(1),
                     ColumnName = p.GetValue<string>(2),
                     DataType = p.GetValue<string>(3),
                     CodeTable = p.GetValue<string>(4),
                     CustomWhere = p.GetValue<string>(5),
                     CodeTableDriver = p.GetValue<string>(6),

                 }).ToArray();
        }


        public ReportData GetReportValue(string tableName, string whereField, string nameField, string value)
        {
            // Each "||" in the name expression becomes "+", so FIRST||LAST turns into FIRST+LAST.
            // All three names are then upper-cased before they are placed in the SQL text.
            nameField = nameField.Replace("||", "+");
            var query = "SELECT " + nameField.ToUpper() + " FROM " + tableName.ToUpper() + " WHERE " + whereField.ToUpper() + " = @VALUE";
            try
            {
                // Only the first row's first column is kept. A null value is bound as an empty
                // string, and any failure returns null.
                return this.database.CreateCommand(query)
                    .AddParameter("@VALUE", DbType.String, value ?? string.Empty)
                    .AsResult(p => new ReportData()
                    {
                        Name = p.GetValue<string>(0)

                    }).FirstOrDefault();
            }
            catch
            {
                return null;
            }

        }
        public ReportData GetReportValue(string tableName, string value)
        {

            // This lookup is fixed to the NAME and ID columns of the given table, with the value
            // bound as a string.
            string query = "SELECT NAME FROM " + tableName.ToUpper() + " WHERE ID = @VALUE";
            try
            {
                return this.database.CreateCommand(query)
                    .AddParameter("@VALUE", DbType.String, value ?? string.Empty)
                    .AsResult(p => new ReportData()
                    {
                        Name = p.GetValue<string>(0)

                    }).FirstOrDefault();
            }
            catch
            {
                return null;
            }

        }

        public bool GetReportValueForTypeCWithCustomWhere(string tableName, string whereColumn, string value, string customeWhere, string fieldValue)
        {
            string query = "SELECT * FROM " + tableName.ToUpper() + " WHERE " + whereColumn + " = @VALUE AND " + customeWhere;
            try
            {
                DataTable datatable = this.database.CreateCommand(query)
                    .AddParameter("@VALUE", DbType.String, value ?? string.Empty)
                    .AsDataTable();
                // Returns true as soon as any row's first column, read as text, equals fieldValue.
                // No rows, no match or an exception all give false.
                if (datatable.Rows.Count > 0)
                {
                    //check id data avialbale
                    for (int rowCount = 0; rowCount < datatable.Rows.Count; rowCount++)
                    {
                        if (datatable.Rows[rowCount][0].ToSafeString() == fieldValue)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Closes the connection held by this gateway's database object.
        /// </summary>
        public void CloseDatabaseConnection()
        {
            this.database.CloseConnection();
        }

        /// <summary>
        /// reportxsl
        /// </summary>
        /// <returns></returns>
        public string GetMedicalReportXslData()
        {
            string xslData = "";
            try
            {
                // The empty-string default set above is what callers receive if this query throws.
                xslData = this.database.CreateCommand(telviRo.Data.Gateways.GatewayQueriesResource.GetMedicalReportXslData)
                      .AsScalar<string>();
                return xslData;
            }
            catch
            {
                return xslData;
            }


        }
    }




}
