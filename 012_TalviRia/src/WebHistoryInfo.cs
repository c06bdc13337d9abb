using AutoDailyDevKit;
using System;

namespace TalviRia
{
	/// <summary>
	/// Browser history entry. It has no table mapping here.
	/// </summary>
	public class WebHistoryInfo
	{
		public DateTime AccessTime { get; set; }
		public EnumBrowserType BrowserType { get; set; }
		public String Version { get; set; }
		public String Url { get; set; }
		public String Title { get; set; }
	}
}
