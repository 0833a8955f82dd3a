// Stand-in for the phone platform's System.Windows.Deployment. There is no UI thread here, so Current.Dispatcher is
// the dispatcher of the calling thread (WindowsBase): CheckAccess() holds and work runs where it is raised.
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class Deployment
    {
        private static readonly Deployment current = new Deployment();

        private Deployment()
        {
        }

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.CurrentDispatcher; }
        }
    }
}
