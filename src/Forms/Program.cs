/*
 * Starts the Windows Forms application with visual styles on and runs the main window on the STA
 * thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace Ralsavel.eDeklaracje.Forms
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OknoGlowne());
        }
    }
}
