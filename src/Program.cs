/*
 * Starts the Windows Forms app: it stores the current UI culture name in global.SelectLang before
 * global.Initialize runs, then shows Form1 until that form closes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace AutoKittingToolSM4
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            global.SelectLang = CultureInfo.CurrentUICulture.Name;
            global.Initialize();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
