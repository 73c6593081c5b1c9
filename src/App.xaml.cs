using System.Windows;

namespace paravili.Ui
{
    /// <summary>
    /// Opens the viewer with the configuration file and profile id from the command line,
    /// Algorithm.xaml and Model when they are not given.
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            var configurationFile = e.Args.Length > 0 ? e.Args[0] : "Algorithm.xaml";
            var profileId = e.Args.Length > 1 ? e.Args[1] : "Model";
            new AlgorithmViewer(configurationFile, profileId).Show();
        }
    }
}
