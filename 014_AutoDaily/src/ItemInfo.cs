using System.Collections.Generic;
using System.Dynamic;

namespace AutoDaily
{
    /// <summary>
    /// 履歴一覧の 1 行。dynamic で任意の名前の値を持ち、画面はその名前でバインドする。
    /// </summary>
    public class ItemInfo : DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return values.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            values[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return values.Keys;
        }
    }
}
