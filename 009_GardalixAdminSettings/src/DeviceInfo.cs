/*
 * A plain data holder that pairs a key string with a comment string.
 */
namespace Gardalix.AdminSettings
{
    public class DeviceInfo
    {
        public string Key { set; get; }
        public string Comment{ set; get; }
    }
}
