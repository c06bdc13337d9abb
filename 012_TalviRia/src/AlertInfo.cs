using System;

namespace TalviRia
{
	/// <summary>
	/// Alert record whose properties can be set only through the constructor, since the setters are
	/// private.
	/// </summary>
	public class AlertInfo
	{
		public AlertInfo()
		{
		}

		/// <summary>
		/// The parameterless constructor leaves AccessTime at DateTime.MinValue and Data null.
		/// </summary>
		public AlertInfo(DateTime accesstime, byte alerttype, string data)
		{
			AccessTime = accesstime;
			AlertType = alerttype;
			Data = data;
		}

		public DateTime AccessTime { get; private set; }
		public byte AlertType { get; private set; }
		public string Data { get; private set; }
	}
}
