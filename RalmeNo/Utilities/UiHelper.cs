using System;
using System.Runtime.InteropServices;

namespace RalmeNo.Utilities
{
    /// <summary>
    /// Writes to the host's main window.
    /// </summary>
    public static class UiHelper
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hWnd, string text);

        /// <summary>
        /// Shows the text in the status bar of the given main window; nothing happens without a
        /// window or a status bar.
        /// </summary>
        public static void SetStatusText(IntPtr mainWindow, string text)
        {
            if (mainWindow == IntPtr.Zero)
                return;
            IntPtr statusBar = FindWindowEx(mainWindow, IntPtr.Zero, "msctls_statusbar32", null);
            if (statusBar != IntPtr.Zero)
                SetWindowText(statusBar, text);
        }
    }
}
