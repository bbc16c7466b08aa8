/*
 * Reports the primary screen's size and works out which edge its taskbar occupies by comparing the
 * screen's full bounds with its working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorvaTec.Common
{
    public class DisplayHelper
    {
        public enum TaskBarLocation { TOP, BOTTOM, LEFT, RIGHT }

        public Tuple<int, int> GetMainScreenResolution()
        {
            // Bounds covers the whole screen, taskbar included, so the taskbar does not reduce the
            // size returned.
            return Tuple.Create(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
        }

        /// <summary>
        /// The side where the working area leaves part of the screen's bounds free; BOTTOM when
        /// none does.
        /// </summary>
        public TaskBarLocation GetTaskBarLocation()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Rectangle working = Screen.PrimaryScreen.WorkingArea;
            // The first shrunken edge wins; for example, bounds 0..1080 tall with the working area
            // starting at 40 gives TOP.
            if (working.Top > bounds.Top)
                return TaskBarLocation.TOP;
            if (working.Left > bounds.Left)
                return TaskBarLocation.LEFT;
            if (working.Right < bounds.Right)
                return TaskBarLocation.RIGHT;
            return TaskBarLocation.BOTTOM;
        }
    }
}
