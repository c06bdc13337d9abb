using AutoDailyDevKit;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to PowerOnOffLog. The Order values set the field sequence, separate from the column
	/// names.
	/// </summary>
	[Table(Name = "PowerOnOffLog")]
	public class PowerOnOffInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "operationDateTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "type", DbType = "INT")]
		public int Type { get; set; }
		/// <summary>
		/// Stays 0 until the record has been sent to the management server.
		/// </summary>
		[Order(2)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
