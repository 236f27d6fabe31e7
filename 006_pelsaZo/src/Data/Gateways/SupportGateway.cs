/*
 * Prepares a support ticket by first reading a service id from the Services table. When that id is
 * nonzero, it lays out the user, the support request, the operating system and the assembly
 * version as one row of a DataTable. GetServiceId runs its scalar query each time it is read, so
 * the value is fetched fresh rather than cached.
 */
namespace pelsaZo.Data.Gateways
{
    using pelsaZo.Application;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;
    using System;
    using System.Data;

    internal class SupportGateway : ISupportGateway
    {
        /// <summary>
        /// The query has no WHERE clause. The line breaks and spaces inside the string are only
        /// layout.
        /// </summary>
        private const string GetServiceIdQuery = "Select \r\n                                                Service_id \r\n                                          FROM \r\n                                                Services";
        private IDatabase dataBase;

        public SupportGateway(IDatabase dataBase)
        {
            this.dataBase = dataBase;
        }

        public bool SaveSupportTicket(User user, Support support)
        {


            using (new Tracer("SupportGateway-SaveSupportTicket"))
            {
                DataTable dataTable = new DataTable();
                decimal serviceId = this.GetServiceId;

                // A zero service id ends the method early with false, before any row is built.
                if (serviceId == 0)
                {
                    return false;
                }

                // Joins the OS name and version with a spaced dash, so a name X and a version 10
                // give "X - 10".
                string oS = string.Format("{0} - {1}", OSVersion.GetOSName, OSVersion.GetOSVersion);

                dataTable.Columns.AddRange(new DataColumn[] { new DataColumn("requester_id", typeof(int)),
                    new DataColumn("define_id", typeof(int)),
                    new DataColumn("define_level",typeof(string)),
                    new DataColumn("dt_requested",typeof(DateTime)),
                    new DataColumn("question",typeof(string)),
                    new DataColumn("email",typeof(string)),
                    new DataColumn("contact_method",typeof(int)),
                    new DataColumn("phone_number",typeof(string)),
                    new DataColumn("os", typeof(string)),
                    new DataColumn("MOBILEVER", typeof(string))
                 });
                // Values are positional and must follow the column order above: user id, service
                // id, define level, request time, question, email, contact option id, phone, OS
                // text, then the executing assembly's version.
                dataTable.Rows.Add(user.UserId,
                    serviceId,
                    ColumnStringDeclarations.S,
                     DateTime.Now,
                     support.QuestionOrProblem,
                     support.EmailAddress,
                     support.ContactOption.Id,
                     support.PhoneNumber,
                     oS,
                     System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                    );

                return true;

            }
        }

        public decimal GetServiceId
        {
            get
            {
                using (new Tracer("SupportGateway-GetServiceId"))
                {
                    return this.dataBase.CreateCommand(GetServiceIdQuery).AsScalar<decimal>();
                }
            }
        }
    }
}
