using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using AutoDaily.LogReaderWriter;
using AutoDailyStorage;
using GenHTML;
using HtmlResources = GenHTML.Properties.Resources;

namespace AutoDaily
{
    /// <summary>
    /// 日報・週報・月報を IInfoReader から作って送信し、結果をメール送信履歴に残す
    /// </summary>
    public static class MailSendWrapper
    {
        /// <summary>
        /// 送信 (テストメール、Google 認証を含む) を一度に一つにする
        /// </summary>
        public static readonly object LockObj = new object();

        /// <summary>
        /// 別スレッドで送信し、終わったら completed に成否を渡す。送信を始められなければ false。
        /// </summary>
        public static bool SendAsync(SendReportInfo info, IInfoReader infoReader, ISmtpInfoCreator smtpInfoCreator, Action<bool> completed)
        {
            if (infoReader == null || smtpInfoCreator == null)
            {
                return false;
            }
            Task.Factory.StartNew(() =>
            {
                var success = false;
                try
                {
                    lock (LockObj)
                    {
                        success = Send(info, infoReader, smtpInfoCreator);
                    }
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error("MailSendWrapper error", ex);
                }
                completed?.Invoke(success);
            });
            return true;
        }

        private static bool Send(SendReportInfo info, IInfoReader infoReader, ISmtpInfoCreator smtpInfoCreator)
        {
            var header = new HeaderInfo
            {
                pcName = Environment.MachineName,
                userName = Environment.UserName,
                OS = TalviRia.GetInfoApi.GetOSCaption(),
                RAM = TalviRia.GetInfoApi.GetPhysicalMemory(),
                IP = TalviRia.GetInfoApi.GetFirstIPAddress(),
                MAC = TalviRia.GetInfoApi.GetAllMacAddresses().FirstOrDefault(),
            };
            string html, plain;
            var ret = -1;
            if (MakeReport(info, infoReader, header, out html, out plain))
            {
                ret = MailSend.MailSend.send((int)info.Type, html, plain, info.AttachedFileContent, smtpInfoCreator.Create(info.Type, info.Subject),
                    m => AutoDailyLogger.Log.Info(m.TrimEnd('\r', '\n')));
            }
            MailLogReaderWriter.Write(DateTime.Now, info.Type, ret == 0 ? Properties.Resources.UiTextMailSubmitted : $"{Properties.Resources.UiTextMailSubmitFailed} ({ret})");
            return ret == 0;
        }

        /// <summary>
        /// 作業時間、アプリケーション使用状況、印刷ログ、コメントを HTML と本文 (テキスト) にする
        /// </summary>
        private static bool MakeReport(SendReportInfo info, IInfoReader reader, HeaderInfo header, out string html, out string plain)
        {
            html = plain = null;
            List<WorkInfo> days;
            List<WindowWorkInfo> windows;
            List<WindowWorkInfoEx> series = null;
            PrinterLogInfo printerLog;
            int ret;
            if (info.Type == EnumReportType.DAILY)
            {
                DailyInfo daily;
                ret = reader.GetDailyInfo(info.Target, out daily) + reader.GetDailyPrinterLogInfo(info.Target, out printerLog);
                days = daily == null ? null : new List<WorkInfo> { daily.WorkInfo };
                windows = daily?.WindowWorkInfoList;
                // 日報は設定で時系列表示にできる
                series = GlobalSettings.User.TimeSeriesDisplay ? daily?.WindowWorkInfoExList : null;
            }
            else if (info.Type == EnumReportType.WEEKLY)
            {
                WeeklyInfo weekly;
                ret = reader.GetWeeklyInfo(info.Target, out weekly) + reader.GetWeeklyPrinterLogInfo(info.Target, out printerLog);
                days = weekly?.WorkInfoList;
                windows = weekly?.WindowWorkInfoList;
            }
            else
            {
                MonthlyInfo monthly;
                ret = reader.GetMonthlyInfo(info.Target, out monthly) + reader.GetMonthlyPrinterLogInfo(info.Target, out printerLog);
                days = monthly?.WorkInfoList;
                windows = monthly?.WindowWorkInfoList;
            }
            if (ret != 0)
            {
                AutoDailyLogger.Log.Error($"report data read error type:{info.Type}");
                return false;
            }

            var h = new StringBuilder($"<html lang=\"{HtmlResources.Language}\"><head><meta charset=\"utf-8\"><title>{E(info.Subject)}</title></head><body><h1>{E(info.Subject)}</h1>\r\n");
            var t = new StringBuilder(info.Subject + "\r\n");
            AppendTable(h, t, Properties.Resources.UiTextPcName, new[] { Properties.Resources.UiTextPcName, Properties.Resources.UiTextUserName, "OS", "RAM", "IP", "MAC" });
            AppendRow(h, t, "td", new[] { header.pcName, header.userName, header.OS, header.RAM, header.IP, header.MAC });
            h.Append("</table>\r\n");

            AppendTable(h, t, Properties.Resources.UiTextWorkingReports, new[] { Properties.Resources.UiTextDate, Properties.Resources.UiTextStartTime,
                Properties.Resources.UiTextEndTime, Properties.Resources.UiTextManipulationTime });
            foreach (var day in days)
            {
                if (day.SumOfManipulationTime > 0)
                {
                    AppendRow(h, t, "td", new[] { Date(day.StartTime), day.StartTime.ToString("HH:mm", CultureInfo.InvariantCulture),
                        day.EndTime.ToString("HH:mm", CultureInfo.InvariantCulture), Minutes(day.SumOfManipulationTime) });
                }
            }
            h.Append("</table>\r\n");

            if (series != null)
            {
                AppendTable(h, t, Properties.Resources.UiTextAppName, new[] { Properties.Resources.UiTextStartTime, Properties.Resources.UiTextEndTime, Properties.Resources.UiTextAppName });
                foreach (var window in series)
                {
                    AppendRow(h, t, "td", new[] { window.StartTime.ToString("HH:mm", CultureInfo.InvariantCulture), window.EndTime.ToString("HH:mm", CultureInfo.InvariantCulture), window.WindowTitle });
                }
            }
            else
            {
                AppendTable(h, t, Properties.Resources.UiTextAppName, new[] { Properties.Resources.UiTextAppName, Properties.Resources.UiTextManipulationTime });
                foreach (var window in windows.OrderByDescending(w => w.SumOfManipulationTime))
                {
                    AppendRow(h, t, "td", new[] { window.WindowTitle, Minutes(window.SumOfManipulationTime) });
                }
            }
            h.Append("</table>\r\n");

            AppendTable(h, t, Properties.Resources.UiTextPrintHistory, new[] { Properties.Resources.UiTextPrintTime, Properties.Resources.UiTextDocumentName,
                Properties.Resources.UiTextPageNum, Properties.Resources.UiTextPrinterName, Properties.Resources.UiTextColor, Properties.Resources.UiTextPrintSide,
                Properties.Resources.UiTextWatermark });
            foreach (var p in printerLog.PrinterLogList)
            {
                AppendRow(h, t, "td", new[] { p.OperationDateTime.ToString(GlobalParams.DATE_TIME_FORMAT, CultureInfo.InvariantCulture), p.Title, p.PageNum.ToString(), p.PrinterName,
                    p.Color ? HtmlResources.HTML_PrintColor_Color : HtmlResources.HTML_PrintColor_Mono, p.Duplex ? HtmlResources.HTML_Duplex_Both : HtmlResources.HTML_Duplex_One,
                    p.DoWatermarkPrint ? HtmlResources.HTML_Watermark_Exist : HtmlResources.HTML_Watermark_Nothing });
            }
            h.Append("</table>\r\n");

            h.Append($"<h2>{E(Properties.Resources.UiTextComment)}</h2><p>{E(info.Comment)}</p></body></html>");
            t.Append($"\r\n[{Properties.Resources.UiTextComment}]\r\n{info.Comment}\r\n");
            html = h.ToString();
            plain = t.ToString();
            return true;
        }

        /// <summary>
        /// 表の見出しと列名の行を書く (HTML の表は呼び出し側が閉じる)
        /// </summary>
        private static void AppendTable(StringBuilder h, StringBuilder t, string title, string[] columns)
        {
            h.Append($"<h2>{E(title)}</h2><table border=\"1\">");
            t.Append($"\r\n[{title}]\r\n");
            AppendRow(h, t, "th", columns);
        }

        private static void AppendRow(StringBuilder h, StringBuilder t, string tag, string[] cells)
        {
            h.Append("<tr>");
            foreach (var cell in cells)
            {
                h.Append($"<{tag}>{E(cell)}</{tag}>");
            }
            h.Append("</tr>\r\n");
            t.Append(string.Join("\t", cells) + "\r\n");
        }

        private static string E(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }

        private static string Date(DateTime dateTime)
        {
            return string.Format(HtmlResources.Date_Format01, dateTime.Year, dateTime.Month, dateTime.Day);
        }

        private static string Minutes(int minutes)
        {
            return minutes + HtmlResources.Date_Minute;
        }
    }
}
