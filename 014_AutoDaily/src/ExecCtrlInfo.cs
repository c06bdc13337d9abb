/*
 * Groups three SegmentInfo settings, for files, paths and hashes, into one object.
 */
namespace AutoDaily
{
    public class ExecCtrlInfo
    {
        public SegmentInfo FileSegmentInfo { get; set; }
        public SegmentInfo PathSegmentInfo { get; set; }
        public SegmentInfo HashSegmentInfo { get; set; }
    }
}
