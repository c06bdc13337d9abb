namespace TalviRia.Monitor
{
    /// <summary>
    /// The file-operation monitor. Only its settings record is here: the live detection of file
    /// operations is not part of this code.
    /// </summary>
    public class FileOperationManager
    {
        /// <summary>
        /// Filled from the policy by FileOperationSettingsMaker.
        /// </summary>
        public class ManagerSettings
        {
            public bool DoUserExtFiltering { get; set; }
            public string[] UserFilteringExt { get; set; }
            public bool DoDefaultExtFiltering { get; set; }
            public bool MonitoringFileCopyAndDelete { get; set; }
            public string[] MonitoringFileNameAndFolderPath { get; set; }
            public bool BlackListMonitoring { get; set; }
            public string[] BlackListFolderPath { get; set; }
        }
    }
}
