using AutoDailyDevKit;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to RunningStateLog, which holds one state value per check time.
	/// </summary>
	[Table(Name = "RunningStateLog")]
	public class RunningStateInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "checkTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "state", DbType = "INT")]
		public int State { get; set; }
		[Order(2)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
