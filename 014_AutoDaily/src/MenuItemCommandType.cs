/*
 * Menu item command kinds, each an ADD_ value naming an item such as the user, computer, domain,
 * date, time, document or printer name.
 */
using AutoDailyDevKit;
using System.Data.Linq.Mapping;
using AutoDaily;

namespace AutoDaily
{
    /// <summary>
    /// メニューアイテム操作命令タイプ
    /// </summary>
    public enum MenuItemCommandType
    {
        ADD_USER_NAME,
        ADD_COMPUTER_NAME,
        ADD_DOMAIN_NAME,
        ADD_DATE,
        ADD_MONTH,
        ADD_TIME,
        ADD_DOCUMENT_NAME,
        ADD_PRINTER_NAME,
    }
}
