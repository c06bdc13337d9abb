/*
 * Holds the PC details as seven independent string properties, all null until a caller assigns
 * them.
 */
namespace GenHTML
{
    public class HeaderInfo
    {
        // PC情報
        public string pcName { get; set; }
        public string userName { get; set; }
        public string OS { get; set; }
        public string RAM { get; set; }
        public string HDD { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
    }

}
