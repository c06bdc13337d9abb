/*
 * Enumerations for recipient kind, mailer, browser, send-time mode and update mode.
 * EnumSettingType counts from 0, and UserSettings uses DEFAULT, value 3, as a list index.
 * EnumSubmitTimeType and EnumUpdateType start at 1, so a zero value matches no member.
 */
namespace AutoDailyDevKit
{
    /// <summary>
    /// 宛先種類
    /// </summary>
    public enum EnumSendType
    {
        TO,
        CC,
        BCC,
    }

    /// <summary>
    /// 設定対象のメーラー種類
    /// </summary>
    public enum EnumSettingType
    {
        YAHOO,
        GMAIL,
        HOTMAIL,
        DEFAULT,
        GMAIL_OAUTH,
    };

    /// <summary>
    /// ブラウザ種類
    /// </summary>
    public enum EnumBrowserType
    {
        IE = 1,
        FireFox = 2,
        Chrome = 3,
        Opera = 4,
        Vivaldi = 5,        // 個別に決められません
        Edge = 6,
    };

    /// <summary>
    /// 日報を送信する時刻
    /// </summary>
    public enum EnumSubmitTimeType
    {
        OVER_DAY = 1,           // 1日経過後
        SPECIFIED_TIME = 2,     // 指定時刻
    }

    public enum EnumUpdateType
    {
        UPDATE_AUTOMATICALLY = 1,   // 起動ごとに自動的に更新確認し、新しいバージョンがあれば通知する
        UPDATE_MANUALLY = 2,        // 起動ごとに自動的に更新確認し、新しいバージョンがあれば自動的に隠れダウンロードする
        NO_UPDATE = 3               // 更新確認しない
    }
}
