/*
 * One whitelist entry: a serial, a comment and granted users, all non-null by default.
 */
using System.Collections.Generic;

namespace AutoDailyDevKit
{
    public class FltWhiteListInfo
    {
        public string Serial { get; set; } = string.Empty;

        public string Comment { get; set; } = string.Empty;

        public List<string> GrantedUsers { get; set; } = new List<string>();
    };
}
