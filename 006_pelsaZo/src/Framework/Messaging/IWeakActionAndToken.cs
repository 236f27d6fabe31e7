/*
 * Pairs a weak action with its own liveness check.
 */
using System;
namespace pelsaZo.Framework.Messaging {
    internal interface IWeakActionAndToken {
        bool IsAlive { get;  }
        IWeakAction Action { get;  }

    }
}
