/*
 * Declares the Win32 calls for posting a named, registered window message, so separate processes
 * can agree on one message id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorvaTec.Common
{
    class WindowMethods
    {
        public const int HWND_BROADCAST = 0xffff;
        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Registered when the type initializes; the same string yields the same id in every
        /// process.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");
    }
}
