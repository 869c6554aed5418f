// Plain stand-in for the basket service program that 019's basket monitor (BasketMonitorViewModel) installs from the
// program's folder and then starts and stops as the Windows service taltevan.Stock.PBoxService: its installer
// registers it under that name, and the service does no work of its own; it runs until it is stopped.
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace taltevan.Stock.PBoxService
{
    public class PBoxService : ServiceBase
    {
        public const string Name = "taltevan.Stock.PBoxService";

        public PBoxService()
        {
            ServiceName = Name;
        }

        private static void Main()
        {
            Run(new PBoxService());
        }
    }

    /// <summary>What AssemblyInstaller.Install runs: the service, under its name, started by hand.</summary>
    [RunInstaller(true)]
    public class PBoxServiceInstaller : Installer
    {
        public PBoxServiceInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = PBoxService.Name, StartType = ServiceStartMode.Manual });
        }
    }
}
