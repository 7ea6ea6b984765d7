using System;

namespace LANNOTRA
{
    // Failures of the controls, for the hosting program: Raised(message, title)
    public static class EventCenter
    {
        public static event Action<string, string> Raised;

        public static void Raise(string message, string title)
        {
            // With no listener, Raise does nothing.
            Raised?.Invoke(message, title);
        }
    }
}
