// Stand-in for Topshelf's host configurator (Topshelf is not served here): keeps what the
// console run needs. Start mode, recovery and account only matter when registering with the
// service control manager, which is not available here, so they are accepted and not kept.
using System;
using Topshelf.ServiceConfigurators;

namespace Topshelf.HostConfigurators
{
    public class HostConfigurator
    {
        internal string ServiceName { get; private set; }
        internal string DisplayName { get; private set; }

        /// <summary>
        /// Constructs and starts the service under the given name, and returns its stop.
        /// </summary>
        internal Func<string, Action> StartService { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var s = new ServiceConfigurator<T>();
            configure(s);
            StartService = name =>
            {
                T service = s.Factory(name);
                s.Start(service);
                return () => s.Stop(service);
            };
        }

        public void SetServiceName(string name) { ServiceName = name; }

        public void SetDisplayName(string name) { DisplayName = name; }

        public void SetDescription(string description) { }

        public void StartAutomaticallyDelayed() { }

        public void RunAsLocalSystem() { }

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure)
        {
            configure(new ServiceRecoveryConfigurator());
        }
    }

    public class ServiceRecoveryConfigurator
    {
        public void RestartService(int delayInMinutes) { }
    }
}
