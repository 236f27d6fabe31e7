/*
 * Defines message objects carrying an optional source and target, plus a generic message with a
 * typed payload. Each shorter constructor passes null for the missing source or target and chains
 * to the full constructor.
 */
namespace pelsaZo.Framework.Messaging
{
    /// <summary>
    /// MessageBase class
    /// </summary>
    public abstract class MessageBase
    {
        /// <summary>
        /// Message source
        /// </summary>
        public object Source { get; protected set; }

        /// <summary>
        /// Message target
        /// </summary>
        public object Target { get; protected set; }

        protected MessageBase() : this(null, null) { }

        protected MessageBase(object source) : this(source, null) { }

        protected MessageBase(object source, object target)
        {
            this.Source = source;
            this.Target = target;
        }
    }


    /// <summary>
    /// Message Class of generic type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Message<T> : MessageBase
    {
        /// <summary>
        /// Like Source and Target, Data is set only by constructors or derived classes.
        /// </summary>
        public T Data { get; protected set; }

        public Message(T data) : this(null, null, data) { }

        public Message(object source, T data) : this(source, null, data) { }

        public Message(object source, object target, T data) : base(source, target)
        {
            this.Data = data;
        }
    }
}
