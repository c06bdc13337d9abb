using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;

using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;

namespace ADMonitorImporter
{
	/// <summary>
	/// The host of the monitor plug-ins. The program sets the values below first; the first call
	/// that needs the plug-ins composes the plug-ins in the program's folder, and each plug-in
	/// then imports those values by contract name.
	/// </summary>
	[PartNotDiscoverable]
	public class MonitorImporter
	{
		public static MonitorImporter Instance { get; } = new MonitorImporter();

		[Export("CooperateWithServer")]
		public bool CooperateWithServer { get; set; }

		[Export("Message")]
		public Action<string> Message { get; set; }

		[Export("PerformanceLog")]
		public Action<string> PerformanceLog { get; set; }

		[Export("TraceLog")]
		public Action<string> TraceLog { get; set; }

		[Export("PolicyInfo")]
		public Func<adjson.PolicyInfo> PolicyInfo { get; set; }

		private CompositionContainer container;

		private MonitorImporter()
		{
		}

		private CompositionContainer Container
		{
			get
			{
				if (container == null)
				{
					// The monitor plug-ins are the TalviRia* assemblies. The other libraries of the
					// folder are not read: some hold WPF types, which do not load under Mono.
					container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalviRia*.dll"));
					container.ComposeParts(this);
				}
				return container;
			}
		}

		/// <summary>
		/// The monitor exporting the specific interface T (IRunningState, IPowerOnOff, ...), for
		/// its SetParameter; null when no plug-in exports it.
		/// </summary>
		public T GetMonitor<T>()
		{
			return Container.GetExportedValueOrDefault<T>();
		}

		public void Start()
		{
			foreach (var plugIn in Container.GetExportedValues<IMonitorPlugIn>())
			{
				plugIn.Start();
			}
		}

		/// <summary>
		/// Stops every monitor. Under Mono, Ping.SendAsyncCancel throws when no ping is in flight
		/// (the .NET Framework returns), so the running-state monitor's Stop throws here; that is
		/// reported through Message and the other monitors are still stopped.
		/// </summary>
		public void Stop()
		{
			foreach (var plugIn in Container.GetExportedValues<IMonitorPlugIn>())
			{
				try
				{
					plugIn.Stop();
				}
				catch (InvalidOperationException e)
				{
					Message?.Invoke(plugIn.GetType().Name + " Stop error: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Prunes the old rows of every store.
		/// </summary>
		public void Delete()
		{
			foreach (var delete in Container.GetExportedValues<IMonitorDelete>())
			{
				delete.Delete();
			}
		}

		public void SetMonitoringPriority(MonitoringPriority priority)
		{
			foreach (var plugIn in Container.GetExportedValues<IMonitorPlugIn>())
			{
				plugIn.SetMonitoringPriority(priority);
			}
		}

		/// <summary>
		/// The stored logs of type T, from the store whose export names T as its LogDataType;
		/// empty when none does.
		/// </summary>
		public IEnumerable<T> GetStorageLogList<T>(DateTime startDatetime, int maxItemNum, DateTime? endDatetime = null)
		{
			var storage = Container.GetExports<IStorageMonitor, IMonitoringLogDataTypeMetadataView>().FirstOrDefault(i => i.Metadata.LogDataType == typeof(T));
			return storage == null ? Enumerable.Empty<T>() : storage.Value.GetStorageLogList<T>(startDatetime, maxItemNum, endDatetime);
		}

		/// <summary>
		/// Hands each log of type T in the period to func until it returns true.
		/// </summary>
		public void LogReadByPeriod<T>(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<T, bool> func)
		{
			var logRead = Container.GetExports<IMonitorLogRead, IMonitoringLogDataTypeMetadataView>().FirstOrDefault(i => i.Metadata.LogDataType == typeof(T));
			logRead?.Value.LogReadByPeriod(startDateTime, endDateTime, maxItemNum, i => func((T)i));
		}
	}
}
