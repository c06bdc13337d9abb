using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;
using TalviRia.StorageManager;
using System;
using System.ComponentModel.Composition;

namespace TalviRia.Monitor
{
	/// <summary>
	/// Keeps the USB operation log that the USB history reads. Only the store is here: the live
	/// detection of USB operations is not part of this code.
	/// </summary>
	[ExportMonitorPlugIn]
	[ExportMonitorDelete]
	[ExportStorageMonitor(MonitoringId.UsbOperation, typeof(UsbOperationInfo))]
	[MonitoringId(MonitoringId.UsbOperation)]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class UsbOperationManager : BaseStorageMonitor<UsbStorageManager, UsbOperationInfo>, IMonitorPlugIn, IMonitorDelete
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
		/// Creates the table, then moves the legacy per-day .dat files in on a background thread.
		/// </summary>
		public void Start()
		{
			StartStorage();
			InitializeUsbStorage(Message);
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
