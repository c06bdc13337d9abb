namespace AutoDaily.StorageManager
{
    /// <summary>
    /// 起動時に ManagerHelper が開始する保存管理
    /// </summary>
    public interface IManager
    {
        void Start();
    }

    public static class StorageManageHelper
    {
        /// <summary>
        /// SQLite 対応前の管理者メッセージのログ
        /// </summary>
        public static string AdminMessageDatabaseFilePath
        {
            get { return GlobalParams.SettingFolderPath + "adminMessage.csv"; }
        }
    }
}
