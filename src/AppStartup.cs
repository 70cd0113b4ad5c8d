using System;
using System.Configuration;
using System.Windows.Forms;

static class AppStartup
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        AppConfig.ConnectionString = ConfigurationManager.ConnectionStrings["Program"].ConnectionString;
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm());
    }
}
