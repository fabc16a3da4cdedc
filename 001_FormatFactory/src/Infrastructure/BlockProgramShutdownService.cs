/*
 * Asks Windows to hold a shutdown or sign-out while a conversion runs, showing the given reason
 * against the main window.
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

        public void RegisterBlock(string reason)
        {
            ShutdownBlockReasonCreate(WindowHelper.GetHandle(Application.Current.MainWindow), reason);
        }
    }
}
