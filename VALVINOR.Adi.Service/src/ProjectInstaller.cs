/*
 * Describes how the service is registered: it runs under the LocalSystem account, starts
 * automatically and uses the name BrAdiSvc, which Program relies on. The RunInstaller attribute
 * lets Program's AssemblyInstaller find and run it.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace VALVINOR.Adi.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            serviceInstaller1.Description = "Performs initialization operations for the DALVIRO Automation Device Interface (ADI).";
            serviceInstaller1.DisplayName = "ADI System Service";
            serviceInstaller1.ServiceName = "BrAdiSvc";
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            Installers.AddRange(new Installer[] {
                serviceProcessInstaller1,
                serviceInstaller1});
        }
    }
}
