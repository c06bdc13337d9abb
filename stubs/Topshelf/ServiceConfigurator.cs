// Stand-in for Topshelf's service configurator (Topshelf is not served here): how the host
// constructs, starts and stops the service.
using System;

namespace Topshelf.ServiceConfigurators
{
    public class ServiceConfigurator<T> where T : class
    {
        internal Func<string, T> Factory { get; private set; }
        internal Action<T> Start { get; private set; }
        internal Action<T> Stop { get; private set; }

        public void ConstructUsing(Func<string, T> factory) { Factory = factory; }

        public void WhenStarted(Action<T> start) { Start = start; }

        public void WhenStopped(Action<T> stop) { Stop = stop; }
    }
}
