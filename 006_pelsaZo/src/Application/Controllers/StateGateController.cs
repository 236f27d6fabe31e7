/*
 * Tracks open StateBlockingGate handles in a concurrent dictionary keyed by each gate's key, and
 * reports the new count through OnCounterChangeEvent after every add and remove. Gates block on
 * WaitForReady, an event the owner assigns; StateGateManager sets it to the InProgress event and
 * signals or resets it from those counts.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace pelsaZo.Application.Controllers
{
    //StateGateController is a holder of the ManualResetEvent too.
    public class StateGateController
    {
        private readonly ILog _log;
        private readonly ConcurrentDictionary<string, StateBlockingGate> _concurrentActions;
        private readonly ManualResetEvent _lockSaveEvent;
        private readonly object _countLock = new object();
        //This is the guy who tricks the system to wait until a gate is open.
        public ManualResetEvent WaitForReady { get; set; }
        public CounterChangeEvent OnCounterChangeEvent;
        /// <summary>
        /// Both this and CurrentCount return the live number of open gates.
        /// </summary>
        public int GetActivities
        {
            get { return _concurrentActions.Count; }
        }

        public int CurrentCount
        {
            get { return _concurrentActions.Count; }
        }

        public ManualResetEvent InProgress
        {
            get
            {
                return _lockSaveEvent;
            }
        }

        public StateGateController(ILog log)
        {
            _log = log;
            //In safe mode until unset.
            _lockSaveEvent = new ManualResetEvent(false);
            _concurrentActions = new ConcurrentDictionary<string, StateBlockingGate>();
        }

        //Locks the mechanisim for a single block store.
        public StateBlockingGate CreateGate()
        {
            var blockingGate = new StateBlockingGate(this);
            if (!_concurrentActions.TryAdd(blockingGate.Key, blockingGate))
            {
                // TryAdd fails only when the key is already present.
                throw new Exception("StateBockingGet " + blockingGate.Key + " was not added and is not being monitored.");
            }
            // The lock makes handler calls run one at a time for this controller; the count read
            // inside it can already include other threads' changes.
            lock (_countLock)
            {
                if (OnCounterChangeEvent != null)
                {
                    OnCounterChangeEvent(_concurrentActions.Count);
                }
            }
            return blockingGate;
        }

        public void RemoveAction(string key)
        {
            // An unknown key removes nothing, yet the handler still runs with the unchanged count.
            _concurrentActions.TryRemove(key, out _);
            lock (_countLock)
            {
                if (OnCounterChangeEvent != null)
                {
                    OnCounterChangeEvent(_concurrentActions.Count);
                }
            }
        }


    }
}
