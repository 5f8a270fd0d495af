/*
 * Sets up visual styles and default text rendering, then runs IM1HarnessForm on an STA thread
 * until the form closes.
 */
using System;
using System.Windows.Forms;

namespace Evmeria.Orpheus.IM1.Harness
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new IM1HarnessForm());
        }
    }
}
