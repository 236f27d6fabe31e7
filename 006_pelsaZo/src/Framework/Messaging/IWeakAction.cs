/*
 * Exposes a stored action, its target, liveness, and deletion marking.
 */
using System;
namespace pelsaZo.Framework.Messaging {
    internal interface IWeakAction {
        object Action { get; }
        bool IsAlive { get; }
        void MarkForDeletion();
        object Target { get; }

    }
}
