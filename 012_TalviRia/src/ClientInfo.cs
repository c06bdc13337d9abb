using Newtonsoft.Json;

namespace TalviRia
{
	/// <summary>
	/// Load sample for one application. The meaning of the three numeric values depends on
	/// LoadType, so they are kept generic.
	/// </summary>
	public class ClientLoadInfo
	{
		/// <summary>
		/// Every field is passed in. The setters stay public, so callers can still change values
		/// afterwards.
		/// </summary>
		public ClientLoadInfo(int loadType, System.DateTime dataTimeFetched, string appName, string appPath, 
			long firstValue, long secondValue, long thirdValue)
		{
			LoadType = loadType;
			DataTimeFetched = dataTimeFetched;
			AppName = appName;
			AppPath = appPath;
			FirstValue = firstValue;
			SecondValue = secondValue;
			ThirdValue = thirdValue;
		}

		public int LoadType { get; set; }
		public System.DateTime DataTimeFetched { get; set; }
		public string AppName { get; set; }
		public string AppPath { get; set; }
		public long FirstValue { get; set; }
		public long SecondValue { get; set; }
		public long ThirdValue { get; set; }
	}

	/// <summary>
	/// Describes one client program. The setters are private, so the values cannot change after
	/// construction.
	/// </summary>
	public class AutoDailyClientInfo 
	{
		public AutoDailyClientInfo(string programId, string version, string hash, string exeName, string serverPath)
		{
			ProgramId = programId;
			Version = version;
			Hash = hash;
			ExeName = exeName;
			ServerPath = serverPath;
		}

		public string ProgramId { get; private set; }
		public string Version { get; private set; }
		public string Hash { get; private set; }
		public string ExeName { get; private set; }
		public string ServerPath { get; private set; }
	}
}
