using AutoDailyDevKit;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to WifiInfoLog. Every column except managerSent is declared non-null.
	/// </summary>
	[Table(Name = "WifiInfoLog")]
	public class WifiInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "dateTimeReceived", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "ssid", CanBeNull = false, DbType = "TEXT")]
		public string Ssid { get; set; }
		[Order(2)]
		[Column(Name = "bssid", CanBeNull = false, DbType = "TEXT")]
		public string Bssid { get; set; }
		[Order(3)]
		[Column(Name = "authentication", CanBeNull = false, DbType = "INT")]
		public int Authentication { get; set; }
		/// <summary>
		/// Channel is stored as text, while Authentication uses an integer column.
		/// </summary>
		[Order(4)]
		[Column(Name = "channel", CanBeNull = false, DbType = "TEXT")]
		public string Channel { get; set; }
		/// <summary>
		/// AuthString is declared non-null, so store an empty string rather than null.
		/// </summary>
		[Order(5)]
		[Column(Name = "authString", CanBeNull = false, DbType = "TEXT")]
		public string AuthString { get; set; }
		[Order(6)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
