/*
 * Read-only holder of two strings and an integer, each set once by the constructor and kept
 * exactly as given.
 */
namespace TalviRia
{
    public class WhatIsThisInfo
    {
        public WhatIsThisInfo(string t2204, int t2205, string t2206)
        {
            this.T2204 = t2204;
            this.T2205 = t2205;
            this.T2206 = t2206;
        }

        public string T2204 { get; private set; }
        public int T2205 { get; private set; }
        public string T2206 { get; private set; }
    }
}
