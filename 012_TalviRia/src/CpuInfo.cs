/*
 * Holds one processor's name, clock frequency, identifier and L2 cache size as text.
 */
namespace TalviRia
{
    /// <summary>
    /// Cpu情報クラス
    /// </summary>
    public class CpuInfo
    {
        /// <summary>
        /// Values are stored exactly as given, with no parsing or null checks; only this
        /// constructor sets them.
        /// </summary>
        public CpuInfo(string name, string clockFrequency, string cpuId, string l2Cache)
        {
            this.Name = name;
            this.ClockFrequency = clockFrequency;
            this.CpuId = cpuId;
            this.L2Cache = l2Cache;
        }

        public string Name { get; private set; }
        public string ClockFrequency { get; private set; }
        public string CpuId { get; private set; }
        public string L2Cache { get; private set; }
    }
}
