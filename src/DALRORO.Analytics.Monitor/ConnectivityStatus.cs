namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Whether the last exchange with the analytics server succeeded.
    /// </summary>
    public enum ConnectivityStatus
    {
        Disconnected,
        Connected
    }
}
