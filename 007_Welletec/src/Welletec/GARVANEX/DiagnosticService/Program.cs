using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using NLog;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Started by the service control manager, the program runs as a Windows service; started
    /// from a console (or off Windows), it runs until Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (LogManager.Configuration == null)
                LogManager.Setup().LoadConfiguration(b => b.ForLogger().WriteToConsole());

            if (OperatingSystem.IsWindows() && !Environment.UserInteractive)
            {
                ServiceBase.Run(new DiagnosticWindowsService());
                return 0;
            }

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });

            DiagnosticServiceSystem.Start();
            stop.Wait();
            DiagnosticServiceSystem.Stop();
            return 0;
        }
    }

    public class DiagnosticWindowsService : ServiceBase
    {
        public DiagnosticWindowsService()
        {
            ServiceName = "Welletec.GARVANEX.DiagnosticService";
        }

        protected override void OnStart(string[] args) => DiagnosticServiceSystem.Start();

        protected override void OnStop() => DiagnosticServiceSystem.Stop();
    }
}
