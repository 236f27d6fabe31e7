/*
 * Registers one pending operation with a StateGateController under a unique key. Wait blocks on
 * the controller's ready event, and Dispose removes the key so the controller's count drops.
 */
using System;

namespace pelsaZo.Application.Controllers
{
    public class StateBlockingGate : IDisposable
    {
        private readonly StateGateController _controller;
        public string Key { get; set; } //This is the key to the controller
        public StateBlockingGate(StateGateController controller)
        {
            _controller = controller ?? throw new ArgumentNullException("controller");
            Key = CreateKey();
        }

        public string CreateKey()
        {
            return $"{ToString()}-{Guid.NewGuid()}";
        }

        //This is why it hits a 5000 timeout.
        public void Wait()
        {
            // The WaitOne result is discarded, so after 5000 ms the caller continues even if the
            // event was never set.
            _controller.WaitForReady.WaitOne(5000);
        }

        public void Dispose()
        {
            _controller?.RemoveAction(Key);
        }
    }
}
