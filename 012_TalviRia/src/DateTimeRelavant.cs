using System;

namespace TalviRia
{
	/// <summary>
	/// Base class holding the three file timestamps, which derived records copy or inherit.
	/// </summary>
	public class DateTimeRelavant
	{
		public DateTime CreatedDateTime { get; set; }
		public DateTime UpdatedDateTime { get; set; }
		public DateTime LastAccessDateTime { get; set; }
	}
}
