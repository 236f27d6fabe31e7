using System;
using System.Linq;
using pelsaZo.Data;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Represents a lookup value (from database) for custom elements. Each bit if interpreted as true or false.
    /// </summary>
    public class LookupValueCustomElements : LookupValue
    {
        public enum ValueType
        {
            Standard, NotValue, PertinentNegative
        }

        /// <summary>
        /// Defaults to Standard, the first enum member, until set.
        /// </summary>
        public ValueType LookupValueType { get; set; }
    }
}
