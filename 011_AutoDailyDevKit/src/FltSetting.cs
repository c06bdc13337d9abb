/*
 * Holds filter settings with three device modes that all start at Disable, an encryption mode, a
 * priority and a whitelist, and maps WpdMode to an integer code.
 */
using System.Collections.Generic;

namespace AutoDailyDevKit
{
    public class FltSetting
    {
        public bool Uses { get; set; }

        public UsbMode UsbMode { get; set; } = UsbMode.Disable;

        public UsbMode CDvdMode { get; set; } = UsbMode.Disable;

        public UsbMode WpdMode { get; set; } = UsbMode.Disable;

        public EncryptionMode EncMode { get; set; }

        public int ThreadPriority { get; set; } = 5;


        public List<FltWhiteListInfo> WhiteList { get; set; } = new List<FltWhiteListInfo>();

        /// <summary>
        /// Returns 0 when Uses is false or WpdMode is Accessable, 2 for ReadOnly and 1 otherwise;
        /// with Uses true and the default Disable mode the result is 1.
        /// </summary>
        public int GetWpdFuncValue()
        {
            int value;
            if(false == this.Uses)
            {
                value = 0;
            }
            else if(this.WpdMode == UsbMode.Accessable)
            {
                value = 0;
            }
            else if(this.WpdMode == UsbMode.ReadOnly)
            {
                value = 2;
            }
            else
            {
                value = 1;
            }

            return value;
        }
    };
}
