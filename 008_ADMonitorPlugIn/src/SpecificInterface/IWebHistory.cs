namespace ADMonitorPlugIn.SpecificInterface
{
	/// <summary>
	/// The contract ExportWebHistoryAttribute exports the web-history monitor under. It has no
	/// members.
	/// </summary>
	public interface IWebHistory
	{
	}
}
