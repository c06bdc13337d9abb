/*
 * Enums for the report period (daily, weekly, monthly), the icon site, and which file extension
 * check applies.
 */
using System.Xml.Serialization;
using AutoDaily;
using AutoDailyDevKit;

namespace AutoDaily
{
    /// <summary>
    /// レポートタイプ
    /// </summary>
    public enum EnumReportType
    {
        DAILY,
        WEEKLY,
        MONTHLY,
    }

    public enum EnumIconSiteType
    {
        VISUAL_PHARM,
        AHA_SOFT,
    }

    public enum EnumExtCheckType
    {
        NO_CHECK,
        USER_SETTING_EXT_ONLY,
        DEFAULT_EXT_ONLY,
        BOTH,
    }
}
