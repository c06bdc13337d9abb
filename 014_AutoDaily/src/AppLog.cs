using System;
using log4net.Config;

namespace AutoDaily
{
    public partial class App
    {
        /// <summary>
        /// 最初のログより前に、ログフォルダ (App.config の ${LogFolder}) を設定して log4net を構成する
        /// </summary>
        static App()
        {
            Environment.SetEnvironmentVariable("LogFolder", GlobalParams.LogFolderPath);
            XmlConfigurator.Configure();
        }
    }
}
