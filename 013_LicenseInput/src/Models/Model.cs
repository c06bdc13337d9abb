/*
 * Empty model deriving from NotificationObject, adding no members of its own.
 */
using Livet;

namespace LicenseInput.Models
{
    public class Model : NotificationObject
    {
    }
}
