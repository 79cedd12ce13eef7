using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace GuiUtils
{
    public static class ClipboardUtils
    {
        private const int Attempts = 10;
        private const int RetryDelayMs = 100;

        /// <summary>
        /// Puts the data on the clipboard, retrying while another program holds the clipboard open;
        /// false when it stayed busy.
        /// </summary>
        public static bool SetDataObject(object data, bool copy)
        {
            for (int i = 0; i < Attempts; i++)
            {
                try
                {
                    Clipboard.SetDataObject(data, copy);
                    return true;
                }
                catch (COMException)
                {
                    Thread.Sleep(RetryDelayMs);
                }
            }
            return false;
        }
    }
}
