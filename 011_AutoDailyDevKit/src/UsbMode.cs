/*
 * Three access modes; FltSetting starts every device mode at Disable.
 */
namespace AutoDailyDevKit
{
    public enum UsbMode
    {
        Accessable,
        Disable,
        ReadOnly,
    }

}
