/*
 * Empty model class based on Livet's NotificationObject, with no state.
 */
using Livet;

namespace Gardalix.AdminSettings.Models
{
    public class Model : NotificationObject
    {
        public Model()
        {
        }
    }
}
