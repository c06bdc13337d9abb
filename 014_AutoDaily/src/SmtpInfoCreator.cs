/*
 * Builds the mail settings for one report from GlobalSettings.User. Server and account values come
 * from the SmtpInfoList entry picked by the checked setting type, unless Gmail OAuth is checked.
 * Recipients come from the report type's destination list, or from the daily list when the weekly
 * or monthly report reuses it.
 */
using System;
using System.Linq;
using System.Windows;
using MailSend;
using AutoDailyDevKit;

namespace AutoDaily {
    public class SmtpInfoCreator : ISmtpInfoCreator {
        #region ISmtpInfoCreator メンバ

        public MailSend.SmtpInfo Create(EnumReportType reportType, string subject) {
            //  設定ファイルにSMTPサーバを指定するように修正（No.15118追加開始）
            UserSettings us = GlobalSettings.User;
            // smtpInfoにOAuth設定を追加
            MailSend.SmtpInfo smtp = new MailSend.SmtpInfo() {
                useGmailOAuth = us.CheckedType == EnumSettingType.GMAIL_OAUTH
            };

            // With OAuth checked, the object keeps only the flag, and host, port and account stay
            // at their defaults.
            if (!smtp.useGmailOAuth) {
                // The checked type's numeric value is the index into SmtpInfoList, so the enum
                // order must match the list order.
                int index = (int)us.CheckedType;

                ushort smtpPort;
                ushort popPort;

                // A blank or non-numeric port, or one above 65535, makes TryParse fail and leaves
                // the port 0 instead of throwing.
                UInt16.TryParse(us.SmtpInfoList[index].SmtpPortAddress, out smtpPort);

                UInt16.TryParse(us.SmtpInfoList[index].PopPortAddress, out popPort);

                // For each SelectedIndex value, index 1 means on and any other index means off.
                smtp = new MailSend.SmtpInfo() {
                    useGmailOAuth = us.UseGmailOAuth,
                    userName = us.SmtpInfoList[index].UserName,
                    userMailAddress = us.SmtpInfoList[index].MailAddress,
                    smtpHost = us.SmtpInfoList[index].SmtpServerAddress,
                    smtpPort = (int)smtpPort,
                    smtpUserId = us.SmtpInfoList[index].AuthUserAddress,
                    smtpPwd = us.SmtpInfoList[index].AuthUserPassword,
                    useSsl = (us.SmtpInfoList[index].SmtpOverSslSelectedIndex == 1),
                    useTls = (us.SmtpInfoList[index].StartTlsSelectedIndex == 1),
                    useSmtpAuth = us.SmtpInfoList[index].SmtpAuthenticationSelectedIndex == 1,
                    usePbs = us.SmtpInfoList[index].PopBeforeSmtp,
                    popHost = us.SmtpInfoList[index].PopServerAddress,
                    popPort = popPort
                };
            }
            smtp.subject = subject;

            // 送信先はレポートタイプに依存
            EnumReportType tmpReportType = reportType;
            // For example, a WEEKLY report with UseDailySettingByWeekly set reads
            // DestAddressList[(int)DAILY], while a DAILY report always reads its own list.
            if (((reportType == EnumReportType.WEEKLY) && us.UseDailySettingByWeekly) ||
                ((reportType == EnumReportType.MONTHLY && us.UseDailySettingByMonthly)))
            {   //  週報/月報の設定は日報の設定を使用
                tmpReportType = EnumReportType.DAILY;
            }
            // Entries are split into to, cc and bcc by SendType, keeping list order, and an empty
            // list gives three empty lists.
            smtp.to = us.DestAddressList[(int)tmpReportType].Where(i => i.SendType == EnumSendType.TO).Select(i => i.MailAddress).ToList();
            smtp.cc = us.DestAddressList[(int)tmpReportType].Where(i => i.SendType == EnumSendType.CC).Select(i => i.MailAddress).ToList();
            smtp.bcc = us.DestAddressList[(int)tmpReportType].Where(i => i.SendType == EnumSendType.BCC).Select(i => i.MailAddress).ToList();

            //  （No.15118追加終了）

            return smtp;
        }

        #endregion
    }
}
