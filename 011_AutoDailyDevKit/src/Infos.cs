using System;
using NorlaDor;

namespace AutoDailyDevKit
{
    /// <summary>
    /// レジストリのサーバ設定
    /// </summary>
    public class ServerInfos
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string AccountId { get; set; }
        public string AppName { get; set; }
        public bool ConnectBySsl { get; set; }
        public HttpUtility.ProxySettings ProxySettings { get; set; }
    }

    /// <summary>
    /// ダウンロードリスト "ファイル名,ハッシュ,サイズ,バージョン" の一行
    /// </summary>
    public class DownloadListInfo
    {
        public string FileName { get; set; }
        public string Hash { get; set; }
        public long FileSize { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// メール設定画面の SMTP 設定
    /// </summary>
    public class SmtpInfo
    {
        public string UserName { get; set; }
        public string MailAddress { get; set; }
        public string SmtpServerAddress { get; set; }
        public string SmtpPortAddress { get; set; }
        public string AuthUserAddress { get; set; }
        public string AuthUserPassword { get; set; }
        public int SmtpOverSslSelectedIndex { get; set; }
        public int StartTlsSelectedIndex { get; set; }
        public int SmtpAuthenticationSelectedIndex { get; set; }
        public bool PopBeforeSmtp { get; set; }
        public string PopServerAddress { get; set; }
        public string PopPortAddress { get; set; }
    }

    /// <summary>
    /// 送信先。Must はポリシーで指定された削除できない送信先。
    /// </summary>
    public class DestAddress
    {
        public string MailAddress { get; set; }
        public EnumSendType SendType { get; set; }
        public bool Must { get; set; }
    }

    /// <summary>
    /// 透かし印刷の設定
    /// </summary>
    public class WatermarkPrintInfo
    {
        public int PrintPosition { get; set; }
        public string Text { get; set; }
        public int FontColor { get; set; }

        public static WatermarkPrintInfo Default(int printPosition, string text, int fontColor)
        {
            return new WatermarkPrintInfo { PrintPosition = printPosition, Text = text, FontColor = fontColor };
        }
    }

    /// <summary>
    /// Gmail OAuth クライアントファイルの "installed"
    /// </summary>
    public class GmailOAuthChild
    {
        public string client_id { get; set; }
        public string client_secret { get; set; }
    }

    /// <summary>
    /// 設定のインポートで上書きしないプロパティの印
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreImportingAttribute : Attribute
    {
    }

    /// <summary>
    /// デバイス制御の設定ファイル
    /// </summary>
    public static class FltSettingFileIO
    {
        public static readonly string DATA_DIR = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Gardalix\CALVETO.DevCtl";
        public static readonly string PATH_NAME = DATA_DIR + @"\deviceconf.dat";

        public static FltSetting Load(string path)
        {
            return CommonFunc.DeserializeByPassword(new FltSetting(), path) ?? new FltSetting();
        }

        public static bool Save(string path, FltSetting setting)
        {
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            }
            catch (Exception ex)
            {
                CommonFunc.Message?.Invoke("Directory.CreateDirectory error: " + ex.ToString());
            }
            return CommonFunc.SerializeByPassword(setting, path);
        }
    }
}
