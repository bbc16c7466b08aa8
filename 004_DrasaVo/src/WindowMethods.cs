/*
 * Declares the user32 PostMessage and RegisterWindowMessage calls and registers the WM_SHOWME
 * message id once, on first use of the class; processes registering the same string receive the
 * same id, for posting to HWND_BROADCAST.
 */
using System;
using System.Runtime.InteropServices;

namespace DrasaVo
{
    class WindowMethods
    {

        [DllImport("user32")]

        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]

        public static extern int RegisterWindowMessage(string message);



        public static readonly int WM_SHOWME = WindowMethods.RegisterWindowMessage("WM_SHOWME");
        public const int HWND_BROADCAST = 0xffff;
    }
}
