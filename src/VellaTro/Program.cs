/*
 * Runs a MainForm, built from the command-line arguments, on the Windows Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace VellaTro
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm(args));
        }
    }
}
