using System;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Argument checks that hand the checked value back, so fields can be set in one line.
    /// </summary>
    internal static class Guard
    {
        internal static T IsNotNull<T>(T value, string name) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            return value;
        }
    }
}
