/*
 * Starts the Windows Forms application: enables visual styles, creates MainForm with the
 * command-line arguments and runs its message loop until it closes; any exception that escapes is
 * reported through MainForm.OnError with false as its second argument.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Класс запуска программы.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Точка входа.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Application.Run(new MainForm(args));
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, false);
            }
        }
    }
}
