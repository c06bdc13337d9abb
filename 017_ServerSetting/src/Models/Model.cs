using Livet;

namespace ServerSetting.Models
{
    /// <summary>
    /// LivetのViewModelではNotificationObjectを使うが、
    /// 一応Modelの基底クラスを作っておく。
    /// </summary>
    public class Model : NotificationObject
    {
    }
}
