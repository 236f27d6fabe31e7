/*
 * Exposes each TableRow property name as a dynamic property reading and writing row[p], without
 * AddTableProperty's type filter or validation.
 */
using pelsaZo.Data.Repositories;
using System;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Framework.Dynamic.Models
{
    public class TableDynamicModel : DynamicModelBase
    {
        public TableDynamicModel(TableRow row)
        {
            row.PropertyNames.ForEach(p => this.Property(p, row.Type(p), () => row[p], v => row[p] = v));
        }
    }
}
