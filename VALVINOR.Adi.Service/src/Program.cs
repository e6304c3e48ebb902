/*
 * Entry point that either runs the process as the Windows service or, given one command-line
 * switch, installs and starts the service or stops and removes it. Installation uses an
 * AssemblyInstaller over this assembly, which runs the installers that the assembly declares.
 * Every step first checks IsInstalled, so repeating a command skips the steps already done.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Globalization;
using System.Reflection;
using System.ServiceProcess;

namespace VALVINOR.Adi.Service
{
    static class Program
    {
        /// <summary>
        /// Must match the ServiceName set in ProjectInstaller, because start, stop and the
        /// installed check all look the service up by this name.
        /// </summary>
        private const string serviceName = "BrAdiSvc";
        /// <summary>
        /// The main entry point for the administrator application.
        /// </summary>
        static void Main(string[] args)
        {
            // With no arguments the process runs as the service, and ServiceBase.Run blocks until
            // the service stops.
            if (args.Length == 0)
            {
                // No options -> Run as Service
                ServiceBase[] serviceToRun = new ServiceBase[]
                {
                    new BrAdiSvc()
                };
                ServiceBase.Run(serviceToRun);
                return;
            }

            // Admin application options
            if (args.Length == 1)
            {
                // The switch is lowercased before matching, so "-Install" also works. Two or more
                // arguments match neither branch, and the method returns without doing anything.
                switch (args[0].ToLower(CultureInfo.CurrentCulture))
                {
                    // Install comes before start because StartService does nothing when the
                    // service is not installed.
                    case "-install":
                        InstallService();
                        StartService();
                        break;
                    // Stop comes before uninstall so the service is no longer running when it is
                    // removed.
                    case "-remove":
                        StopService();
                        UninstallService();
                        break;
                    default:
                        throw new ArgumentException("Invalid parameter", nameof(args));
                }
            }
        }

        private static void InstallService()
        {
            if (IsInstalled())
            {
                return;
            }

            try
            {
                using (var installer = GetInstaller())
                {
                    IDictionary state = new Hashtable();
                    // Install and Commit share one state dictionary, which Rollback needs in order
                    // to undo a partial install.
                    try
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    catch
                    {
                        // A failure during rollback is swallowed, so the exception rethrown is the
                        // original one from the install.
                        try
                        {
                            installer.Rollback(state);
                        }
                        catch
                        {
                            // Ignore
                        }
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void UninstallService()
        {
            if (!IsInstalled())
            {
                return;
            }

            try
            {
                using (var installer = GetInstaller())
                {
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Uninstall(state);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void StartService()
        {
            if (!IsInstalled())
            {
                return;
            }
            using (var service = new ServiceController(serviceName))
            {
                try
                {
                    // Start is requested only when the service is not already running. The wait
                    // allows up to 10 seconds and throws on timeout rather than returning
                    // silently.
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        private static void StopService()
        {
            if (!IsInstalled())
            {
                return;
            }
            using (var service = new ServiceController(serviceName))
            {
                try
                {
                    // Stop is requested only when the service is not already stopped, again
                    // waiting at most 10 seconds.
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        private static bool IsInstalled()
        {
            // Reading Status throws when no service with this name exists, and any exception here
            // is taken to mean not installed.
            using (ServiceController controller = new ServiceController(serviceName))
            {
                try
                {
                    ServiceControllerStatus status = controller.Status;
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        private static AssemblyInstaller GetInstaller()
        {
            // The installer covers this assembly, so it runs the installer classes marked with
            // RunInstaller, such as ProjectInstaller.
            AssemblyInstaller installer = new AssemblyInstaller(typeof(Program).Assembly, null)
            {
                UseNewContext = true
            };
            return installer;
        }
    }
}
