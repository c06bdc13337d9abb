namespace NorlaDor
{
    #region 版本相关的信息
    /// <summary>
    /// 版本相关的一些信息 
    /// </summary>
    public static class VersionInfo
    {
        /// <summary>
        /// 当前客户端的版本信息
        /// </summary>
        public const string CLIENT = "2.8.13.0";
    }

    #endregion
}
