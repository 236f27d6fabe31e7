namespace pelsaZo.Framework.Services.Interfaces
{
    /// <summary>
    /// A single current state; being connected to EvteZa is a different value from plain network.
    /// </summary>
    public enum NetworkStatus
    {
        ConnectedToNetwork,
        ConnectedToEvteZa,
	Disconnected
    }
}
