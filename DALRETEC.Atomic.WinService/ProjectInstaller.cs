/*
 * Installs the service under the NetworkService account with delayed automatic start, using a name
 * that matches AtomicWindowService's ServiceName. RunInstaller lets installutil find this class.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DALRETEC.Atomic.WinService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller process;
        private ServiceInstaller service;

        public ProjectInstaller()
        {
            process = new ServiceProcessInstaller();
            process.Account = ServiceAccount.NetworkService;
            service = new ServiceInstaller();
            service.ServiceName = "HeadEndAtomicWindowsService"; //must match exactly the name of the service
            service.DisplayName = "HeadEndAtomicWindowsService"; //must match exactly the name of the service
            service.Description = "Northwind HeadEnd Service"; //description
            service.StartType = ServiceStartMode.Automatic;
            // Delayed start runs the service shortly after the other automatic services rather
            // than during boot itself.
            service.DelayedAutoStart = true;
            Installers.Add(process);
            Installers.Add(service);
        }
    }
}
