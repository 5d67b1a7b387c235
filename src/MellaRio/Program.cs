/*
 * Shows the login dialog modally and returns without opening anything unless it closes with OK;
 * after that it builds the shared monitor data, then the main form, and runs the message loop on
 * it.
 */
using System;
using System.Windows.Forms;
using UnitedUI;

namespace MellaRio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Define.FrmLogin = new FormLogin();
            if (Define.FrmLogin.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // MonitorData's log headers depend on the role
            Define.MonData = new MonitorData();
            Define.FrmMain = new FormMain();
            Application.Run(Define.FrmMain);
        }
    }
}
