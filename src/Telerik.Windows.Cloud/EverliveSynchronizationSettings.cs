namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Settings which are special for WinCore sync
    /// </summary>
    public class EverliveSynchronizationSettings : SynchronizationSettings
    {

    }
}
