using System;
using System.Windows.Forms;

namespace PasswordManagementSystem
{
    static class Program
    {
        //The main entry point for the application, which starts at the login form
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormLogin());
        }
    }
}
