namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Raised when a counter value changes.
    /// </summary>
    /// <param name="count">new count</param>
    public delegate void CounterChangeEvent(int count);
}
