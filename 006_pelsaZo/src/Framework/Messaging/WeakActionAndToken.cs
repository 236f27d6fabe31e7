using System;

namespace pelsaZo.Framework.Messaging {
	/// <summary>
	/// Stores an action without causing a hard reference to be created
	/// to the Target. This makes sure that the objects containing that action
	/// can be garbage collected when their time comes.
	/// </summary>
	class WeakActionAndToken<TMessage> : IWeakActionAndToken {
		public WeakAction<TMessage> WeakAction { get; set; }

		/// <summary>
		/// Gets or sets an optional token as passed as an Action parameter. This is
		/// used to replicate an Action parameter without creating a strong
		/// reference to it.
		/// </summary>
		public object Token { get; set; }

		/// <summary>
		/// Gets or sets an action that will be executed if the only it has to execute is passed.
		/// Used to check if a message should be delivered to its recipient before delivering it.
		/// </summary>
		public Predicate<TMessage> CanExecute { get; set; }

		/// <summary>
		/// Gets a value indicating if the underlying action's owner is still alive, or if it was collected
		/// by the Garbage Collector already.
		/// </summary>
		public bool IsAlive {
			get {
				if (WeakAction == null) {
					return false;
				}
				return WeakAction.IsAlive;
			}
		}

		/// <summary>
		/// Gets the underlying action.
		/// </summary>
		public IWeakAction Action {
			get {
				// Returns null once the owner has been collected or marked for deletion, so
				// callers must check IsAlive before using Action.
				if (IsAlive) {
					return WeakAction;
				}
				return null;
			}
		}
	}
}
