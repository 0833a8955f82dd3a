/// <summary>
/// The Monitor SDK helps you collect metrics from your application.
/// </summary>
namespace DALRORO.Analytics.Monitor {
    /// <summary>
    /// Placeholder that carries the namespace summary for documentation generation.
    /// </summary>
    class NamespaceDoc {
    }
}
