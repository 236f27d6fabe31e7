using System;
using Newtonsoft.Json;

namespace pelsaZo.RESTService.ResponseObjects
{
    /// <summary>
    /// Represents an executed SQL Script version change
    /// </summary>
    public class SqlScriptRow
    {
        /// <summary>
        /// SQL Script version
        /// </summary>
        [JsonProperty("version")]
        public long Version { get; set; }

        /// <summary>
        /// Minor version of the SQL Script
        /// </summary>
        [JsonProperty("minor")]
        public long Minor { get; set; }

        /// <summary>
        /// Sub of the sql script 
        /// </summary>
        [JsonProperty("sub")]
        public long Sub { get; set; }

        /// <summary>
        /// SQL Script DDL text
        /// </summary>
        [JsonProperty("DDL")]
        public string Ddl { get; set; }

        /// <summary>
        /// Time and date the SQL Script was executed
        /// </summary>
        [JsonProperty("date_added")]
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// associated MDT ID
        /// </summary>
        [JsonProperty("mdt_id")]
        public long? MdtId { get; set; }

        /// <summary>
        /// Min version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("min_base_major")]
        public long MinBaseMajor { get; set; }

        /// <summary>
        /// Min version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("min_base_minor")]
        public long MinBaseMinor { get; set; }

        /// <summary>
        /// Min version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("min_base_build")]
        public long MinBaseBuild { get; set; }

        /// <summary>
        /// Max version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("max_base_major")]
        public long MaxBaseMajor { get; set; }

        /// <summary>
        /// Max Version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("max_base_minor")]
        public long maxBaseMinor { get; set; }

        /// <summary>
        /// Max Version of evteZa that supports this minor change
        /// </summary>
        [JsonProperty("max_base_build")]
        public long MaxBaseBuild { get; set; }

        /// <summary>
        /// Row ID
        /// </summary>
        [JsonProperty("id")]
        public long ID { get; set; }
    }
}
