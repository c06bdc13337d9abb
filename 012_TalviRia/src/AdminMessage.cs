using AutoDailyDevKit;
using System;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Admin message shown to the user. It has no table mapping, so it is not stored through the
	/// storage layer.
	/// </summary>
	public class AdminMessage
	{
		public long MessageId { get; set; }
		public String Title { get; set; }
		public String Message { get; set; }
		public String FileName { get; set; }
		public String Sender { get; set; }
		public String FileUrl { get; set; }
	}
}
