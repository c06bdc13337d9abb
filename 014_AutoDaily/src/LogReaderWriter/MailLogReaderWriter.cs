using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace AutoDaily.LogReaderWriter
{
    /// <summary>
    /// メール送信履歴 (GlobalParams.MailLogFilePath)。1 行 1 件で「送信日時,レポート種類の番号,メッセージ」。
    /// </summary>
    public static class MailLogReaderWriter
    {
        private static readonly object lockObj = new object();

        public static void Write(DateTime sendDateTime, EnumReportType reportType, string message)
        {
            var line = string.Join(",", sendDateTime.ToString(GlobalParams.DATE_TIME_FORMAT, new CultureInfo("en-US")), (int)reportType, message.Replace("\r", " ").Replace("\n", " "));
            lock (lockObj)
            {
                File.AppendAllText(GlobalParams.MailLogFilePath, line + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 古い順に 1 件ずつ action に渡す。ファイルがなければ何もしない。
        /// </summary>
        public static void Read(Action<ItemInfo> action)
        {
            string[] lines;
            lock (lockObj)
            {
                if (!File.Exists(GlobalParams.MailLogFilePath))
                {
                    return;
                }
                lines = File.ReadAllLines(GlobalParams.MailLogFilePath, Encoding.UTF8);
            }
            foreach (var line in lines)
            {
                var fields = line.Split(new[] { ',' }, 3);
                int reportType;
                if (fields.Length < 3 || !int.TryParse(fields[1], out reportType))
                {
                    continue;
                }
                dynamic info = new ItemInfo();
                info.SendDateTime = fields[0];
                info.ReportType = (EnumReportType)reportType;
                info.Message = fields[2];
                action(info);
            }
        }
    }
}
