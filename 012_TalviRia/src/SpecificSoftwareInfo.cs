/*
 * Names a piece of software of one of five kinds, along with its version text.
 */
using System;

namespace TalviRia
{
    /// <summary>
    /// 特別処理側か必要なソフトウェアの情報
    /// </summary>
    public class SpecificSoftwareInfo
    {
        public enum emType
        {
            /// <summary>
            /// Numbering starts at 1, so IE through ADOBE_ACROBAT are 2 to 5 and the default value
            /// 0 matches no member.
            /// </summary>
            JAVA = 1,
            IE,
            FLASH,
            ADOBE_READER,
            ADOBE_ACROBAT
        }
        public SpecificSoftwareInfo(string name, string version, emType type)
        {
            this.Name = name;
            this.Version = version;
            this.Type = type;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public emType Type { get; private set; }
    }

}
