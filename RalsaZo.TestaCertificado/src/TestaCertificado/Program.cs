/*
 * Runs MainForm as the main window, on a single-threaded apartment thread, until it closes.
 */
using System;
using System.Windows.Forms;

namespace RalsaZo.TestaCertificado
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm());
        }
    }
}
