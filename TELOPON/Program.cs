/*
 * Runs a new TeloponForm as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace TELOPON
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new TeloponForm());
        }
    }
}
