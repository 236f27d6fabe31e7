/*
 * Tracks progress as CurrentTable of TotalTables and builds begin-event arguments from a message.
 */
namespace pelsaZo.Synchronization
{
    public interface ISynchronizationStatus
    { 
        void AdvancePosition();

        int CurrentTable { get; set; }

        int TotalTables { get; set; }

        SynchronizeEventArgs GetBeginEventArgs(string message);
    }
}
