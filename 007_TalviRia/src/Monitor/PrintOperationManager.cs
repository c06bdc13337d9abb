using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;
using TalviRia.StorageManager;
using System;
using System.ComponentModel.Composition;

namespace TalviRia.Monitor
{
	/// <summary>
	/// Keeps the print log that the print history reads (through GetStorageLogList here, and
	/// through PrintOperationLogReader). Only the store is here: the live detection of print jobs is
	/// not part of this code.
	/// </summary>
	[ExportMonitorPlugIn]
	[ExportMonitorDelete]
	[ExportStorageMonitor(MonitoringId.PrintOperation, typeof(PrintOperationInfoEx))]
	[MonitoringId(MonitoringId.PrintOperation)]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class PrintOperationManager : BaseStorageMonitor<PrinterStorageManager, PrintOperationInfoEx>, IMonitorPlugIn, IMonitorDelete
	{
		[Import("Message", typeof(Action<string>))]
		private Action<string> Message { get; set; }

		/// <summary>
		/// The log is the user's own history, kept whether or not the PC works with a server.
		/// </summary>
		protected override bool IsSetupMonitoring()
		{
			return true;
		}

		/// <summary>
		/// Creates the table and moves the legacy CSV print log in.
		/// </summary>
		public void Start()
		{
			StartStorage();
			InitializeStorage(Message);
		}

		public void Stop()
		{
			StopStorage();
		}

		public void SetMonitoringPriority(MonitoringPriority priority)
		{
		}
	}
}
