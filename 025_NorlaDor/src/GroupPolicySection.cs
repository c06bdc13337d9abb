/*
 * Numbers the group policy sections: Root 0, User 1, Machine 2.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace NorlaDor
{
    #region 枚举类

    public enum GroupPolicySection
    {
        Root = 0,
        User = 1,
        Machine = 2
    }

    #endregion
}
