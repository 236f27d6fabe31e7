/*
 * Pairs a table name with its last Since time and an int export type, neither nullable.
 */
using System;

namespace pelsaZo.Synchronization.ApiEntities
{
    public class SynchronizationTableSince
    {
        public string Name { get; set; }
        public DateTime Since { get; set; }
        public int ExportType { get; set; }
    }
}
