namespace System
{
    /// <summary>
    /// Event data that carries one value, such as a new network status or the chart to open.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
