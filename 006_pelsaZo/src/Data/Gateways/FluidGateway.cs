/*
 * Reads the visible fluids for one facility id from TB_FLUIDS, split by the INTAKE_OUTPUT flag:
 * value 1 gives the intake list and value 2 the output list. Each method builds a parameterized
 * command on the injected database inside a tracer scope, maps each row by column position into a
 * Fluid and returns an array.
 */
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;
using pelsaZo.Framework;

namespace pelsaZo.Data.Gateways
{
    public class FluidGateway : IFluidGateway
    {
        private readonly IDatabase database;

        internal FluidGateway(IDatabase database)
        {
            this.database = database;
        }

        public IEnumerable<Fluid> GetFluidsOutputCollection(decimal? cmdfacId)
        {
            using (var tracer = new Tracer("FluidGateway-GetFluidsOutputCollection"))
            {
                // Ordinals 0, 1 and 2 must match the selected ID, NAME, UNIT order; rows with a
                // NULL HIDDEN are also dropped, since NULL <> 1 is not true in SQL.
                return database.CreateCommand("SELECT ID,NAME,UNIT FROM TB_FLUIDS WHERE HIDDEN <> 1 and CMDFAC_ID = @CMDFACID and INTAKE_OUTPUT = 2")
                    .AddParameter("@CMDFACID", DbType.Int32, cmdfacId)
                    .AsResult(p => new Fluid
                    {
                        Id = p.GetValue<decimal>(0),
                        Name = p.GetValue<string>(1),
                        Unit = p.GetValue<string>(2),
                        
                    }).ToArray();
            }
        }


        public IEnumerable<Fluid> GetFluidsIntakeCollection(decimal? cmdfacId)
        {
            using (var tracer = new Tracer("FluidGateway-GetFluidsIntakeCollection"))
            {
                // Same query as the output list except INTAKE_OUTPUT = 1; ToArray reads every row
                // before the using block disposes the tracer.
                return database.CreateCommand("SELECT ID,NAME,UNIT FROM TB_FLUIDS WHERE HIDDEN <> 1 and CMDFAC_ID = @CMDFACID and INTAKE_OUTPUT = 1")
                    .AddParameter("@CMDFACID", DbType.Int32, cmdfacId)
                    .AsResult(p => new Fluid
                    {
                        Id = p.GetValue<decimal>(0),
                        Name = p.GetValue<string>(1),
                        Unit = p.GetValue<string>(2),

                    }).ToArray();
            }
        }
    }
}
