/*
 * Takes a command from its first argument (install, uninstall or reset), carries it out and hands
 * the outcome to Shutdown as the process exit code. Application_Startup sets up log4net and parses
 * the arguments. It handles reset locally, and otherwise reads server connection info from the
 * registry and builds the server URL for the install or uninstall path. OnInstalling registers the
 * machine with the server, stores the returned policy and client key, builds the USB filter
 * settings from that policy and restarts the two device control services in a fixed order.
 * OnUninstalling unregisters the machine and deletes the client key, and OnResetting clears each
 * local user's last processing time.
 */
using AutoDaily;
using AutoDaily.StorageManager;
using AutoDailyDevKit;
using CommandsToAutoDailyServer;
using Microsoft.Win32;
using System.ServiceProcess;
using NorlaDor;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;

namespace PseudoInstaller
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Command ids chosen from the first argument; NO_COMMAND stays in place when no known
        /// command matches.
        /// </summary>
        private readonly int NO_COMMAND = 0;
        private readonly int COMMAND_INSTALLING = 1;
        private readonly int COMMAND_UNINSTALLING = 2;
        private readonly int COMMAND_RESETTING = 3;

        // NO_AUTHORITY_TO_INSTALLはエラーではない。2デバイス管理者権限なしでインストールのエラーコード
        private readonly int NO_AUTHORITY_TO_INSTALL = 100;
        /// <summary>
        /// Failure codes are negative and are passed straight to Shutdown as the exit code, except
        /// on the installing path, which packs them with the server's detail code. NO_ERROR shares
        /// the value 0 with NO_COMMAND, but the two are compared in different places.
        /// </summary>
        private readonly int NO_ARGS = -1;
        private readonly int INVALID_COMMAND = -2;
        private readonly int FAILED_TO_READ_SERVER_INFO = -3;
        private readonly int ALREADY_EXIST_CLIENT_KEY = -4;
        private readonly int FAILED_TO_INSTALL = -5;
        private readonly int FAILED_TO_WRITE_TO_POLICY = -6;
        private readonly int FAILED_TO_WRITE_TO_REG = -7;
        private readonly int FAILED_TO_READ_FROM_POLICY = -8;
        private readonly int FAILED_TO_UNINSTALL = -9;
        private readonly int FAILED_TO_DELETE_CLIENT_KEY = -10;
        private readonly int FAILED_TO_READ_FROM_DEFAULT_POLICY = -11;
        private readonly int FAILED_TO_WRITE_RECEIVED_POLICY = -12;
        private readonly int FAILED_TO_RESET = -13;
        private readonly int NO_ERROR = 0;

        // デバイス制御有効/無効が変更した時の、再起動はdevctlを先にしないとblueScreenになる
        // (devctl起動中にfltが停止するため、kernel=>null reference例外)
        private readonly string CALVETO_DEVCTL_SERVICE = "CALVETO.DevCtl";
        private readonly string CALVETO_FLTDRV_SERVICE = "usbflt";

        // ログ関連
        private log4net.ILog log;

        /// <summary>
        /// アプリケーション(CALVETO.PseudoInstaller.exe)があるフォルダのパス
        /// </summary>
        public string InstancePath => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // ログ設定
            Environment.SetEnvironmentVariable("LogFolder", GlobalParams.LogFolderPath);
            // LogFolder is set before XmlConfigurator.Configure reads the configuration, so any
            // environment variable reference to it in the log4net setup resolves to
            // GlobalParams.LogFolderPath.
            log4net.Config.XmlConfigurator.Configure();
            log = log4net.LogManager.GetLogger("PseudoInstallerLogger");

            // 引数でコマンドを取得する
            string[] args = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path at index 0, so fewer than two entries
            // means no command was given.
            if (args.Length < 2)
            {
                log.Info($"errorCode:{NO_ARGS}");
                log.Info($"{PseudoInstaller.Properties.Resources.MsgNoArgs}");
                Current.Shutdown(NO_ARGS);
                return;
            }

            // 引数からコマンドを読み取る
            int cmd = NO_COMMAND;

            // AutoDailyClient.exeから呼ばれた場合は、デバイス管理者権限がない場合もインストールを実施しサーバーに通知する
            bool IsCommandFromClient = false;
            // Commands are matched case-insensitively, so "/installing" and "/INSTALLING" both
            // select installing.
            if (string.Compare(args[1], "/Installing", true) == 0)
            {
                // インストールの場合はクライアントキーの有無も加味した処理になるので、
                // コマンドだけ渡す
                cmd = COMMAND_INSTALLING;
                if (args.Length > 2)
                {
                    // Only a second argument equal to "true" (any case) marks the call as coming
                    // from the client; a missing or different value leaves it false.
                    if (string.Compare(args[2], "true", true) == 0)
                    {
                        IsCommandFromClient = true;
                    }
                }
            }
            else if (string.Compare(args[1], "/Uninstalling", true) == 0)
            {
                // アンインストールの場合はクライアントキーとアカウント情報のみが必要
                cmd = COMMAND_UNINSTALLING;
            }
            else if (string.Compare(args[1], "/Resetting", true) == 0)
            {
                cmd = COMMAND_RESETTING;
            }

            // 引数が不正な場合終了
            if (cmd == NO_COMMAND)
            {
                log.Info($"errorCode:{INVALID_COMMAND}");
                log.Info($"{PseudoInstaller.Properties.Resources.MsgInvalidCommand}");
                Current.Shutdown(INVALID_COMMAND);
                return;
            }

            // 日時リセット処理はサーバ認証不要なので先に処理しておく
            if (cmd == COMMAND_RESETTING)
            {
                // Reset runs before the registry server info is read, so it still works when that
                // info is missing or unreadable.
                int errorCode = OnResetting(out int detailError, out string errorMessage);

                if (errorCode != NO_ERROR)
                {
                    log.Info($"errorCode:{errorCode} detailError:{detailError}");
                    log.Info($"{errorMessage}");
                }

                Current.Shutdown(errorCode);

                return;
            }

            // サーバー情報を取得
            ServerInfos serverInfo;
            // Any failure to read the server info ends the run with -3 before a URL is built.
            if (CommonFunc.GetServerInfosFromReg(out serverInfo) == false)
            {
                log.Info($"errorCode:{FAILED_TO_READ_SERVER_INFO}");
                log.Info($"{PseudoInstaller.Properties.Resources.MsgFailedToReadServerInfo}");
                Current.Shutdown(FAILED_TO_READ_SERVER_INFO);
                return;
            }
            // The format arguments are the scheme (https when ConnectBySsl is set, else http),
            // then host, port and app name in that order.
            string serverUrl = string.Format(GlobalParams.CLIENT_CONNECTION_URL,
                serverInfo.ConnectBySsl ? "https" : "http",
                serverInfo.Host,
                serverInfo.Port,
                serverInfo.AppName);

            if (cmd == COMMAND_INSTALLING)
            {
                // クライアントからのインストールでない場合、すでにインストールが完了していれば、
                // インストールは完了したと通知して処理は終了する
                if (IsCommandFromClient == false
                    && string.IsNullOrEmpty(CommonFunc.GetClientKey()) == false)
                {
                    log.Info($"errorCode:{ALREADY_EXIST_CLIENT_KEY}");
                    log.Info($"{PseudoInstaller.Properties.Resources.MsgAlreadyExistClientKey}");
                    Current.Shutdown(ALREADY_EXIST_CLIENT_KEY);
                    return;
                }

                // インストールの場合
                int errorCode = OnInstalling(serverUrl, serverInfo.AccountId,
                    out bool noAuthorityToInstall,
                    out int detailError, out string errorMessage);

                // This flag is set only at the very end of a fully successful install, so when it
                // is true, errorCode is NO_ERROR and exit code 100 replaces 0.
                if (noAuthorityToInstall == true)
                {
                    // デバイス管理者権限なしでインストールを実施していたら、
                    // サーバーには通知済みで、デバイス制御はすでに無効になっている
                    log.Info($"errorCode:{NO_AUTHORITY_TO_INSTALL}");
                    log.Info($"{PseudoInstaller.Properties.Resources.MsgNoAuthorityToInstall}");
                    Current.Shutdown(NO_AUTHORITY_TO_INSTALL);
                    return;
                }
                else
                {
                    if (errorCode != NO_ERROR)
                    {
                        log.Info($"errorCode:{errorCode} detailError:{detailError}");
                        log.Info($"{errorMessage}");
                    }
                }

                // The exit code carries errorCode in the low 16 bits and the server's detail code
                // in the high 16 bits. For example, FAILED_TO_INSTALL (-5) with server error 3
                // gives 0xFFFB + (3 << 16) = 65531 + 196608 = 262139. Local failures keep
                // detailError at 0, so -7 becomes 65529.
                Current.Shutdown(((errorCode & 0xFFFF) + ((detailError & 0xFFFF) << 16)));
                return;
            }

            // アンインストールの場合
            int error = OnUninstalling(serverUrl, serverInfo.AccountId,
                out int detailedError, out string message);

            if (error != NO_ERROR)
            {
                log.Info($"errorCode:{error} detailError:{detailedError}");
                log.Info($"{message}");
            }

            Current.Shutdown(error);
        }

        /// <summary>
        /// 端末を登録する
        /// サーバーから取得した情報から、ポリシーを更新、
        /// クライアントキーをレジストリに格納する
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="accountId"></param>
        /// <param name="noAuthorityToInstall">
        /// trueの場合デバイス管理者権限がないので、正常終了していても、
        /// AutoDailyClient.exeから呼ばれた場合は、呼び出し元にエラーで返す際に
        /// このフラグをチェックする
        /// </param>
        /// <param name="detailError">
        /// サーバーから受け取ったエラーコード
        /// </param>
        /// <param name="errorMessage"></param>
        private int OnInstalling(string serverUrl, string accountId,
            out bool noAuthorityToInstall,
            out int detailError, out string errorMessage)
        {
            noAuthorityToInstall = false;
            detailError = 0;
            errorMessage = "";

            string serverResponse;

            // Progress messages from the server call go to the log. A nonzero result is kept as
            // detailError and turned into FAILED_TO_INSTALL, and nothing local is written in that
            // case.
            int error = CommandsToAutoDailyServer.Commands.Installing(serverUrl, accountId, CommonFunc.IsCloud,
                message =>
                {
                    log.Info(message);
                }, out string ClientKey, out serverResponse, out errorMessage);
            if (error != 0)
            {
                detailError = error;
                return FAILED_TO_INSTALL;
            }

            // 暫定的な対応として、policyを持っているか、ただのメッセージか判定する
            // policyを持っていない場合、JSON.parseがエラーになるので。。
            // 本来はメッセージの種類を号別するプロトコルをエージェント側に導入する必要がある
            var jsonSimpleResponse = Regex.Match(serverResponse,
                @"""message"":""([^""]+)"".*?""policy"":\{""t0133"":([0-1]{1})\}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            bool simplified = jsonSimpleResponse.Success;

            // The shared UserStorageManager is initialized here with the logging callback and a
            // null path, whereas OnResetting creates its own instance with a per-user path.
            Singleton<UserStorageManager>.Instance.Initialize(m => log.Info(m), null);

            // ポリシー作成
            if (simplified == true)
            {
                log.Info("simplified response");
                string messageOnly = jsonSimpleResponse.Groups[1].Value;
                adjson.PolicyInfo pv;
                // With a short response, the policy comes from the default policy file rather than
                // from the server, and it is stored together with the server's message and the new
                // client key.
                if (CommonFunc.ReadPolicy(GlobalParams.DefaultPolicyFilePath, out pv) == false)
                {
                    errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToReadFromDefaultPolicy;
                    return FAILED_TO_READ_FROM_DEFAULT_POLICY;
                }

                // データを受け取ったとき
                var ri = new adjson.ReceivedInfo
                {
                    flag = 0,
                    message = messageOnly,// メッセージの種類を区別するのが理想だがデフォルトのメッセージならとりあえずOK
                    clientKey = ClientKey,
                    policy = pv,
                };
                if (TalviRia.CommonFunc.WriteReceivedInfo(ri) == false)
                {
                    errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToWriteReceivedPolicy;
                    return FAILED_TO_WRITE_RECEIVED_POLICY;
                }
            }
            else
            {
                // Otherwise the whole server response is handed over as the policy to write.
                if (TalviRia.CommonFunc.WritePolicyInfo(serverResponse) == false)
                {
                    errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToWriteToPolicy;
                    return FAILED_TO_WRITE_TO_POLICY;
                }
            }

            // ClientKey格納
            bool ret = false;
            try
            {
                // CreateSubKey opens the key under HKLM, creating it if absent. Any exception is
                // swallowed and leaves ret false, which turns into FAILED_TO_WRITE_TO_REG. By this
                // point the policy has already been written.
                using (RegistryKey rg = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
                {
                    rg.SetValue(GlobalParams.CLIENT_KEY, ClientKey);
                    ret = true;
                }
            }
            catch { }

            if (ret == false)
            {
                errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToWriteToReg;
                return FAILED_TO_WRITE_TO_REG;
            }

            adjson.PolicyInfo pwd = null;
            // The filter settings below are built from the policy read back here, not from the
            // server response directly.
            if (TalviRia.CommonFunc.ReadPolicy(out pwd) == false)
            {
                errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToReadFromPolicy;
                return FAILED_TO_READ_FROM_POLICY;
            }
            
            // DeviceFilterManagerの設定
            var monitors = from item in pwd.c0140
                           where item.name == "DeviceAccessFilter" && item.load == "on"
                           select item;
            var monitor = monitors.FirstOrDefault();
            // The numeric policy fields u0100 to u0103 are cast directly to the mode enums, so
            // their values must match the enum members.
            var Setting = new FltSetting
            {
                Uses = monitor != null ? true : false,
                UsbMode = (UsbMode) pwd.u0100,
                EncMode = (AutoDailyDevKit.EncryptionMode)pwd.u0101, // 暗号化モード
                CDvdMode = (UsbMode) pwd.u0102,
                WpdMode = (UsbMode) pwd.u0103,
                ThreadPriority = monitor != null ? monitor.priority : 5,
            };
            // A null u0104 leaves the white list as it is; otherwise each entry adds its serial
            // and comment.
            if (pwd.u0104 != null)
            {
                foreach (var item in pwd.u0104)
                {
                    FltWhiteListInfo info = new FltWhiteListInfo()
                    {
                        Serial = item.s1701,
                        Comment = item.s1702,
                    };
                    Setting.WhiteList.Add(info);
                }
            }

            // A failed save is only logged, and the service restart and a NO_ERROR result still
            // follow.
            if (FltSettingFileIO.Save(FltSettingFileIO.PATH_NAME, Setting))
            {
                log.Info("FltSettingFileIO.Save() OK");
            }
            else
            {
                log.Error("FltSettingFileIO.Save() Failed.");
            }

            log.Info($"Start DeviceAccessControl restarting operation.");

            // 再起動処理(サービス停止)
            ServiceController sc_devctl = new ServiceController(CALVETO_DEVCTL_SERVICE);
            ServiceController sc_fltdrv = new ServiceController(CALVETO_FLTDRV_SERVICE);
            // devctl must stop before usbflt; stopping the driver while devctl still runs is the
            // blue screen case described beside the service names, so usbflt is stopped only once
            // devctl has stopped.
            if (WaitForStopService(sc_devctl))
            {
                WaitForStopService(sc_fltdrv);
            }

            // 再起動処理(サービス起動)
            WaitForStartService(sc_fltdrv);
            WaitForStartService(sc_devctl);

            sc_devctl.Dispose();
            sc_fltdrv.Dispose();

            log.Info($"End DeviceAccessControl restarting operation.");

            // A stored policy with t0133 equal to 1 makes the caller exit with
            // NO_AUTHORITY_TO_INSTALL instead of 0.
            noAuthorityToInstall = (pwd.t0133 == 1);

            return NO_ERROR;
        }

        /// <summary>
        /// 端末の登録を解除する
        /// サーバーから取得した情報から、クライアントキーをレジストリから削除する
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="accountId"></param>
        /// <param name="detailError"></param>
        /// <param name="errorMessage"></param>
        private int OnUninstalling(string serverUrl, string accountId,
            out int detailError, out string errorMessage)
        {
            detailError = 0;
            errorMessage = "";

            // 端末登録解除オペレーションをサーバーに送る
            int error = CommandsToAutoDailyServer.Commands.Uninstalling(serverUrl, accountId,
                CommonFunc.GetClientKey(),// レジストリに書いてあるので(アンインストールから呼ばれる時)良いか
                CommonFunc.IsCloud, message =>
                {
                    log.Info(message);
                }, out errorMessage);

            // When the server rejects the request, the registry value is left in place and the
            // server's code is returned as detailError.
            if (error != 0)
            {
                detailError = error;
                return FAILED_TO_UNINSTALL;
            }

            bool ret = false;
            // ClientKey削除
            try
            {
                using (RegistryKey rg = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
                {
                    // With throwOnMissingValue set to true, a missing value throws, and the catch
                    // below turns that into FAILED_TO_DELETE_CLIENT_KEY even though the server has
                    // already accepted the uninstall.
                    rg.DeleteValue(GlobalParams.CLIENT_KEY, true);// ← 例外
                    ret = true;
                }
            }
            catch (Exception)
            {
            }

            if (ret == false)
            {
                errorMessage = PseudoInstaller.Properties.Resources.MsgFailedToDeleteClientKey;
                return FAILED_TO_DELETE_CLIENT_KEY;
            }
                        
            // 端末登録解除オペレーション完了

            return NO_ERROR;
        }

        /// <summary>
        /// サービスを起動する
        /// </summary>
        /// <param name="sc"></param>
        /// <returns></returns>
        private bool WaitForStartService(ServiceController sc)
        {
            bool isSuccess = true;

            try
            {
                // Start throws when the service is already running or cannot be started, and
                // WaitForStatus throws if Running is not reached within one minute. Both cases are
                // logged and reported as false.
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1.0));
                log.Info($"Starting service {sc.ServiceName} OK.");
            }
            catch (Exception e)
            {
                log.Error(e);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// サービスを停止する
        /// </summary>
        /// <param name="sc"></param>
        /// <returns></returns>
        private bool WaitForStopService(ServiceController sc)
        {
            bool isSuccess = true;

            try
            {
                // Stop throws if the service is already stopped, so it is called only for a
                // service that is not stopped; an already stopped service counts as stopped.
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    sc.Stop();
                }
                // If Stopped is not reached within one minute, WaitForStatus throws, and the
                // method returns false. In OnInstalling, a false result for devctl means usbflt is
                // never stopped.
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1.0));
                log.Info($"Stopping service {sc.ServiceName} OK.");
            }
            catch (Exception e)
            {
                log.Error(e);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// 状態をリセットする
        /// </summary>
        /// <returns></returns>
        private int OnResetting(out int detailError, out string errorMessage)
        {
            detailError = 0;
            errorMessage = "";

            // 全ユーザの最終処理日時をリセットする
            try
            {
                // The current process's LocalApplicationData path is the base from which every
                // other user's folder is worked out.
                string localAppDataPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

                // システムに存在するローカルアカウント一覧を取得
                var accounts = CommonFunc.GetLocalAccounts();

                // ユーザ設定ファイルのパスからユーザアカウントのAppData\Localを特定する
                foreach (var account in accounts)
                {
                    // リリース対象OSは6.1 以上なので、System.Environment.SpecialFolder.UserProfileは参照しない

                    // [START アクセスその1]
                    string userLocalAppDataPath = Path.GetFullPath(localAppDataPath + "\\..\\..\\..\\" + account + "\\AppData\\Local\\" + GlobalParams.RELATIVE_PATH);
                    if (!Directory.Exists(userLocalAppDataPath))
                    {
                        log.Error("アプリ未使用のためリセット処理スキップ ユーザ: " + account + ", 処理対象パス: " + userLocalAppDataPath);
                        continue;
                    }

                    // ユーザ設定ファイルを読み込む
                    var userStorageManager = new UserStorageManager();
                    // A fresh UserStorageManager is created for each user so that reads and writes
                    // go to that user's folder rather than the shared instance.
                    userStorageManager.Initialize(m => log.Info(m), userLocalAppDataPath);
                    var userSettings = default(UserSettings);
                    userStorageManager.ReadUserSetting(out userSettings);
                    // A settings file that cannot be read comes back as null and only skips that
                    // user; it does not fail the reset.
                    if (userSettings == null)
                    {
                        log.Error("ユーザ設定ファイル読み込めないため処理スキップ ユーザ: " + account + ", 処理対象パス: " + userLocalAppDataPath);
                        continue;
                    }

                    // 最終処理日時を初期値にする
                    userSettings.LastUpdateProcDateTime = new DateTime(0);

                    // ユーザ設定ファイル更新
                    userStorageManager.WriteUserSetting(userSettings);
                    log.Info("ユーザ設定の最終処理日時をリセット ユーザ: " + account + ", 処理対象パス: " + userLocalAppDataPath);
                    // [END アクセスその1]

                }
            }
            catch (Exception e)
            {
                // Any exception stops the loop at once. Users already handled keep their reset
                // value, and the rest are left untouched.
                log.Error("最終処理日時リセット処理エラー: " + e.Message);
                errorMessage = "最終処理日時リセット処理エラー: " + e.Message;
                return FAILED_TO_RESET;
            }

            log.Info("リセット処理終了");
            return NO_ERROR;
        }
    }
}
