/*
 * Starts the Windows Forms message loop on the FlashBench window, with visual styles.
 */
using System;
using System.Windows.Forms;

namespace FlashBench
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FlashBench());
        }
    }
}
