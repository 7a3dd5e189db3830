/*
 * Runs the Windows Forms message loop on an STA thread with Form4 as the main window, so closing
 * Form4 ends the program.
 */
using System;
using System.Windows.Forms;

namespace FavoriteLinkChecker
{
    /// <summary>
    /// アプリケーションのエントリポイントです。選択画面(Form4)から各画面を開きます。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form4());
        }
    }
}
