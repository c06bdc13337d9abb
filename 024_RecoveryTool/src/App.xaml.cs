/*
 * Entry point of the recovery tool. It sets up log4net, lets only one instance run through a named
 * global mutex, and starts either log collection or update check, chosen by the first command-line
 * argument. A second instance logs an error and exits with exit code 2. An exception from the
 * chosen function is logged as fatal, and for log collection the user also sees an error dialog.
 * RecoveryToolException adds only the standard exception constructors.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;

using log4net;
using Ionic.Zip;

using RecoveryTool.Utilities;

namespace RecoveryTool
{
    [Serializable()]
    public class RecoveryToolException : Exception
    {
        public RecoveryToolException() : base() { }
        public RecoveryToolException(string message) : base(message) { }
        public RecoveryToolException(string message, Exception innerException) : base(message, innerException) { }
        protected RecoveryToolException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// log出力先folder環境変数定義
        /// </summary>
        static App()
        {
            // The static constructor runs before Main, so LogFolder is already set when log4net is
            // configured there.
            Environment.SetEnvironmentVariable("LogFolder", Constants.Application.recoveryToolLogFolderPath);
        }

        /// <summary>
        /// [Entry point]起動
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        public static void Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure();
            var logger = LogManager.GetLogger(Constants.Log.recoveryLogger);

            Environment.ExitCode = 0;
            bool isMutexExist;
            // The out value is true only when this call created the mutex and so owns it. The
            // Global\ prefix makes the name shared across sessions, so an instance in another
            // session also blocks this one.
            var mtx = new Mutex(true, "Global\\{3b6fa804-0202-47c5-86e2-105802a92ab8}", out isMutexExist);
            if (isMutexExist)
            {
                try
                {
                    // With no arguments nothing runs, and the exit code stays 0.
                    if (args.Length == 0)
                    {
                        logger.Fatal("The option to start the recovery tool is not specified");
                        return;
                    }

                    IFunction function = null;

                    // Only args[0] is read. An unrecognised value leaves function null, so only
                    // the fatal log line is written.
                    switch (Constants.Application.ValueOfArguments(args[0]))
                    {
                        case Constants.Application.Arguments.LogCollect:
                            function = new LogCollect.Function();
                            logger.Info("Log collection function started");
                            break;
                        case Constants.Application.Arguments.UpdateCheck:
                            function = new UpdateCheck.Function();
                            logger.Info("Update check function started");
                            break;
                        default:
                            logger.Fatal("The option to start the recovery tool was not applicable");
                            break;
                    }
                    if (function != null)
                    {
                        function.Execute();
                        logger.Info("function completed");
                    }
                    return;
                }
                catch (Exception ex)
                {
                    logger.Fatal(ex.ToString());

                    // args[0] exists here, because the empty case returns before anything in the
                    // try can throw. The dialog appears only when args[0] selects log collection.
                    if (Constants.Application.ValueOfArguments(args[0]) == Constants.Application.Arguments.LogCollect)
                        MessageBox.Show(global::RecoveryTool.Properties.Resources.LogCollectErrorProcess, global::RecoveryTool.Properties.Resources.LogCollectTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                finally
                {
                    // The finally block runs on every path through the try, including the early
                    // returns, so the owned mutex is released before Main ends.
                    mtx.ReleaseMutex();
                    mtx.Close();
                }
            }
            else
            {
                logger.Error("Exit due to double launch of tool");

                // This instance does not own the mutex, so it only closes its handle and does not
                // release it.
                mtx.Close();
                Environment.ExitCode = 2;
                return;
            }
        }
    }
}
