/*
 * Publish-subscribe contract. Recipients register actions per message type, optionally with a
 * filter predicate and a flag for derived message types. Send takes a message, optionally scoped
 * by a target type.
 */
using System;

namespace pelsaZo.Framework.Messaging {
    public interface IMessenger {
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Register<TMessage>(object recipient, Action<TMessage> action, bool receiveDerivedMessage);
        void Register<TMessage>(object recipient, Action<TMessage> action, Predicate<TMessage> filter);
        void Register<TMessage>(object recipient, Action<TMessage> action, Predicate<TMessage> filter, bool receiveDerivedMessage);
        void Send<TMessage>(TMessage message);
        void Send<TMessage, TTarget>(TMessage message);
        /// <summary>
        /// Unregister narrows from every registration of a recipient, to one message type, to one
        /// specific action.
        /// </summary>
        void Unregister(object recipient);
        void Unregister<TMessage>(object recipient);
        void Unregister<TMessage>(object recipient, Action<TMessage> action);
    }
}
