using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace pelsaZo.Synchronization
{
    /// <summary>
    /// Results of syncing.
    /// </summary>
    public class Response
    {
        /// <summary>
        /// Rows as JSON objects, one per table row, keyed by column name.
        /// </summary>
        public List<JObject> Rows { get; set; }

    }
}
