using Newtonsoft.Json;

namespace pelsaZo.RESTService.ResponseObjects
{
    /// <summary>
    /// Represents current version information of the database schema
    /// </summary>
    public class SchemaRow
    {
        /// <summary>
        /// ID of the SQL script that is associated with this version
        /// </summary>
        [JsonProperty("scriptId")]
        public long ScriptId { get; set; }

        /// <summary>
        /// ID of the sub that is associated with this version
        /// </summary>
        [JsonProperty("subId")]
        public long SubId { get; set; }

        /// <summary>
        /// Version of the database schema
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
