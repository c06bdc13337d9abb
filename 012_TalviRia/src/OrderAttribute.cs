/*
 * Property-only attribute that carries an integer order value for code that reads it by
 * reflection.
 */
using System;

namespace TalviRia
{
    /// <summary>
    /// At most one per property, and not inherited by overriding properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class OrderAttribute : Attribute
    {
        readonly int order_;

        // This is a positional argument
        public OrderAttribute(int order)
        {
            order_ = order;
        }

        public int Order
        {
            get { return order_; }
        }
    }
}
