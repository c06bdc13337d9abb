/*
 * Base for storage-backed monitors, where every operation goes to the process-wide Singleton
 * instance of TStorageManager, so monitors using the same manager type share its state. Callers
 * set a message sink and import existing data, then Start, record entries through Detected, and
 * query them through GetStorageLogList.
 */
using System;
using System.Collections.Generic;

using AutoDaily.StorageManager;
using AutoDailyDevKit;
using NorlaDor;
using System.ComponentModel.Composition;

namespace ADMonitorPlugIn
{
	public abstract class BaseStorageMonitor<TStorageManager, TTable> : SpecificInterface.IStorageMonitor
		where TStorageManager : BaseStorageManager<TTable>, new()
		where TTable : class, IStorageTable, new()
	{
		protected abstract bool IsSetupMonitoring();

		public void InitializeStorage(Action<string> message)
		{
			// Message is assigned before the import, so it is already in place while ImportCsv
			// runs.
			Singleton<TStorageManager>.Instance.Message = message;
			Singleton<TStorageManager>.Instance.ImportCsv();
		}
		public void InitializeUsbStorage(Action<string> message)
		{
			Singleton<TStorageManager>.Instance.Message = message;
			Singleton<TStorageManager>.Instance.ImportDat();
		}

		protected void StartStorage()
		{
			Singleton<TStorageManager>.Instance.Start();
		}
		protected void StopStorage()
		{
			Singleton<TStorageManager>.Instance.Stop();
		}

		protected virtual void Detected(TTable info)
		{
			try
			{
				Singleton<TStorageManager>.Instance.Add(info);
			}
			catch (Exception ex)
			{
				// Write failures are caught and only reported through Message; if no Message is
				// set, they are dropped silently.
				Singleton<TStorageManager>.Instance.Message?.Invoke("イベントログ情報書き込みエラー: " + ex.ToString());
			}
		}

		public virtual void Delete()
		{
			if (!IsSetupMonitoring())
			{
				return;
			}
			Singleton<TStorageManager>.Instance.Remove();
		}

		public IEnumerable<TTableReal> GetStorageLogList<TTableReal>(int maxItemNum)
		{
			// A plain cast is used, so TTableReal has to match the element type that GetLogList
			// produces.
			return (IEnumerable<TTableReal>)Singleton<TStorageManager>.Instance.GetLogList(maxItemNum);
		}

		public IEnumerable<TTableReal> GetStorageLogList<TTableReal>(DateTime startDatetime, int maxItemNum, DateTime? endDatetime = null)
		{
			return (IEnumerable<TTableReal>)Singleton<TStorageManager>.Instance.GetLogList(startDatetime, maxItemNum, endDatetime);
		}
	}
}
