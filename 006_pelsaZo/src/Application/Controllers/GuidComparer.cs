/*
 * Compares DataRows by the value of one column, named at construction, wherever an
 * IEqualityComparer<DataRow> is accepted.
 */
using System.Collections.Generic;
using System.Data;
using System;

namespace pelsaZo.Application.Controllers
{
    public class GuidComparer : IEqualityComparer<DataRow>
    {
        private string columnName = string.Empty;
        public GuidComparer(string columnName)
        {
            this.columnName = columnName;
        }
        public bool Equals(DataRow x, DataRow y)
        {
            // A null x is never equal to anything, even a null y.
            return x == null ? false : x[columnName].Compare(y[columnName]);
        }

        public int GetHashCode(DataRow obj)
        {
            return obj[columnName].GetHashCode();
        }
    }

}
