/*
 * Describes one installed program by install time, path, executable name, hash, version, vendor,
 * type, description and name, read-only once built.
 */
using System;

namespace TalviRia
{
    /// <summary>
    /// ソフトウェア情報
    /// </summary>
    public class SoftwareInfo
    {
        /// <summary>
        /// The parameter order puts appName last, after description, so positional calls must match
        /// it exactly. DateTimeInstalled is the only value that is not a string.
        /// </summary>
        public SoftwareInfo(DateTime dateTimeInstalled, string installedPath, string exeName, string hash, string appVer, string venderName, string appType, string description, string appName)
        {
            DateTimeInstalled = dateTimeInstalled;
            InstalledPath = installedPath;
            ExeName = exeName;
            Hash = hash;
            AppVer = appVer;
            VenderName = venderName;
            AppType = appType;
            Description = description;
            AppName = appName;
        }

        public DateTime DateTimeInstalled { get; private set; }
        public string InstalledPath { get; private set; }
        public string ExeName { get; private set; }
        public string Hash { get; private set; }
        public string AppVer { get; private set; }
        public string VenderName { get; private set; }
        public string AppType { get; private set; }
        public string Description { get; private set; }
        public string AppName { get; private set; }
    }
}
