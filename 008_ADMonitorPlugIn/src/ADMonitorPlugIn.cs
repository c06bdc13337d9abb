/*
 * Defines the monitoring categories and priority levels shared by the monitor plug-ins, the
 * contracts they implement, and the MEF export attribute that publishes them. Each
 * MonitoringPriority member carries a thread priority and a wait time in milliseconds.
 * MonitoringPriorityExtensions reads both once by reflection into two dictionaries, and its
 * extension methods then look values up by priority. A plug-in receives its level through
 * SetMonitoringPriority and can use GetThreadPriority and Wait to throttle its work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.ComponentModel.Composition;

namespace ADMonitorPlugIn
{
	public enum MonitoringId
	{
		PrivateInfo,
		PowerOnOff,
		Gps,
		ClientLoad,
		PrintOperation,
		NotAllowedSoftOperation,
		WebHistory,
		SoftOperation,
		UsbOperation,
		ClipboardLog,
		FileOperation,
		RunningState,
		Injection,
		DeviceAccessFilter,
	}

	/// <summary>
	/// Every member needs both a PriorityAttribute and a WaitTime attribute, because the dictionary
	/// lookups in MonitoringPriorityExtensions throw KeyNotFoundException for a member missing
	/// either one. For example, Lowest maps to ThreadPriority.Lowest with a 20 ms wait, while
	/// Highest runs at ThreadPriority.Normal with no wait.
	/// </summary>
	public enum MonitoringPriority
	{
		[PriorityAttribute(ThreadPriority.Normal)]
		[WaitTime(0)]
		Highest = 1,
		[PriorityAttribute(ThreadPriority.BelowNormal)]
		[WaitTime(0)]
		AboveNormal = 2,
		[PriorityAttribute(ThreadPriority.Lowest)]
		[WaitTime(0)]
		Normal = 3,
		[PriorityAttribute(ThreadPriority.Lowest)]
		[WaitTime(10)]
		BelowNormal = 4,
		[PriorityAttribute(ThreadPriority.Lowest)]
		[WaitTime(20)]
		Lowest = 5,
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	sealed class PriorityAttribute : Attribute
	{
		internal ThreadPriority Value { get; set; }

		public PriorityAttribute(ThreadPriority value)
		{
			this.Value = value;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	sealed class WaitTimeAttribute : Attribute
	{
		internal int Value { get; set; }

		public WaitTimeAttribute(int value)
		{
			this.Value = value;
		}
	}

	public static class MonitoringPriorityExtensions
	{
		static Dictionary<MonitoringPriority, PriorityAttribute> ThreadPriorityCache;
		static Dictionary<MonitoringPriority, WaitTimeAttribute> WaitTimeCache;

        static MonitoringPriorityExtensions()
        {
			var Type = typeof(MonitoringPriority);

			// GetFields also returns the enum's hidden instance field that holds the underlying
			// value, so the FieldType filter keeps only the named members. Each
			// member-and-attribute pair is then grouped by attribute type.
			var lookup = Type.GetFields()
				.Where(fi => fi.FieldType == Type)
				.SelectMany(fi => fi.GetCustomAttributes(false), (fi, Attribute) => new { MonitoringPriority = (MonitoringPriority)fi.GetValue(null), Attribute })
				.ToLookup(a => a.Attribute.GetType());

			ThreadPriorityCache = lookup[typeof(PriorityAttribute)].ToDictionary(a => a.MonitoringPriority, a => (PriorityAttribute)a.Attribute);
			WaitTimeCache = lookup[typeof(WaitTimeAttribute)].ToDictionary(a => a.MonitoringPriority, a => (WaitTimeAttribute)a.Attribute);
		}

		public static ThreadPriority GetThreadPriority(this MonitoringPriority priority)
		{
			return ThreadPriorityCache[priority].Value;
		}

		public static void Wait(this MonitoringPriority priority)
		{
			// A zero wait skips Thread.Sleep entirely; BelowNormal sleeps 10 ms per call.
			if (WaitTimeCache[priority].Value > 0)
			{
				Thread.Sleep(WaitTimeCache[priority].Value);
			}
		}
	}

	public interface IMonitorPlugIn
	{
		void Start();
		void Stop();
		void SetMonitoringPriority(MonitoringPriority priority);
	}

	public interface IMonitorScanSetting
	{
		void MakeScanSetting(adjson.PolicyInfo policyInfo);
	}

	public abstract class BaseLogger
	{
		protected abstract void Fatal(Object message);
		protected abstract void Error(Object message);
		protected abstract void Warn(Object message);
		protected abstract void Info(Object message);
		protected abstract void Debug(Object message);
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportMonitorPlugInAttribute : ExportAttribute
	{
		public ExportMonitorPlugInAttribute() : base(typeof(IMonitorPlugIn))
		{
		}
	}
}
