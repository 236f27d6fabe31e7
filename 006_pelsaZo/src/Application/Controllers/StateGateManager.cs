/*
 * Coordinates two gate controllers, one for save activity and one for validation, so that only one
 * kind runs at a time. Each controller reports its open-gate count. The handlers record that
 * count, and SetState signals the ready event of the kind that should proceed while resetting the
 * other, so waiting gates of the other kind block. CompleteForClose polls until both counts reach
 * zero, then sets the completion event that WaitForComplete waits on; Reset clears all three
 * events.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace pelsaZo.Application.Controllers
{
    public class StateGateManager: IDisposable
    {
        private StateGateController _activityGateController = null; //Used for save
        private StateGateController _validationGateController = null; //Used for validation.
        private readonly ILog _log;
        private ManualResetEvent _completeResetEvent = new ManualResetEvent(false);
        private CurrentState state;
        private readonly object _stateLock = new object();
        public int ActivityController { get; private set; }
        public int ValidationsCounter { get; private set; }
        public StateGateController GetChangedGate { get { return _activityGateController; } }
        public StateGateController GetValidationGate { get { return _validationGateController; } }

        public StateGateManager(ILog log)
        {
            Trace.WriteLine("Create StateGateManager");
            _log = log ?? throw new ArgumentNullException("log", "It wouldn't be on the CTOR if it wasn't needed.");
            _activityGateController = new StateGateController(_log);
            _validationGateController = new StateGateController(_log);
            // WaitForReady and InProgress are the same event object, so SetState's Set and Reset
            // and this class's Reset act on one event per controller.
            _activityGateController.WaitForReady = _activityGateController.InProgress;
            _validationGateController.WaitForReady = _validationGateController.InProgress;

            _activityGateController.OnCounterChangeEvent += new CounterChangeEvent(ActionCounterChangeEvent);
            _validationGateController.OnCounterChangeEvent += new CounterChangeEvent(ValidationCounterChangeEvent);
            // Leaves all three events unsignaled, so gates of either kind block until the first
            // count change picks a state.
            Reset();
        }

        /// <summary>
        /// Make sure that we can continue.
        /// </summary>
        public void Reset()
        {
            Trace.WriteLine("Resetting the locks");
            _activityGateController.InProgress.Reset();
            _validationGateController.InProgress.Reset();
            _completeResetEvent.Reset();
        }

        public void WaitForComplete(int waitInMilliseconds)
        {
            Trace.WriteLine("WaitForComplete - Started");
            // Returns when CompleteForClose has signaled or the timeout passes, without reporting
            // which.
            _completeResetEvent.WaitOne(waitInMilliseconds);
            Trace.WriteLine("WaitForComplete - Over");
        }

        public void CompleteForClose()
        {
            Trace.WriteLine("CompleteForClose - Signaled.");
            //while we have activities and validations to resolve: Wait
            WaitForAllEventsToResolve("Activities", _activityGateController);
            WaitForAllEventsToResolve("Validations", _validationGateController);
            Trace.WriteLine("CompleteForClose - Completed.");
            _completeResetEvent.Set();
            Trace.WriteLine($"_activityGateController {_activityGateController.CurrentCount} _validationGateController {_validationGateController.CurrentCount}.");
        }


        private void WaitForAllEventsToResolve(string gateControllerName, StateGateController gateController)
        {
            if (gateController.CurrentCount > 0)
            {
                var tries = 1;
                // Polls every 100 ms with no limit, so it returns only once every gate of this
                // controller is disposed.
                do
                {
                    Trace.WriteLine($"Try {tries++} - {gateController.CurrentCount} {gateControllerName} are still in play waiting {100} ms before retry.");
                    Thread.Sleep(100);
                }
                while (gateController.CurrentCount > 0);
                Trace.WriteLine($"Try {tries} - All {gateControllerName} have executed.");
            }
            else
            {
                Trace.WriteLine($"No {gateControllerName} are in play - moving on.");
            }
        }
        private void ActionCounterChangeEvent(int counter)
        {
            // Each controller raises its handler under its own lock, so this shared lock keeps the
            // two counters and the state decision consistent when both change at once.
            lock (_stateLock)
            {
                ActivityController = counter;
                SetState(ActivityController, ValidationsCounter);
            }
        }
        private void ValidationCounterChangeEvent(int counter)
        {
            lock (_stateLock)
            {
                ValidationsCounter = counter;
                SetState(ActivityController, ValidationsCounter);
            }
        }


        /// <summary>
        /// If we have activity only - lock the validations.
        /// </summary>
        /// <param name="actionCounter"></param>
        /// <param name="validationCounter"></param>
        private void SetState(int actionCounter, int validationCounter)
        {
            var setSemaphore = false;
            //If we're in progress.
            if (actionCounter > 0)
            {
                // Worked case: in Action with two activity gates, a new validation gate gives (2,
                // 1); the state stays Action and nothing changes. When activities fall to (0, 1),
                // the state becomes Validation, the activity event is reset and the validation
                // event is set. In Validation with pending validations, a new activity gate keeps
                // the state at Validation.
                if (!(validationCounter > 0 && state == CurrentState.Validation))
                {
                    //we just switched
                    if (state != CurrentState.Action)
                        setSemaphore = true;
                    state = CurrentState.Action;
                }
            }
            else if (validationCounter > 0)
            {
                if (state != CurrentState.Validation)
                    setSemaphore = true;
                state = CurrentState.Validation;
            }
            // Events change only when the state changes; with both counts at zero, the state and
            // the events stay as they were.
            if (setSemaphore)
                switch (state)
                {
                    case CurrentState.Action:
                        _activityGateController.WaitForReady.Set();
                        _validationGateController.WaitForReady.Reset();
                        break;
                    case CurrentState.Validation:
                        _activityGateController.WaitForReady.Reset();
                        _validationGateController.WaitForReady.Set();
                        break;
                }
        }

        public void Dispose()
        {
            // After this, GetChangedGate and GetValidationGate return null.
            _activityGateController = null;
            _validationGateController = null;
        }
    }
}
