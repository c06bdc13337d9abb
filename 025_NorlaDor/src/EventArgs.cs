using System;

namespace NorlaDor
{
    /// <summary>
    /// 引数が一つだけのEventsArgsクラスです。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Set only by the constructor and never changed afterwards, so every handler sees the same
        /// value.
        /// </summary>
        private T m_value;

        /// <summary>
        /// EventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="value"></param>
        public EventArgs(T value)
        {
            this.m_value = value;
        }

        /// <summary>
        /// 引数を取得します。
        /// </summary>
        public T Value { get {return m_value;} }
    }

    /// <summary>
    /// 引数が二つあるEventsArgsクラスです。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    public class EventArgs<T,U> : EventArgs<T>
    {
        /// <summary>
        /// Second payload; the base class stores the first, so handlers read both Value and Value2.
        /// </summary>
        private U m_value2;

        /// <summary>
        /// EventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="value2"></param>
        public EventArgs(T value, U value2)
            : base(value)
        { 
            this.m_value2 = value2;
        }

        /// <summary>
        /// 第二引数を取得します。
        /// </summary>
        public U Value2 { get { return m_value2; } }
    }
}
