/*
 * Sets up and runs the program as a Windows service through Topshelf. The static constructor fixes
 * the settings folder and publishes the log folder before Main. Main then configures the hosted
 * Service with delayed automatic start, restart on failure and the LocalSystem account, and names
 * it from the assembly title.
 */
using System;
using System.ServiceProcess;
using System.Reflection;
using Topshelf;
using Topshelf.Log4Net;
using Topshelf.HostConfigurators;
using Topshelf.Runtime;
using Topshelf.ServiceConfigurators;
using Gardalix.ADService;
using NorlaDor;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Gardalix.ADService
{
    class Program
    {
        // UseLog4Net reads the log folder from the LogFolder environment variable, so the
        // settings folder (LocalSystem's LocalAppData\Gardalix\PasoLog\) is set before Main.
        static Program()
        {
            // The trailing backslash is required because GlobalParams appends Logs\ and file names
            // without a separator.
            GlobalParams.LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Gardalix\PasoLog\";
            // Reading LogFolderPath also creates the settings and Logs folders if they do not
            // exist.
            Environment.SetEnvironmentVariable("LogFolder", GlobalParams.LogFolderPath);
        }

        static void Main(string[] args)
        {
            // The assembly must carry an AssemblyTitle attribute, because its Title is read
            // without a null check for the description, display name and service name.
            System.Reflection.AssemblyTitleAttribute clsAsmTtl = (System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
            HostFactory.Run(x =>
            {
                x.UseLog4Net();

                x.Service<Service>(s =>
                {
                    // Topshelf builds the Service here and calls its Start and Stop when the host
                    // starts or stops.
                    s.ConstructUsing(name => new Service(name));
                    s.WhenStarted(tc => tc.Start());
                    s.WhenStopped(tc => tc.Stop());
                });

                x.StartAutomaticallyDelayed();
                x.EnableServiceRecovery(rc =>
                {
                    rc.RestartService(1); //restart the service after 1 minute
                });
                
                x.RunAsLocalSystem();

                x.SetDescription($@"This is {clsAsmTtl.Title}");
                x.SetDisplayName(clsAsmTtl.Title);
                x.SetServiceName(clsAsmTtl.Title);
            });
        }
    }
}
