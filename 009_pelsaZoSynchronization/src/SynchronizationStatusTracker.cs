/*
 * Holds the running progress of a sync: the current table position and name, rows handled, total
 * tables, status, message and when the current table started. Callers move to the next table with
 * AdvanceTable and copy this state into SynchronizeEventArgs for begin and end events.
 */
using pelsaZo.Synchronization.Api;
using System;

namespace pelsaZo.Synchronization
{
    public class SynchronizationStatusTracker
    {
        /// <summary>
        /// Starts a new table: clears the row count, raises the position (from 0 to 1 on the first
        /// call) and records the start in local time.
        /// </summary>
        public void AdvanceTable()
        {
            Rows = 0;
            CurrentTable++;
            CurrentStart = DateTime.Now;
        }

        public DateTime CurrentStart { get; set; }

        public int CurrentTable { get; set; }

        public int Rows { get; set; }

        public int TotalTables { get; set; }

        public string CurrentTableName { get; set; }

        public string CurrentMessage { get; set; }

        public SynchronizationStatusTypes CurrentStatus { get; set; }

        public SynchronizeEventArgs GetBeginEventArgs()
        {
            return new SynchronizeEventArgs()
            {
                TotalTables = this.TotalTables,
                TablePosition = this.CurrentTable,
                TableName = this.CurrentTableName,
                Status = this.CurrentStatus,
                Message = this.CurrentMessage,
                StartTime = this.CurrentStart
            };
        }

        /// <summary>
        /// Takes the same snapshot as GetBeginEventArgs, plus Rows and an EndTime of now in local
        /// time, matching CurrentStart.
        /// </summary>
        public SynchronizeEventArgs GetEndEventArgs()
        {
            return new SynchronizeEventArgs()
            {
                TotalTables = this.TotalTables,
                TablePosition = this.CurrentTable,
                TableName = this.CurrentTableName,
                Status = this.CurrentStatus,
                Message = this.CurrentMessage,
                StartTime = this.CurrentStart,
                RowsProcessed = this.Rows,
                EndTime = DateTime.Now
            };
        }
    }
}
