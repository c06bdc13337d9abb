// Stand-in for Topshelf.Log4Net (not served here): log4net configured from the program's
// config file.
using log4net.Config;
using Topshelf.HostConfigurators;

namespace Topshelf.Log4Net
{
    public static class Log4NetConfiguratorExtensions
    {
        public static void UseLog4Net(this HostConfigurator host)
        {
            XmlConfigurator.Configure();
        }
    }
}
