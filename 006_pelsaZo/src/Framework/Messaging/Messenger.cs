using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application;

namespace pelsaZo.Framework.Messaging {
	/// <summary>
	/// Routes messages between screens by message type. Recipients are held through weak
	/// references, so a registration never keeps its owner alive.
	/// </summary>
	public class Messenger : IMessenger {
		/// <summary>
		/// Entries registered with receiveDerivedMessage true; they also get messages whose type
		/// derives from or implements the key type.
		/// </summary>
		Dictionary<Type, List<object>> _recipientsOfSubclassesAction = new Dictionary<Type, List<object>>();
		/// <summary>
		/// Entries that only get messages whose type is exactly the key type.
		/// </summary>
		Dictionary<Type, List<object>> _recipientsStrictAction = new Dictionary<Type, List<object>>();

		private static Messenger _defaultInstance;
		object synObject = new object();

		/// <summary>
		/// Created lazily on first use. The null check has no lock, so two threads reaching it
		/// first could each create an instance.
		/// </summary>
		public static Messenger Default {
			get {
				if(_defaultInstance == null) {
					_defaultInstance = new Messenger();
				}
				return _defaultInstance;
			}
		}

		/// <summary>
		/// Replaces the shared instance. Registrations made on the previous instance stay on it and
		/// receive nothing sent through the new one.
		/// </summary>
		public static void OverrideDefault(Messenger newMessenger) {
			_defaultInstance = newMessenger;
		}

		public static void Reset() {
			_defaultInstance = null;
		}

		public void Register<TMessage>(object recipient, Action<TMessage> action) {
			// A filter that always returns true, so every message of this type is delivered.
			Register(recipient, action, m => true);
		}

		public void Register<TMessage>(object recipient, Action<TMessage> action, bool receiveDerivedMessage) {
			Register(recipient, action, m => true, receiveDerivedMessage);
		}

		public void Register<TMessage>(
			object recipient,
			Action<TMessage> action,
			Predicate<TMessage> filter
		) {
			// Without the flag, only messages of exactly TMessage are delivered.
			Register(recipient, action, filter, false);
		}

		/// <summary>
		/// Registers a recipient for a type of message TMessage. 
		/// The action parameter will be executed
		/// when a corresponding message is sent (see <see cref="Send{T}(T)"/>).
		/// <para>Registering a recipient does not create a hard reference to it, 
		/// so if this recipient is deleted, no memory leak is caused.</para>
		/// </summary>
		/// <typeparam name="TMessage">The type of message that the recipient registers for.</typeparam>
		/// <param name="recipient">The recipient that will receive the messages.</param>
		/// <param name="action">The action that will be executed when a message
		/// of type TMessage is sent.</param>
		/// <param name="receiveDerivedMessage">If true, then derived types of TMessage will be received, too. Example:
		/// MessageA derived from MessageBase. If recipient registers to MyMessageBase with receiveDerivedMessagesToo true, then
		/// it will receive also MessageA instances. If false, it will receive only MessageBase instances.</param>
		public void Register<TMessage>(
			object recipient,
			Action<TMessage> action,
			Predicate<TMessage> filter,
			bool receiveDerivedMessage
		) {
			var messageType = typeof(TMessage);

			// The flag decides which table holds the entry, and that table decides whether derived
			// message types match later in Send.
			Dictionary<Type, List<object>> recipients = receiveDerivedMessage ? _recipientsOfSubclassesAction : _recipientsStrictAction;
			if (!recipients.Keys.Contains(messageType)) {
				recipients.Add(messageType, new List<object>());
			}

			var entries = recipients[messageType];
			// Each entry stores the filter and a weak reference to the recipient. Registering the
			// same recipient and action twice adds two entries, so the action runs twice per
			// message.
			var item = new WeakActionAndToken<TMessage>
			{
				CanExecute = filter,
				WeakAction = new WeakAction<TMessage>(recipient, action),
				Token = null
			};

			entries.Add(item);

			// Every registration also removes entries whose recipient has been collected, so the
			// tables do not grow with dead handlers.
			Cleanup();
		}

		private void Cleanup() {
			CleanupList(_recipientsOfSubclassesAction);
			CleanupList(_recipientsStrictAction);
		}

		private static void CleanupList(IDictionary<Type, List<object>> lists) {
			if (lists == null) {
				return;
			}

			// The keys are copied first because keys may be removed from the dictionary inside the
			// loop.
			var keys = lists.Keys.ToArray();
			for (int i = 0; i < keys.Length; i++) {
				var key = keys[i];
				(from o in lists[key].Cast<IWeakActionAndToken>() where o != null select o).ToList()
					.Where(r => !r.IsAlive).ToList().ForEach
					(r => lists[key].Remove(r));
				// An empty list is removed so later Contains checks do not find stale keys.
				if (lists[key].Count == 0) {
					lists.Remove(key);
				}
			}
		}
		/// <summary>
		/// Sends a message to registered recipients. The message will
		/// reach all recipients that are registered for this message type
		/// using one of the Register methods.
		/// </summary>
		/// <typeparam name="TMessage">The type of message that will be sent.</typeparam>
		/// <param name="message">The message to send to registered recipients.</param>
		public void Send<TMessage>(TMessage message) {
			Send(message, null);
		}
		/// <summary>
		/// Sends a message to registered recipients. The message will
		/// reach all recipients that are registered for this message type
		/// using one of the Register methods, and that are of the targetType.
		/// </summary>
		/// <typeparam name="TMessage">The type of message that will be sent.</typeparam>
		/// <typeparam name="TTarget">The type of recipients that will receive
		/// the message. The message won't be sent to other recipients, even if
		/// they are registered for this message.</typeparam>
		/// <param name="message">The message to send to registered recipients.</param>
		public void Send<TMessage, TTarget>(TMessage message) {
			Send(message, typeof(TTarget));
		}
		/// <summary>
		/// Sends a message to registered recipients. The message will
		/// reach all recipients that are registered for this message type
		/// using one of the Register methods, and that are of the targetType.
		/// </summary>
		/// <typeparam name="TMessage">The type of message that will be sent.</typeparam>
		/// <param name="message">The message to send to registered recipients.</param>
		/// <param name="targetType">The type of recipients that will receive
		/// the message. The message won't be sent to other recipients, even if
		/// they are registered for this message.</param>
		private void Send<TMessage>(TMessage message, Type targetType) {
			// While a chart is uploading, every message is dropped, not queued; recipients never
			// see messages sent during that time.
			if (OptiMobileContext.Current.IsChartUploading) {
				return;
			}
			lock (synObject) {
				var messageType = typeof(TMessage);

				// The strict list is copied so the actions run below cannot change the stored list
				// while it is being enumerated.
				var recipientsToNotify = _recipientsStrictAction.Keys.Contains(messageType)
					? new List<object>(_recipientsStrictAction[messageType])
					: new List<object>();
				// A message of type B deriving from A, or implementing interface A, reaches
				// recipients registered to A with derived messages enabled.
				object[] scArray = _recipientsOfSubclassesAction.Where(k => k.Key == messageType || messageType.IsSubclassOf(k.Key) || Implements(messageType, k.Key)).SelectMany(k => k.Value).ToArray();
				recipientsToNotify.AddRange(scArray);

				(from wa in recipientsToNotify.Cast<IWeakActionAndToken>() where CanDeliver(wa, message) where wa.IsAlive where targetType == null || wa.Action.Target.GetType() == targetType select wa).ToList()
					.ForEach(a => Deliver(a, message));

				Cleanup();
			}
		}

		private static bool CanDeliver<TMessage>(IWeakActionAndToken entry, TMessage message) {
			if (entry is WeakActionAndToken<TMessage>) {
				return ((WeakActionAndToken<TMessage>)entry).CanExecute(message);
			}
			var filter = (Delegate)entry.GetType().GetProperty("CanExecute").GetValue(entry, null);
			return (bool)filter.DynamicInvoke(message);
		}

		private static void Deliver<TMessage>(IWeakActionAndToken entry, TMessage message) {
			if (entry is WeakActionAndToken<TMessage>) {
				((WeakActionAndToken<TMessage>)entry).WeakAction.Action(message);
				return;
			}
			var typedAction = entry.Action.Action as Action<TMessage>;
			if (typedAction != null) {
				typedAction(message);
			} else {
				((Delegate)entry.Action.Action).DynamicInvoke(message);
			}
		}

		/// <summary>
		/// Returns true only when interfaceType appears among the interfaces that instanceType
		/// implements.
		/// </summary>
		private static bool Implements(Type instanceType, Type interfaceType) {
			if (instanceType == null || interfaceType == null) {
				return false;
			}
			return (from i in instanceType.GetInterfaces() where i == interfaceType select i).Count() > 0;
		}
		/// <summary>
		/// Unregisters a messager recipient completely. After this method
		/// is executed, the recipient will not receive any messages anymore.
		/// </summary>
		/// <param name="recipient">The recipient that must be unregistered.</param>
		public void Unregister(object recipient) {
			Unregister(recipient, null, null);
		}
		/// <summary>
		/// Unregisters a message recipient for a given type of messages only.
		/// After this method is executed, the recipient will not receive messages
		/// of type <see cref="TMessage"/> anymore, but will still receive other message types
		/// (if it registered for them previously).
		/// </summary>
		/// <typeparam name="TMessage">The type of messages that the recipient wants
		/// to unregister from.</typeparam>
		/// <param name="recipient">The recipient that must be unregistered.</param>
		public void Unregister<TMessage>(object recipient) {
			Unregister(recipient, typeof(TMessage), null);
		}
		/// <summary>
		/// Unregisters a message recipient for a given type of messages only and for
		/// a given action. Other message types will still be transmitted to the
		/// recipients (if they registered for them previously). Other actions that have
		/// been registered for the message type TMessage and for the given recipient (if
		/// available) will also remain available.
		/// </summary>
		/// <typeparam name="TMessage">The type of messages that the recipient wants
		/// to unregister from.</typeparam>
		/// <param name="recipient">The recipient that must be unregistered.</param>
		/// <param name="action">The action that must be unregistered for
		/// the recipient and for the message type TMessage.</param>
		public void Unregister<TMessage>(object recipient, Action<TMessage> action) {
			Unregister(recipient, typeof(TMessage), action);
		}
		/// <summary>
		/// Unregisters a message recipient for a given type of messages only and for
		/// a given action. Other message types will still be transmitted to the
		/// recipients (if they registered for them previously). Other actions that have
		/// been registered for the message type TMessage and for the given recipient (if
		/// available) will also remain available.
		/// </summary>
		/// <param name="recipient">The recipient that must be unregistered.</param>
		/// <param name="messageType">The type of messages that the recipient wants
		/// to unregister from.</param>
		/// <param name="action">The action that must be unregistered for
		/// the recipient and for the message type TMessage.</param>
		private void Unregister(object recipient, Type messageType, object action) {
			// A null messageType means every message type is included.
			var recipientsToStop = new List<IWeakActionAndToken>(
				_recipientsStrictAction.Where(k => messageType == null || k.Key == messageType).SelectMany(k => k.Value.Cast<IWeakActionAndToken>()));
			recipientsToStop.AddRange(_recipientsOfSubclassesAction.Where(k => messageType == null || k.Key == messageType).SelectMany(k => k.Value.Cast<IWeakActionAndToken>()));

			var recipients =
				from r in recipientsToStop
				where r.IsAlive
				where r.Action.Target == recipient
				select r;

			if (action != null) {
				recipients = recipients.Where(a => Equals(a.Action.Action, action));
			}

			// Entries are not removed here; MarkForDeletion makes them report as dead, and Cleanup
			// then drops them.
			recipients.ToList().ForEach(a => a.Action.MarkForDeletion());

			Cleanup();
		}
	}
}
