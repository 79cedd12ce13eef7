using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Welletec.AU.ProductManager
{
    /// <summary>
    /// Follows the Application log and refreshes the product list when Windows Installer reports
    /// a finished installation, removal or change made outside this plug-in.
    /// </summary>
    class EventSupervisor : IDisposable
    {
        public ProductManagerControl ParentControl;
        EventLog log;
        List<long> finishEventId = new List<long>() { 1033, 1034, 1035, 11707, 11724, 11728 };

        public EventSupervisor()
        {
            log = new EventLog("Application");
            log.EntryWritten += new EntryWrittenEventHandler(log_EntryWritten);
            log.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            if (log != null)
            {
                log.EntryWritten -= new EntryWrittenEventHandler(log_EntryWritten);
                log.Dispose();
                log = null;
            }
        }

        private void log_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (e.Entry.Source.Equals("MsiInstaller") && finishEventId.Contains(e.Entry.InstanceId) && ParentControl != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => ParentControl.UpdateCollection()));
            }
        }
    }
}
