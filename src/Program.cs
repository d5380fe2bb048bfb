/*
 * Runs frmMain's message loop on an STA thread to start the application.
 */
using System;
using System.Windows.Forms;
namespace DranoRel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
