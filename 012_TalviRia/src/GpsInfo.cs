using AutoDailyDevKit;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to GpsLog. The property is named OperationDateTime, but its column is dataTimeFetched.
	/// </summary>
	[Table(Name = "GpsLog")]
	public class GpsInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "dataTimeFetched", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		/// <summary>
		/// Coordinates are stored as text, so they keep the format they arrived in.
		/// </summary>
		[Order(1)]
		[Column(Name = "latitude", DbType = "TEXT")]
		public string Latitude { get; set; }
		[Order(2)]
		[Column(Name = "longitude", DbType = "TEXT")]
		public string Longitude { get; set; }
		[Order(3)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
