/*
 * Carries one synchronization progress update as settable properties: message, table, status,
 * position among total tables, rows processed, start and end times, and the related manifest.
 */
using pelsaZo.Synchronization.Api;
using pelsaZo.Synchronization.ApiEntities;
using System;

namespace pelsaZo.Synchronization
{
    public class SynchronizeEventArgs : EventArgs
    {
        public String Message { get; set; }
        public String TableName { get; set; }
        public SynchronizationStatusTypes Status { get; set; }
        public Int32 TablePosition { get; set; }
        public Int32 TotalTables { get; set; }
        public Int32 RowsProcessed { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public SynchronizationManifest Manifest { get; set; }
    }
}
