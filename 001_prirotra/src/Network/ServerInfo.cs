namespace prirotra.Network
{
    /// <summary>
    /// Callback with no arguments for server info events.
    /// </summary>
    public delegate void ServerInfoEvent();
}
