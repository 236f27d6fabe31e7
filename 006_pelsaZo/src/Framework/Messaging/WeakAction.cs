using System;

namespace pelsaZo.Framework.Messaging {
	/// <summary>
	/// Stores an action without causing a hard reference
	/// to be created to the Target. This makes sure that the
	/// BasePresenter containing that action can be garbage collected.
	/// </summary>
	internal class WeakAction<T> : IWeakAction {
		readonly Action<T> _action;
		WeakReference _reference;

		/// <summary>
		/// Initializes a new instance of the <see cref="WeakAction&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="target">The action's owner.</param>
		/// <param name="action">The action that will be associated to this instance.</param>
		public WeakAction(object target, Action<T> action) {
			_reference = new WeakReference(target);
			_action = action;
		}

		/// <summary>
		/// Gets the underlying action.
		/// </summary>
		object IWeakAction.Action {
			get { return _action; }
		}

		/// <summary>
		/// Gets the underlying action.
		/// </summary>
		public Action<T> Action {
			get { return _action; }
		}

		/// <summary>
		/// Gets a value indicating whether the action's owner is still alive, or if it was collected
		/// by the Garbage Collector already.
		/// </summary>
		public bool IsAlive {
			get {
				if (_reference == null) {
					return false;
				}
				return _reference.IsAlive;
			}
		}

		/// <summary>
		/// Gets the target object owing the underlying action.
		/// </summary>
		public object Target {
			get {
				if (_reference == null) {
					return null;
				}
				return _reference.Target;
			}
		}

		/// <summary>
		/// Executes the action. This only happens if the action's owner
		/// is still alive.
		/// </summary>
		public void Execute() {
			if (_action != null
				&& IsAlive) {
				// The parameterless form passes default(T), which is null for reference types.
				_action(default(T));
			}
		}
		/// <summary>
		/// Executes the action with a parameter. This only happens if the action's owner
		/// is still alive.
		/// </summary>
		/// <param name="parameter">A parameter to be passed to the action.</param>
		public void Execute(T parameter) {
			if (_action != null
				&& IsAlive) {
				_action(parameter);
			}
		}

		/// <summary>
		/// Deletes the action's reference to the target object, in order to free
		/// resources.
		/// </summary>
		public void MarkForDeletion() {
			// After this, IsAlive returns false and Target returns null even while the owner is
			// still alive, so Messenger cleanup removes the entry.
			_reference = null;
		}
	}
}
