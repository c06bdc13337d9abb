using ADMonitorPlugIn;
using TalviRia.StorageManager;
using NorlaDor;
using System;
using System.ComponentModel.Composition;

namespace TalviRia.Monitor
{
	/// <summary>
	/// Reads the print log store of PrintOperationManager. It is a part of its own because MEF
	/// refuses one class carrying the LogId/LogDataType metadata of both the storage-monitor and
	/// the log-read exports.
	/// </summary>
	[ExportMonitorLogRead(MonitoringId.PrintOperation, typeof(PrintOperationInfoEx))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class PrintOperationLogReader : IMonitorLogRead
	{
		public void LogReadByPeriod(DateTime startDateTime, int maxItemNum, Action<object> action)
		{
			LogReadByPeriod(startDateTime, new DateTime(0), maxItemNum, i => {
				action(i);
				return false;
			});
		}

		public void LogReadByPeriod(DateTime startDateTime, DateTime endDateTime, Action<object> action)
		{
			LogReadByPeriod(startDateTime, endDateTime, 0, i => {
				action(i);
				return false;
			});
		}

		/// <summary>
		/// Hands the stored logs after startDateTime and before endDateTime to func, oldest first,
		/// until func returns true. new DateTime(0) leaves that end open; a maxItemNum of 0 or less
		/// means no limit.
		/// </summary>
		public void LogReadByPeriod(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<object, bool> func)
		{
			var end = endDateTime == new DateTime(0) ? (DateTime?)null : endDateTime;
			foreach (var info in Singleton<PrinterStorageManager>.Instance.GetLogList(startDateTime, 0 < maxItemNum ? maxItemNum : -1, end)) {
				if (func(info)) break;
			}
		}
	}
}
