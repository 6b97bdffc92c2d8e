/*
 * Starts the Windows Forms application on a single-threaded apartment thread and runs MainForm
 * until it closes.
 */
using System;
using System.Windows.Forms;

namespace LampreyEelActivator
{

    static class Program
    {

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

}
