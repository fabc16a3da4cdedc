/*
 * Asks Windows to hold a shutdown or sign-out while a conversion runs, showing the given reason
 * against the main window, and lets it go when the run ends.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using HandyControl.Tools;

namespace Infrastructure.Service
{
    public class BlockProgramShutdownService : IBlockProgramShutdownService
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, string pwszReason);

        [DllImport("user32.dll")]
        private static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

        public void RegisterBlock(string reason)
        {
            ShutdownBlockReasonCreate(WindowHelper.GetHandle(Application.Current.MainWindow), reason);
        }

        public void UnregisterBlock()
        {
            ShutdownBlockReasonDestroy(WindowHelper.GetHandle(Application.Current.MainWindow));
        }
    }
}
