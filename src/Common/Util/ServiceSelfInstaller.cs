/*
 * Installs, removes and controls Windows services with .NET Framework's installer classes and the
 * service manager: the service installs itself from its own assembly (its ProjectInstaller), the
 * desktop app's setup installs the service assembly that lies beside it.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace TALRORO.Common.Util
{
    public static class ServiceSelfInstaller
    {
        private static readonly TimeSpan waitTime = TimeSpan.FromSeconds(30);

        public static void InstallSelf()
        {
            ManagedInstallerClass.InstallHelper(new[] { Assembly.GetEntryAssembly().Location });
        }

        public static void UninstallSelf()
        {
            ManagedInstallerClass.InstallHelper(new[] { "/u", Assembly.GetEntryAssembly().Location });
        }

        public static bool ServiceExists(string serviceName)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
        }

        public static bool IsRunning(string serviceName)
        {
            using (ServiceController controller = new ServiceController(serviceName))
            {
                return controller.Status == ServiceControllerStatus.Running;
            }
        }

        public static bool RestartService(string serviceName)
        {
            if (!StopService(serviceName))
            {
                return false;
            }
            try
            {
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, waitTime);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
                return false;
            }
        }

        public static bool StopService(string serviceName)
        {
            try
            {
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, waitTime);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
                return false;
            }
        }
    }

    public static class InstallHelper
    {
        public static void KillProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName).Where(p => p.Id != Process.GetCurrentProcess().Id))
            {
                process.Kill();
            }
        }

        /// <summary>
        /// Installs the service from projectName.exe beside this assembly, removing an existing
        /// one first and starting it afterwards when asked to.
        /// </summary>
        public static void InstallAssemblyService(string serviceName, string projectName, bool isReinstall, bool isStart)
        {
            if (isReinstall && ServiceSelfInstaller.ServiceExists(serviceName))
            {
                UninstallAssemblyService(serviceName, projectName);
            }
            ManagedInstallerClass.InstallHelper(new[] { GetServicePath(projectName) });
            if (isStart)
            {
                ServiceSelfInstaller.RestartService(serviceName);
            }
        }

        public static void UninstallAssemblyService(string serviceName, string projectName)
        {
            if (ServiceSelfInstaller.ServiceExists(serviceName))
            {
                ServiceSelfInstaller.StopService(serviceName);
                ManagedInstallerClass.InstallHelper(new[] { "/u", GetServicePath(projectName) });
            }
        }

        private static string GetServicePath(string projectName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), projectName + ".exe");
        }
    }
}
