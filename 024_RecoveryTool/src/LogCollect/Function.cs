/*
 * Runs a WPF App whose startup window is the log collection MainWindow; Run blocks until the app
 * exits.
 */
using System;

namespace RecoveryTool.LogCollect
{
    internal class Function : IFunction
    {
        public int Execute()
        {
            var app = new App();
            app.StartupUri = new Uri("/LogCollect/MainWindow.xaml", UriKind.Relative);
            app.InitializeComponent();
            app.Run();
            return 0;
        }
    }
}
