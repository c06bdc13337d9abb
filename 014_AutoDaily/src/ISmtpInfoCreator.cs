/*
 * Builds the SmtpInfo that sends a report of a given type and subject.
 */
using MailSend;
using AutoDaily;

namespace AutoDaily
{
    public interface ISmtpInfoCreator
    {
        SmtpInfo Create(EnumReportType reportType, string subject);
    }
}
