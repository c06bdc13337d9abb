using System;

namespace NorlaDor
{
    /// <summary>
    /// 型ごとに一つのインスタンスを初回アクセス時に生成する
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T(), true);

        public static T Instance
        {
            get { return instance.Value; }
        }
    }
}
