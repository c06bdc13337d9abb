using AutoDailyDevKit;

namespace TalviRia
{
	/// <summary>
	/// Personal-data finding for one file. It inherits the created, updated and last-access
	/// timestamps.
	/// </summary>
	public class PrivateInfo : DateTimeRelavant
	{
		public PrivateInfo() { }
		/// <summary>
		/// Copies only the three timestamps. The detection fields stay at their defaults until set.
		/// </summary>
		public PrivateInfo(DateTimeRelavant dateTimeRelavant)
		{
			CreatedDateTime = dateTimeRelavant.CreatedDateTime;
			UpdatedDateTime = dateTimeRelavant.UpdatedDateTime;
			LastAccessDateTime = dateTimeRelavant.LastAccessDateTime;
		}

		public int DetectType { get; set; }
		public int ScanType { get; set; }
		public string Keyword { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public long FileSize { get; set; }
		public string Hash { get; set; }
		public int PrivateInfoNum { get; set; }
	}
}
