namespace pelsaZo.Presentation.Resources
{
    /// <summary>
    /// Titles of the dialogs the App shows for the messages of the notification hub.
    /// </summary>
    public static class StringTable
    {
        public const string ApplicationShutDown = "Application Shutdown";
        public const string AssignedRoom = "Room Assigned";
        public const string ChartClose = "Close Charts";
        public const string ReassignedRoom = "Room Reassigned";
    }
}
