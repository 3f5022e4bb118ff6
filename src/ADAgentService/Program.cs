/*
 * Selects a run mode from the first command-line argument, matched case-insensitively: -i and -u
 * call ServiceSelfInstaller.InstallSelf or UninstallSelf, -t starts an ADAgentSvc in the console,
 * and anything else, including no arguments, passes an ADAgentSvc to ServiceBase.Run.
 */
using System;
using System.Threading;
using System.ServiceProcess;
using TALRORO.Common.Util;

namespace ADAgentService
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0 && string.Compare(args[0], "-i", StringComparison.OrdinalIgnoreCase) == 0)
            {
                ServiceSelfInstaller.InstallSelf();
            }
            else if (args.Length > 0 && string.Compare(args[0], "-u", StringComparison.OrdinalIgnoreCase) == 0)
            {
                ServiceSelfInstaller.UninstallSelf();
            }
            else if (args.Length > 0 && string.Compare(args[0], "-t", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Console.WriteLine("start service in console.");
                ADAgentSvc svc = new ADAgentSvc();
                svc.Start();
                Console.WriteLine("Service Started");
                // The endless sleep keeps the process alive after Start; without it Main would
                // return and the process would exit.
                while (true)
                    System.Threading.Thread.Sleep(1000);
            }
            else
            {
                ServiceBase.Run(new ADAgentSvc());
            }
        }
    }
}
