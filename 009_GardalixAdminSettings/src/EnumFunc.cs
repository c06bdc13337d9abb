/*
 * Three access states for a function: usable, unusable, read-only.
 */
namespace Gardalix.AdminSettings
{
    public enum EnumFunc
    {
        USABLE     = 0,
        UNUSABLE   = 1,
        READ_ONLY  = 2,     // 読み取り専用
    }
}
