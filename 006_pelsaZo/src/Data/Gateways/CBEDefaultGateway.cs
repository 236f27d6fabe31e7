/*
 * Looks up CB default pages and their entries. A page's display name is resolved to its id, the
 * entries for a category id are listed, and an id is mapped back to its name. A role list is also
 * read without any parameters. Each method runs one query from GatewayQueriesResource inside a
 * Tracer scope. GetSelectedPageId returns a decimal while the other lookups take an int, so
 * callers convert between the two when chaining them.
 */
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using telviRo.Data.Gateways;
using System;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    internal class CBEDefaultGateway : ICBDefaultGateway
    {
        private IDatabase database;

        #region CONSTRUCTORS/DESTRUCTORS
        public CBEDefaultGateway(IDatabase database)
        {
            this.database = database;
        }
        #endregion  // CONSTRUCTORS/DESTRUCTORS


        #region PUBLICMETHODS
        #region GetSelectedPageId
        public decimal GetSelectedPageId(string pageDisplayName)
        {
            // Returns the first column of the first row as a decimal, found by matching the page's
            // display name.
            using (new Tracer("CBEDefaultGateway-GetSelectedPageID"))
            {
                return
                   database.CreateCommand(GatewayQueriesResource.GetSelectedPageID)
                   .AddParameter("@NAME", DbType.String, pageDisplayName)
                   .AsScalar<decimal>();

            }
        }
        #endregion
        #region GetValuesForSelectedId
        public CBDefault[] GetValuesForSelectedId(int strSelectedPageId)
        {
            // The id is bound as @CBECATEGORY even though the parameter is named
            // strSelectedPageId. Each row fills only ListBoxText (column 0) and Added_DT (column
            // 1).
            using (new Tracer("CBEDefaultGateway-GetValuesForSelectedID"))
            {
                return
                       database.CreateCommand(GatewayQueriesResource.GetSelectedIDDetails)
                       .AddParameter("@CBECATEGORY", DbType.Int32, strSelectedPageId)
                       .AsResult(p => new CBDefault
                       {
                           ListBoxText = p.GetValue<string>(0),
                           Added_DT = p.GetValue<DateTime>(1)
                       }).ToArray();
            }
        }
        #endregion
        #region GetPreviousSelectedPageName
        public string GetPreviousSelectedPageName(int selectedPageId)
        {
            // Does the reverse of GetSelectedPageId: it takes an id and returns a single name as a
            // scalar.
            using (new Tracer("CBEDefaultGateway-GetPreviousSelectedPageName"))
            {
                return
                       database.CreateCommand(GatewayQueriesResource.GetSelectedName)
                       .AddParameter("@ID", DbType.Int32, selectedPageId)
                       .AsScalar<string>();
            }
        }
        #endregion
        #region GetCBDefaultRole
        public CBDefault[] GetCBDefaultRole()
        {
            using (new Tracer("CBEDefaultGateway-GetCBEDefaultRole"))
            {
                // Runs with no parameters. Id and Category are kept as untyped objects taken from
                // columns 1 and 2, next to the text in column 0.
                return
                       database.CreateCommand(GatewayQueriesResource.CBEDefaultRole)
                       .AsResult(p => new CBDefault
                       {

                           ListBoxText = p.GetValue<string>(0),
                           Id = p.GetValue<object>(1),
                           Category = p.GetValue<object>(2)
                       }).ToArray();
            }
        }
        #endregion

        #endregion
    }
}
