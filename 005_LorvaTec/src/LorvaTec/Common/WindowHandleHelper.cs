using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace LorvaTec.Common
{
    class WindowHandleHelper
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32", EntryPoint = "EnumWindows")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, IntPtr lParam);

        [DllImport("user32", EntryPoint = "GetWindowText")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32", EntryPoint = "GetWindowTextLength")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "IsWindowVisible")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// The visible top-level windows whose title contains text, handle to title.
        /// </summary>
        public static Dictionary<IntPtr, string> GetOpenWindowHandleDictionary(string text)
        {
            Dictionary<IntPtr, string> windows = new Dictionary<IntPtr, string>();
            EnumWindows((hWnd, lParam) =>
            {
                // Windows with no title are skipped.
                int length = GetWindowTextLength(hWnd);
                if (length > 0 && IsWindowVisible(hWnd))
                {
                    // GetWindowText counts the terminating null in its size, so without the +1 the
                    // last character would be cut.
                    StringBuilder title = new StringBuilder(length + 1);
                    GetWindowText(hWnd, title, title.Capacity);
                    // The match is case-sensitive, and an empty text matches every visible titled
                    // window.
                    if (title.ToString().Contains(text))
                        windows[hWnd] = title.ToString();
                }
                // Returning true keeps EnumWindows going through all windows.
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// Left, top, width and height of the window on the screen.
        /// </summary>
        public static Tuple<int, int, int, int> GetWindowRectEx(IntPtr handle)
        {
            RECT rect;
            GetWindowRect(handle, out rect);
            // Screen coordinates. Left 100 and Right 900 give a width of 800.
            return Tuple.Create(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
        }

        public static Bitmap ScreenCaptureBitmap(Tuple<int, int, int, int> rect)
        {
            // A zero or negative size, as a minimized window may give, makes Bitmap throw
            // ArgumentException. The caller owns the bitmap and disposes it.
            Bitmap bitmap = new Bitmap(rect.Item3, rect.Item4);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(rect.Item1, rect.Item2, 0, 0, bitmap.Size);
            }
            return bitmap;
        }
    }
}
