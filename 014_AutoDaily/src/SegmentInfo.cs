/*
 * Holds three string lists, sorted by response: warn and report, stop and report, or report only.
 */
using System.Collections.Generic;

namespace AutoDaily
{
    public class SegmentInfo
    {
        public List<string> WarnAndReportList { get; set; }
        public List<string> StopAndReportList { get; set; }
        public List<string> OnlyReportList { get; set; }
    }
}
