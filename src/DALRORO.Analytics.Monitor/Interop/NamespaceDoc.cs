/*
 * Empty holder for the Interop namespace's documentation.
 */
namespace DALRORO.Analytics.Monitor.Interop {
  class NamespaceDoc {
  }
}
