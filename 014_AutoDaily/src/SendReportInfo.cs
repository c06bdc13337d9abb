/*
 * Carries one report's type, target time, previous send time, subject, comment and attachment
 * text.
 */
using System;

namespace AutoDaily
{
    public class SendReportInfo
    {
		public EnumReportType Type { get; set; } 
		public DateTime Target { get; set; }
		public DateTime PrevSendTime { get; set; }
		public string Subject { get; set; }
	    public string Comment { get; set; }
		public string AttachedFileContent { get; set; }
    }
}
